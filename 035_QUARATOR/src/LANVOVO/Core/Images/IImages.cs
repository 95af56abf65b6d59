using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace LANVOVO.Core.Images
{
    /// <summary>
    /// Размер изображения
    /// </summary>
    public enum ImageSizes
    {
        /// <summary>
        /// Default value meaning no size has been set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Размер 16*16
        /// </summary>
        x16 = 16,
        /// <summary>
        /// Размер 32*32
        /// </summary>
        x32 = 32,
        /// <summary>
        /// Names of the same sizes that the callers use
        /// </summary>
        Size16x16 = x16,
        Size16X16 = x16,
        Size32x32 = x32,
    }

    /// <summary>
    /// Describes one image: its identity, size, storage, grouping and the loaded bitmap.
    /// </summary>
    public interface IImageDescription
    {
        /// <summary>
        /// Together with Size, this is the key used by IImageHelper.GetImage.
        /// </summary>
        string ID { set; get; }

        /// <summary>
        /// Размер изображения
        /// </summary>
        ImageSizes Size { set; get; }

        /// <summary>
        /// Тип хранилища
        /// </summary>
        ImageStorageTypes StorageType { get; }

        /// <summary>
        /// Название
        /// </summary>
        string Name { set; get; }

        /// <summary>
        /// Описание
        /// </summary>
        string Description { set; get; }
        /// <summary>
        /// Групппы
        /// </summary>
        string Group { set; get; }

        /// <summary>
        /// Путь в ресурсах к изоражению
        /// </summary>
        string Path { set; get; }

        /// <summary>
        /// изображение
        /// </summary>
        BitmapImage Image { get; set; }
    }


    /// <summary>
    /// Тип, определяет, где хранится изображение
    /// </summary>
    public enum ImageStorageTypes
    {
        /// <summary>
        /// Values 1, 2 and 4 are separate bits; None means storage is not set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Автоматическое определение
        /// </summary>
        Auto = 1,
        /// <summary>
        /// Ресурс
        /// </summary>
        Resource = 2,
        /// <summary>
        /// База данных
        /// </summary>
        Database = 4,
    }

    /// <summary>
    /// Looks up images by id and size and lists every image description it has.
    /// </summary>
    public interface IImageHelper
    {
        IImageDescription GetImage(string id, ImageSizes size);

        List<IImageDescription> GetImageList();
    }
}
