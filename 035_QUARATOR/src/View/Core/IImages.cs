using System.Collections.Generic;
using System.Windows.Media;

namespace QUARATOR.View.Core
{
    /// <summary>Размер изображения</summary>
    public enum ImageSize
    {
        /// <summary>Размер 16*16 </summary>
        x16 = 16,
        /// <summary>Размер 32*32 </summary>
        x32 = 32,
        X16 = x16,
        X32 = x32,
        Size16x16 = x16,
        Size32x32 = x32,
    }

    /// <summary>
    /// Image lookup by name in the two sizes of ImageSize; the X16 and X32 methods are shorthands
    /// for passing ImageSize.x16 or ImageSize.x32.
    /// </summary>
    public interface IImages
    {

        /// <summary>
        /// Получить изображение 
        /// </summary>
        /// <param name="nameImage">Имя изображения</param>
        /// <param name="size">Размер изображения</param>
        /// <returns>Изображение</returns>
        ImageSource GetImageSource(string nameImage, ImageSize size);


        /// <summary>
        /// Получить изображение размером 16*16 пикселей
        /// </summary>
        /// <param name="nameImage">Имя изображения</param>
        /// <returns>Изображение</returns>
        ImageSource GetImageSourceX16(string nameImage);
        
        /// <summary>
        ///Получить изображение размером 32*32 пикселей
        /// </summary>
        /// <param name="nameImage">Имя изображения</param>
        /// <returns>Изображение</returns>
        ImageSource GetImageSourceX32(string nameImage);

        /// <summary>Список имен доступных изображений</summary>
        IEnumerable<string> ImagesNameList { get; }

    }
}
