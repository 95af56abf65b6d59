using System.Windows.Media.Imaging;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Изображение, содержащее исходный размер.
    /// </summary>
    public class OriginalBitmapImage
    {
        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <param name="image">Изображение</param>
        public OriginalBitmapImage(BitmapImage image)
        {
            // image must not be null, because the next line reads its Width and Height.
            Image = image;
            // The size is captured once. Later changes to Image do not update it.
            // BitmapImage.Width and Height are in device-independent units of 1/96 inch, so a
            // 200-pixel-wide image saved at 192 DPI gives a width of 100.
            OriginalSize = new System.Windows.Size(Image.Width, Image.Height);
        }

        /// <summary>
        /// Изображение.
        /// </summary>
        public BitmapImage Image { get; set; }

        /// <summary>
        /// Исходный размер.
        /// </summary>
        public System.Windows.Size OriginalSize { get; set; }
    }
}
