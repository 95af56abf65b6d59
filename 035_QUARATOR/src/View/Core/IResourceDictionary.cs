using System.Windows.Media;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Resolves an image by name at the fixed size of 16 by 16 pixels.
    /// </summary>
    public interface IResourceDictionary
    {
        /// <summary>
        /// Получить изображение 16*16 пикселей
        /// </summary>
        /// <param name="nameImage">Имя изображения</param>
        /// <returns>Изображение</returns>
        ImageSource GetImageSource(string nameImage);

    }
}
