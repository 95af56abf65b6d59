/*
 * Describes one packed PNG image by a name and a size, and turns it into WPF and GDI+ forms. The
 * constructor normalizes the name and picks a size suffix. The BitmapImage and ResourceKey
 * properties then build a pack URI or a key string from those two parts. They cache the result in
 * static dictionaries shared by every instance, so equal name and size pairs reuse one object.
 * ImageSource and Bitmap() are built on top of BitmapImage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using QUARATOR.View.Core;

namespace QUARATOR.Controls
{
    public class ImageDescription
    {
        #region Поля

        private const string URI_TEMPLATE = "pack://application:,,,/QUARATOR.Core;component/Resources/Images/{0}_{1}.png";
        private const string KEY_TEMPLATE = "{0}{1}";

        private string _idName;
        private ImageSize _size;
        private string _sizeSuffix;

        #endregion

        #region Конструкторы

        public ImageDescription(string idName, ImageSize size)
        {
            IdName = idName;
            ImageSize = size;
        }

        #endregion

        #region Свойства

        private string IdName
        {
            set
            {
                // Trim runs before the check, so a name made only of spaces is rejected. The first
                // letter is then upper-cased, turning "plus" into "Plus", and the rest is kept as
                // given.
                string idName = value.Trim();
                if (idName.Length < 1)
                {
                    throw new Exception("Идентификационное имя изображения не задано!");
                }
                string first = idName.Substring(0, 1).ToUpper();
                idName = first + idName.Remove(0, 1);
                _idName = idName;
            }
            get { return _idName; }
        }
        private ImageSize ImageSize
        {
            set
            {
                _size = value;
                // Only X16 maps to "16x16"; X32 and any other value fall back to "32x32".
                switch (_size)
                {
                    case ImageSize.X16:
                        _sizeSuffix = "16x16";
                        break;
                    case ImageSize.X32:
                    default:
                        _sizeSuffix = "32x32";
                        break;
                }
            }
            get { return _size; }
        }

        private string ImageSizeSuffix { get { return _sizeSuffix; } }

        #region Словари

        /// <summary>
        /// Словарь, где ключом является URI, а значением описания ресурса
        /// </summary>
        private static Dictionary<string, BitmapImage> s_dictionaryBitmapImage = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Словарь, где ключом является имя ресурса, а значением ключ ресурса
        /// </summary>
        private static Dictionary<string, ComponentResourceKey> s_dictionaryResourceKey = new Dictionary<string, ComponentResourceKey>();

        #endregion

        #region Производные свойства

        public BitmapImage BitmapImage
        {
            get
            {
                // For name "Plus" and size X16 the URI ends in "Images/Plus_16x16.png". The image
                // is loaded once per URI and frozen, so the shared cached instance cannot be
                // changed and can be read from other threads.
                string uri = string.Format(URI_TEMPLATE, IdName, ImageSizeSuffix);
                BitmapImage bitmapImage = null;
                if (!s_dictionaryBitmapImage.TryGetValue(uri, out bitmapImage))
                {
                    bitmapImage = new BitmapImage(new Uri(uri));
                    bitmapImage.Freeze();
                    s_dictionaryBitmapImage.Add(uri, bitmapImage);
                }
                return bitmapImage;
            }
        }
        public ImageSource ImageSource
        {
            get { return BitmapImage; }
        }
        public ComponentResourceKey ResourceKey
        {
            get
            {
                // The key string has no separator, for example "Plus32x32", and the key is owned
                // by the Images type. Repeat calls return the same ComponentResourceKey object.
                string resourceKeyString = string.Format(KEY_TEMPLATE, IdName, ImageSizeSuffix);
                if (!s_dictionaryResourceKey.ContainsKey(resourceKeyString))
                {
                    ComponentResourceKey resourceKey = new ComponentResourceKey(typeof(Images), resourceKeyString);
                    s_dictionaryResourceKey.Add(resourceKeyString, resourceKey);
                }
                return s_dictionaryResourceKey[resourceKeyString];
            }
        }

        #endregion

        #endregion

        #region Методы
        #region Преобразовательные
        public System.Drawing.Bitmap Bitmap()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BitmapEncoder bitmapEncoder = new BmpBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(BitmapImage));
                bitmapEncoder.Save(memoryStream);
                // A GDI+ bitmap built from a stream needs that stream for its lifetime. A copy is
                // returned instead, and it stays valid after the using block disposes the memory
                // stream.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(memoryStream);
                return new System.Drawing.Bitmap(bitmap);
            }
        }
        #endregion
        #endregion
    }
}
