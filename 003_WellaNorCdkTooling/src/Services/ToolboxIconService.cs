namespace WellaNor.Cdk.Tooling.Services
{
    using System;
    using System.Activities;
    using System.Activities.Core.Presentation.Factories;
    using System.Activities.Presentation.Metadata;
    using System.Activities.Statements;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class ToolboxIconService : IToolboxIconService
    {
        #region Static Fields

        /// <summary>
        /// Icon Resource Dictionary
        /// </summary>
        static ResourceDictionary iconsDict;

        #endregion

        #region Public Methods

        /// <summary>
        /// The BuildBuiltInIconAttributeTable method.
        /// </summary>
        /// <returns>
        /// The AttributeTable.
        /// </returns>
        public AttributeTable BuildBuiltInIconAttributeTable()
        {
            AttributeTableBuilder builder = new AttributeTableBuilder();

            // Only public and internal types declared directly in System.Activities.Statements get
            // icons, including helpers that are not activities; those fall back to the generic
            // icon.
            var builtInActivityTypes =
                typeof(Activity).Assembly.GetTypes().Where(t => t.Namespace == "System.Activities.Statements");
            foreach (var builtInActivityType in builtInActivityTypes)
            {
                CreateToolboxBitmapAttributeForActivity(builder, builtInActivityType);
            }

            return builder.CreateTable();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Extracts a resource from the System.Activities.Presentation assembly when the resource has the same
        /// name as the type suffixed with "Icon".
        /// </summary>
        /// <param name="iconOrTypeName">The type or resource whose icon to extract.</param>
        /// <returns>The icon bitmap.</returns>
        static Bitmap ExtractIconResource(string iconOrTypeName)
        {
            Debug.Assert(!string.IsNullOrEmpty(iconOrTypeName), "The name of the resource in String format cannot be empty");

            // performance: load the dictionary only once.
            if (iconsDict == null)
            {
                // Resolved through a pack URI, so this needs a WPF application and the
                // presentation assembly; the dictionary is static and shared by all instances.
                iconsDict = new ResourceDictionary { Source = new Uri("pack://application:,,,/System.Activities.Presentation;component/themes/icons.xaml") };
            }

            var resourceName = GetResourceName(iconOrTypeName);

            // Checking Contains first avoids the exception the indexer would raise for an unknown
            // key.
            object resource = iconsDict.Contains(resourceName) ? iconsDict[resourceName] : null;

            if (!(resource is DrawingBrush))
            {
                // Any type without its own brush, or whose resource is not a DrawingBrush, gets
                // the generic leaf icon.
                resource = iconsDict["GenericLeafActivityIcon"];
                Debug.Assert(resource is DrawingBrush, "The GenericLeafActivityIcon resource should be a DrawingBrush");
            }
            // The result is never null, so the null check in the caller always passes.
            return GetResourceAsBitmap((DrawingBrush)resource);
        }

        /// <summary>
        /// Extracts a resource from the System.Activities.Presentation assembly when the resource has the same
        /// name as the type suffixed with "Icon".
        /// </summary>
        /// <param name="type">The type whose icon to extract.</param>
        /// <returns>The icon bitmap.</returns>
        static Bitmap ExtractIconResource(Type type)
        {
            // Generic definitions are named with a backtick suffix, e.g. ForEach`1, which
            // GetResourceName strips to ForEachIcon.
            string typeName = type.IsGenericType ? type.GetGenericTypeDefinition().Name : type.Name;
            return ExtractIconResource(typeName);
        }

        /// <summary>
        /// Adds a toolbox bitmap attribute to a built-in activity and, for ForEach and ParallelForEach,
        /// to the matching factory type.
        /// </summary>
        /// <param name="builder">The attribute table builder.</param>
        /// <param name="builtInActivityType">The type of the built-in activity.</param>
        static void CreateToolboxBitmapAttributeForActivity(AttributeTableBuilder builder, Type builtInActivityType)
        {
            Bitmap icon = ExtractIconResource(builtInActivityType);
            if (icon != null)
            {
                Type toolboxBitmapAttributeType = typeof(ToolboxBitmapAttribute);
                Type imageType = typeof(Image);
                // ToolboxBitmapAttribute has no public constructor taking images, so the
                // non-public one with small and large Image arguments is called through
                // reflection; if it is absent the Invoke call throws.
                var bitmapAttributeCtor =
                    toolboxBitmapAttributeType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                        new[] { imageType, imageType }, null);

                // The same 16x16 bitmap serves as both the small and large image.
                var toolboxBitmapAttribute = bitmapAttributeCtor.Invoke(new object[] { icon, icon }) as ToolboxBitmapAttribute;
                builder.AddCustomAttributes(builtInActivityType, toolboxBitmapAttribute);

                // The toolbox shows the factory types rather than the bare generic activities, so
                // they must carry the same icon to look alike.
                if (builtInActivityType == typeof(ForEach<>))
                {
                    builder.AddCustomAttributes(typeof(ForEachWithBodyFactory<>), toolboxBitmapAttribute);
                }

                if (builtInActivityType == typeof(ParallelForEach<>))
                {
                    builder.AddCustomAttributes(typeof(ParallelForEachWithBodyFactory<>), toolboxBitmapAttribute);
                }
            }
        }

        /// <summary>
        /// Converts an activity type name into a resource name that is used
        /// as the default icon for an activity.
        /// </summary>
        /// <param name="typeName">The activity type name used as the base to compose the resource name.</param>
        /// <returns>The resource name associated with the <paramref name="typeName"/>.</returns>
        static string GetResourceName(string typeName)
        {
            var returnValue = typeName;
            // Keeps the text after the last dot and before any backtick, e.g.
            // System.Activities.Statements.ForEach`1 becomes ForEach.
            returnValue = returnValue.Split('.').Last();
            returnValue = returnValue.Split('`').First();

            // The resource key uses a capital C, so the type name Flowchart would otherwise miss
            // its icon.
            if (returnValue == "Flowchart")
            {
                returnValue = "FlowChart";
            }

            // The check ignores case so a name already ending in Icon or icon is not suffixed
            // twice.
            if (!returnValue.EndsWith("Icon", StringComparison.OrdinalIgnoreCase))
            {
                returnValue += "Icon";
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the resource as a bitmap.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>A bitmap representation of the resource.</returns>
        static Bitmap GetResourceAsBitmap(DrawingBrush resource)
        {
            Bitmap bitmap;
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                // The brush is scaled into a 16x16 rectangle, the toolbox icon size.
                drawingContext.DrawRectangle(resource, null, new Rect(0, 0, 16, 16));
            }

            // 96 DPI makes one device-independent unit equal one pixel, so the 16x16 drawing fills
            // the 16x16 bitmap exactly.
            var renderTargetBitmap = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);
            using (var memoryStream = new MemoryStream())
            {
                // Encoding as PNG keeps the alpha channel when converting the WPF image into a
                // GDI+ Bitmap.
                BitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                bitmapEncoder.Save(memoryStream);

                // The stream must be rewound after saving or the Bitmap would read from its end.
                memoryStream.Position = 0;
                using (var streamBitmap = new Bitmap(memoryStream))
                {
                    // Copy the pixels so the returned bitmap does not depend on the stream.
                    bitmap = new Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }
        #endregion
    }
}
