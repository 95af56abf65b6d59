using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace LANVOVO.Core.Images
{
    /// <summary>
    /// Images of the application by id and size. An image is read from the application's
    /// resources (Resources/Images/{id}_{size}x{size}.png) on first use of its bitmap; the
    /// descriptions handed out are kept and listed by GetImageList.
    /// </summary>
    public static class RImageFactory
    {
        private const string PATH_TEMPLATE = "Resources/Images/{0}_{1}x{1}.png";

        private static readonly Dictionary<string, IImageDescription> s_Images = new Dictionary<string, IImageDescription>();

        /// <summary>
        /// The image with the given id and size, its storage found automatically.
        /// </summary>
        public static IImageDescription GetAutoImage(string id, ImageSizes size)
        {
            string key = id + "_" + (int)size;
            lock (s_Images)
            {
                IImageDescription image;
                if (!s_Images.TryGetValue(key, out image))
                {
                    image = new RImageDescription(ImageStorageTypes.Auto)
                    {
                        ID = id,
                        Name = id,
                        Size = size,
                        Path = string.Format(PATH_TEMPLATE, id, (int)size)
                    };
                    s_Images.Add(key, image);
                }
                return image;
            }
        }

        /// <summary>
        /// The 16x16 image with the given id.
        /// </summary>
        public static IImageDescription GetImage(string id)
        {
            return GetAutoImage(id, ImageSizes.x16);
        }

        public static List<IImageDescription> GetImageList()
        {
            lock (s_Images)
            {
                return s_Images.Values.ToList();
            }
        }

        private class RImageDescription : IImageDescription
        {
            private BitmapImage m_Image;

            public RImageDescription(ImageStorageTypes storageType)
            {
                StorageType = storageType;
            }

            public string ID { get; set; }
            public ImageSizes Size { get; set; }
            public ImageStorageTypes StorageType { get; private set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Group { get; set; }
            public string Path { get; set; }

            public BitmapImage Image
            {
                get
                {
                    if (m_Image == null && !string.IsNullOrEmpty(Path))
                    {
                        BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/QUARATOR.Core;component/" + Path));
                        image.Freeze();
                        m_Image = image;
                    }
                    return m_Image;
                }
                set { m_Image = value; }
            }
        }
    }
}
