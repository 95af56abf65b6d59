/*
 * Builds descriptions of WPF resource images addressed by pack URIs. GetImage creates one
 * description per id and size under a lock and keeps it for the life of the process. GetImageList
 * scans the compiled resources of every loaded assembly and passes each matching key through the
 * same cache. A description's bitmap is created and frozen on the first read of Image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace LANVOVO.Core.Images
{
    /// <summary>
    /// Hands out the program's images by id and size. An image is a resource
    /// Resources/Images/{ID}_{16x16|32x32}.png of an assembly of the program; a description is made once
    /// per id and size and kept, and its bitmap is loaded when first read.
    /// </summary>
    public static class RImageFactory
    {
        private const string URI_TEMPLATE = "pack://application:,,,/{0};component/Resources/Images/{1}_{2}x{2}.png";

        /// <summary>
        /// Matches compiled resource keys. The back reference demands equal width and height, so
        /// 16x32 is rejected. The greedy id group keeps inner underscores, so save_as_32x32.png
        /// gives id save_as and size 32.
        /// </summary>
        private static readonly Regex s_ResourceName = new Regex(@"^resources/images/(.+)_(16|32)x\2\.png$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Keys ignore case, so an id asked as Save and one read from the resources as save share
        /// one description.
        /// </summary>
        private static readonly Dictionary<string, IImageDescription> s_Images = new Dictionary<string, IImageDescription>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The image of the id and size, wherever it is stored.
        /// </summary>
        public static IImageDescription GetAutoImage(string id, ImageSizes size)
        {
            return GetImage(id, size);
        }

        public static IImageDescription GetImage(string id, ImageSizes size = ImageSizes.Size16x16)
        {
            // Ids asked for here are placed in this factory's own assembly.
            return GetImage(typeof(RImageFactory).Assembly.GetName().Name, id, size);
        }

        /// <summary>
        /// Every image found in the resources of the program's loaded assemblies.
        /// </summary>
        public static List<IImageDescription> GetImageList()
        {
            List<IImageDescription> list = new List<IImageDescription>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Reading manifest resources of a dynamic assembly throws, so those assemblies are
                // skipped.
                if (assembly.IsDynamic)
                    continue;
                string assemblyName = assembly.GetName().Name;
                // WPF compiles an assembly's XAML and resources into the stream named after the
                // assembly with .g.resources. Assemblies without that stream give null and are
                // passed over.
                using (var stream = assembly.GetManifestResourceStream(assemblyName + ".g.resources"))
                {
                    if (stream == null)
                        continue;
                    using (ResourceReader reader = new ResourceReader(stream))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            Match match = s_ResourceName.Match((string)entry.Key);
                            // The size group parses to 16 or 32 and is cast straight to
                            // ImageSizes. This relies on the enum values being the pixel counts,
                            // which the URI template also relies on. Equal keys found in different
                            // assemblies return the same cached description, so the list can hold
                            // one object twice.
                            if (match.Success)
                                list.Add(GetImage(assemblyName, match.Groups[1].Value, (ImageSizes)int.Parse(match.Groups[2].Value)));
                        }
                    }
                }
            }
            return list;
        }

        private static IImageDescription GetImage(string assemblyName, string id, ImageSizes size)
        {
            // The key leaves out the assembly: id Save at size 32 gives Save_32. Whichever
            // assembly asks first fixes the path stored for that id and size.
            string key = id + "_" + (int)size;
            lock (s_Images)
            {
                IImageDescription image;
                if (!s_Images.TryGetValue(key, out image))
                {
                    image = new ImageDescription
                    {
                        ID = id,
                        Size = size,
                        Name = id,
                        Path = string.Format(URI_TEMPLATE, assemblyName, id, (int)size),
                    };
                    s_Images.Add(key, image);
                }
                return image;
            }
        }

        private class ImageDescription : IImageDescription
        {
            private BitmapImage m_Image;

            public string ID { get; set; }
            public ImageSizes Size { get; set; }
            public ImageStorageTypes StorageType { get { return ImageStorageTypes.Resource; } }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Group { get; set; }
            public string Path { get; set; }

            public BitmapImage Image
            {
                get
                {
                    if (m_Image == null)
                    {
                        m_Image = new BitmapImage(new Uri(Path));
                        // Freezing makes the bitmap read-only and usable from any thread.
                        m_Image.Freeze();
                    }
                    return m_Image;
                }
                set { m_Image = value; }
            }
        }
    }
}
