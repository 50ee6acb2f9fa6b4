/*
 * Snapshot of an image that can be serialized: its encoded bytes, MIME type and pixel size. The
 * fields are readonly and private but marked as data members, so the serializer carries them while
 * callers only read them. Constructors encode an Image once. ToImage decodes the stored bytes
 * again, and FromBytes builds an instance from raw data on the server side.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.Common;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Drawing.Imaging;

namespace WellaNor.VMPS.Model {
    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class ImageData
    {
        [DataMember]
        private readonly byte[] content;
        [DataMember]
        private readonly string contentType;
        [DataMember]
        private readonly int height;
        [DataMember]
        private readonly int width;

        /// <summary>
        /// The image is saved in its own RawFormat, or as PNG when it was made in memory (MemoryBmp
        /// has no encoder).
        /// </summary>
        public ImageData(Image image)
            : this(image, image.RawFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : image.RawFormat)
        {
        }

        /// <summary>
        /// The format decides both the encoding and the content type. For example, Jpeg gives
        /// "image/jpeg" with JPEG bytes. The image is re-encoded, so the bytes may differ from the
        /// source file.
        /// </summary>
        public ImageData(Image image, ImageFormat format)
        {
            this.contentType = GetContentType(format);

            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                ms.Position = 0;
                this.content = ms.ToArray();
            }

            this.width = image.Width;
            this.height = image.Height;
        }

        public byte[] Content
        {
            get
            {
                return this.content;
            }
        }

        public string ContentType
        {
            get
            {
                return this.contentType;
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
        }

        public Image ToImage()
        {
            // The stream must stay open for the lifetime of the returned image.
            MemoryStream ms = new MemoryStream(this.Content);
            // Each call decodes a new Image that the caller owns and should dispose. The stream is
            // left open on purpose.
            return Image.FromStream(ms);
        }

        #region MethodsExecutedInTheServer
        /// <summary>
        /// Null or empty input returns null rather than throwing. Otherwise the image is decoded
        /// and re-encoded in its own format. Disposing the stream afterwards is fine because the
        /// constructor has already copied the bytes.
        /// </summary>
        public static ImageData FromBytes(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;

            using (MemoryStream ms = new MemoryStream(data))
            {
                return new ImageData(Image.FromStream(ms));
            }
        }
        #endregion

        /// <summary>
        /// Formats are compared by Guid because separate ImageFormat instances of the same kind
        /// need not be the same object. Any format not listed, such as Icon or Emf, falls back to
        /// the generic "image".
        /// </summary>
        public static string GetContentType(ImageFormat format)
        {
            if (format.Guid == ImageFormat.Bmp.Guid) return "image/bmp";
            if (format.Guid == ImageFormat.Gif.Guid) return "image/gif";
            if (format.Guid == ImageFormat.Jpeg.Guid) return "image/jpeg";
            if (format.Guid == ImageFormat.Png.Guid) return "image/png";
            if (format.Guid == ImageFormat.Tiff.Guid) return "image/tiff";
            if (format.Guid == ImageFormat.Wmf.Guid) return "image/wmf";
            return "image";
        }
    }
}
