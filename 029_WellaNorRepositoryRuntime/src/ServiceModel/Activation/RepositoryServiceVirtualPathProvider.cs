/*
 * Serves generated .svc files for repository models under a Data directory, and passes all other
 * paths and all directory queries to the previous provider in the chain. For a path such as
 * /app/Data/Orders.svc, the name Orders is looked up in the runtime's model cache. If a model is
 * found, a one-line ServiceHost directive naming RepositoryDataServiceHostFactory and the model is
 * returned as an in-memory file.
 */
namespace WellaNor.Repository.Runtime.ServiceModel.Activation
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Web.Hosting;
    using Common;
    using RepositoryModel;

    /// <summary>
    /// Attempts to handle and resolve the service file for the RepositoryRuntime service.
    /// </summary>
    class RepositoryServiceVirtualPathProvider : VirtualPathProvider
    {
        public const string ModelItemKeyName = "Model";

        private const string ServiceDirectoryName = "Data";
        private const string ModelNameTemplatePart = "MODELNAME";
        private const string DataSvcFileTemplate = "<%@ ServiceHost Factory=\"{0}\" Service=\"{1}\"%>";


        public override bool DirectoryExists(string virtualDir)
        {
            return Previous.DirectoryExists(virtualDir);
        }

        public override VirtualDirectory GetDirectory(string virtualDir)
        {
            return Previous.GetDirectory(virtualDir);
        }

        /// <summary>
        /// FileExists and GetFile both consult the model cache on each call, so whether a path is
        /// served depends on the cache at request time.
        /// </summary>
        public override bool FileExists(string virtualPath)
        {
            return GetServiceFileFromRequest(virtualPath) != null || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            return GetServiceFileFromRequest(virtualPath) ?? Previous.GetFile(virtualPath);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        class ByteArrayVirtualFile : VirtualFile
        {
            public ByteArrayVirtualFile(string virtualPath, byte[] content)
                : base(virtualPath)
            {
                Content = content;
            }

            private byte[] Content
            {
                get;
                set;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
            public override Stream Open()
            {
                return new MemoryStream(Content) { Position = 0 };
            }
        }

        private static VirtualFile GetServiceFileFromRequest(string virtualPath)
        {
            Model model = GetModelFromRequest(virtualPath);

            if (model != null)
            {
                // The Service value in the directive is the model's own Name, not the text taken
                // from the path.
                var dataSvcFileContents = String.Format(CultureInfo.InvariantCulture, DataSvcFileTemplate, typeof(RepositoryDataServiceHostFactory).FullName, model.Name);
                return new ByteArrayVirtualFile(virtualPath, Encoding.UTF8.GetBytes(dataSvcFileContents));
            }

            return null;
        }

        private static Model GetModelFromRequest(string virtualPath)
        {
            string serviceDirPrefix = string.Format(CultureInfo.InvariantCulture, "/{0}/", ServiceDirectoryName);

            // Traced for /app/Data/Orders.svc: the prefix is found at 4, the name starts at 10 and
            // .svc is at 16, giving Orders. Matching ignores case. A path where .svc comes before
            // the Data prefix yields no name and is left to the previous provider.
            int serviceDirIndex = virtualPath.IndexOf(serviceDirPrefix, StringComparison.OrdinalIgnoreCase);
            int modelNameStartIndex = serviceDirIndex < 0 ? -1 : serviceDirIndex + serviceDirPrefix.Length;
            int modelNameEndIndex = virtualPath.IndexOf(".svc", StringComparison.OrdinalIgnoreCase);

            string modelName = modelNameStartIndex > 0 && modelNameEndIndex > modelNameStartIndex
                ? virtualPath.Substring(modelNameStartIndex, modelNameEndIndex - modelNameStartIndex)
                : null;

            return string.IsNullOrEmpty(modelName)
                ? null
                : RepositoryRuntime.GetCachedModel(modelName);
        }
    }
}
