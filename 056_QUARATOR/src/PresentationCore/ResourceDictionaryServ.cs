using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Reflection;
using System.IO;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.PresentationCore
{
    using Application = System.Windows.Application;
    /// <summary>
    /// Instance adapter so callers that depend on IResourceDictionary reach the static lookup
    /// below.
    /// </summary>
    public class ResourceDictionaryServ: IResourceDictionary
    {
        // метод для получения картинки по ее имени
        public ImageSource GetImageSource(string nameImage)
        {
            return RResourceDictionary.GetImageSource(nameImage);
        }
    }
    /// <summary>
    /// Static registry of the theme and image dictionaries, merged into the application's
    /// resources.
    /// </summary>
    public static class RResourceDictionary
    {
        // ссылка на объект, представляющий приложение
        static Application app;
        public static ResourceDictionary ThemesDictionary { get; set; }
        public static ResourceDictionary ImagesDictionary { get; set; }

        /// <summary>
        /// With no Application, both dictionaries stay null and nothing is merged. Themes are
        /// merged before images, and for duplicate keys WPF prefers the dictionary merged last.
        /// </summary>
        static RResourceDictionary()
        {
            app = System.Windows.Application.Current;
            if (app == null)
            {
                return;
            }
            ThemesDictionary = new ResourceDictionary();
            ImagesDictionary = new ResourceDictionary();
            InitializeDefaultThemes();
            InitializeDefaultImages();
        }

        /// <summary>
        /// Has no body. Calling it only forces the static constructor to run.
        /// </summary>
        public static void Init()
        {
        }
        /// <summary>
        /// The static constructor runs before this body, so the initial merge always targets
        /// System.Windows.Application.Current. Only later lookups use appl.
        /// </summary>
        public static void Init(Application appl)
        {
            app = appl;
        }
        // загрузка темы по умолчанию
        static void InitializeDefaultThemes()
        {
            try
            {
                Uri resourcelocater = new Uri("QUARATOR.Core;component/Themes/DefaultTheme.xaml",

                   UriKind.Relative);
                // If the XAML root is not a ResourceDictionary, "as" yields null. Load failures
                // are rethrown with the original as inner exception.
                ThemesDictionary = System.Windows.Application.LoadComponent(resourcelocater) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка инициализации DefaultTheme.xaml", ex);
            }
            // добавляем в глоабльную коллекцию ресурсов, хранящихся в приложении
            app.Resources.MergedDictionaries.Add(ThemesDictionary);
        }

        static void InitializeDefaultImages()
        {
            // Fills ImagesDictionary before merging, so the merged dictionary already holds every
            // image.
            AddImages(typeof(QUARATOR.View.Core.Properties.Resources));
            app.Resources.MergedDictionaries.Add(ImagesDictionary);
        }

        // замена темы на тему из XAML-строки
        public static void ChangeThemeDictionary(string ThemesFile)
        {
            // Replaces the merged theme dictionary in the application resources, keeping it
            // before the images.
            ResourceDictionary newThemes = (ResourceDictionary)XamlReader.Parse(ThemesFile);
            if (app != null)
            {
                int idx = app.Resources.MergedDictionaries.IndexOf(ThemesDictionary);
                if (idx >= 0)
                    app.Resources.MergedDictionaries[idx] = newThemes;
                else
                    app.Resources.MergedDictionaries.Insert(0, newThemes);
            }
            ThemesDictionary = newThemes;
        }

        /// <summary>
        /// Добавить изображения из файла ресурсов   
        /// </summary>
        public static void AddImages(Type Resource)
        {
            try
            {
                // Reflects over every static property, public or not. Values that are neither Icon
                // nor Bitmap produce no bitmap and are skipped.
                foreach (PropertyInfo p in Resource.GetProperties(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public))
                {
                    // попробовать загрузить ресурс с именем свойства. Если удается - значит такое свойство уже добавлено в ResourceDictionary
                    var i = app.Resources[p.Name] as ImageSource;

                    // если загрузить не удалось - добавляем свойство с таким именем в ResourceDictionary
                    if (i == null)
                    {
                        // Only reached for names not already found as an ImageSource in
                        // application resources, so an earlier image with the same name wins.
                        object objValue = p.GetValue(null, null);
                        if (objValue != null)
                        {
                            System.Drawing.Bitmap bmp = null;
                            if (objValue is System.Drawing.Icon)
                            {
                                System.Drawing.Icon icon = objValue as System.Drawing.Icon;

                                // Icons are turned into bitmaps so both kinds go through the same
                                // HBITMAP conversion.
                                bmp = icon.ToBitmap();
                            }
                            else if (objValue is System.Drawing.Bitmap)
                                bmp = objValue as System.Drawing.Bitmap;

                            if (bmp != null)
                            {
                                ImageSource imgSrc = QUARATOR.Controls.Utils.BitmapToBitmapSource.ToBitmapSource(bmp);
                                // Frozen so one instance can be shared by many elements and across
                                // threads.
                                imgSrc.Freeze();
                                try
                                {
                                    // Add throws on a key already present. The empty catch keeps
                                    // the existing entry, so the first image per name stays.
                                    System.Windows.Controls.Image img = ImagesDictionary[p.Name] as System.Windows.Controls.Image;
                                    if (img == null)
                                    {
                                        ImagesDictionary.Add(p.Name, imgSrc);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop; the remaining properties are not processed. It is
                // only shown to the user and not rethrown.
                MessageBox.Show(ex.ToString());
            }
            if (REnvironment.Current.SQLInitialized)
            {
            }
        }

        /// <summary>
        /// Uses the opposite filter to AddImages: only names already present as an ImageSource in
        /// application resources are returned. The list is empty on no match or failure.
        /// </summary>
        public static List<System.Drawing.Bitmap> GetImagesBMP(Type Resource)
        {
            List<System.Drawing.Bitmap> revColl = new List<System.Drawing.Bitmap>();
            try
            {
                // берем из сборки ресурсы
                foreach (PropertyInfo p in Resource.GetProperties(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public))
                {
                    // пробуем загрузить ресурс с таким именем. Если загрузка прошла, значит, что такой ресурс найден
                    var img = app.Resources[p.Name] as ImageSource;
                    if (img != null)
                    {
                        object objValue = p.GetValue(null, null);
                        if (objValue != null)
                        {
                            System.Drawing.Bitmap bmp = null;
                            if (objValue is System.Drawing.Icon)
                            {
                                System.Drawing.Icon icon = objValue as System.Drawing.Icon;

                                bmp = icon.ToBitmap();
                            }
                            else if (objValue is System.Drawing.Bitmap)
                                bmp = objValue as System.Drawing.Bitmap;

                            if (bmp != null)
                                revColl.Add(bmp);

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            if (REnvironment.Current.SQLInitialized)
            {
            }
            return revColl;
        }

        /// <summary>
        /// Returns null when the name is not an ImageSource in application resources or its value
        /// is neither Icon nor Bitmap. Errors, including an unknown property name, are shown in a
        /// message box and also yield null.
        /// </summary>
        public static System.Drawing.Bitmap GetImageBMP(Type resource, string name)
        {
            System.Drawing.Bitmap retVal = null;
            try
            {
                var resImg = resource.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
                // пробуем загрузить ресурс с таким именем. Если загрузка прошла, значит, что такой ресурс найден
                var img = app.Resources[resImg.Name] as ImageSource;
                if (img != null)
                {
                    object objValue = resImg.GetValue(null, null);
                    if (objValue != null)
                    {
                        System.Drawing.Bitmap bmp = null;
                        if (objValue is System.Drawing.Icon)
                        {
                            System.Drawing.Icon icon = objValue as System.Drawing.Icon;

                            bmp = icon.ToBitmap();
                        }
                        else if (objValue is System.Drawing.Bitmap)
                            bmp = objValue as System.Drawing.Bitmap;

                        retVal = bmp;

                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            if (REnvironment.Current.SQLInitialized)
            {
            }
            return retVal;
        }

        // создаем новый экземпляр класса ObservableCollection, куда будут входить ресурсы-картинки
        public static System.Collections.ObjectModel.ObservableCollection<Image> GetImagesList()
        {
            // создаем новый экземпляр класса ObservableCollection, куда будут входить ресурсы-картинки
            System.Collections.ObjectModel.ObservableCollection<Image> retColl = new System.Collections.ObjectModel.ObservableCollection<Image>();
            // Tag numbers the returned images from 1 in enumeration order. Every image is fixed at
            // 16×16.
            int index = 1;
            // цикл по элементам словаря изображений
            foreach (object o in ImagesDictionary.Values)
            {
                // приводим объект к типу ImageSource - если это не тот тип, то приведение вернет значение null
                ImageSource imgSrc = o as ImageSource;
                // если приведение прошло успешно
                if (imgSrc != null)
                {
                    Image img = new Image();
                    img.Name = ((object[])ImagesDictionary.Keys)[index - 1].ToString();
                    img.Tag = index++;
                    img.Source = imgSrc;
                    img.Width = 16;
                    img.Height = 16;
                    // добавляем картинку в нашу коллекцию
                    retColl.Add(img);
                }
            }
            return retColl;
        }

        /// <summary>
        /// Always returns an Image sized 16×16. Source is null when the key resolves to nothing,
        /// and lookup errors are swallowed.
        /// </summary>
        public static Image GetImage(string Key)
        {
            Image img = new Image();
            try
            {
                ImageSource imgSrc = GetImageSource(Key);
                if (imgSrc != null)
                {
                    imgSrc.Freeze();
                }
                img.Source = imgSrc;
            }
            catch
            {
            }
            img.Width = 16;
            img.Height = 16;
            return img;
        }
        /// <summary>
        /// Lookup order: application resources first. Then pack files under Resources/Images,
        /// trying Key as is and then with .png, .ico, .jpg and .bmp; e.g. "save" tries "save",
        /// "save.png", "save.ico", "save.jpg", "save.bmp". The first file found is cached in
        /// application resources under Key. Otherwise RImages' 16-pixel lookup is used. Without an
        /// Application it goes straight to RImages.
        /// </summary>
        public static ImageSource GetImageSource(string Key)
        {
            // если приложение доступно и в глобальной области приложения ресурсы таких надо нету
            if ((app != null) && (!app.Resources.Contains(Key)))
            {
                var resources = System.Reflection.Assembly.GetAssembly(typeof(RResourceDictionary));
                var bmp = GetBitmapFrame(Key);
                if (bmp == null)
                {
                    bmp = GetBitmapFrame(Key + ".png");
                }
                if (bmp == null)
                {
                    bmp = GetBitmapFrame(Key + ".ico");
                }
                if (bmp == null)
                {
                    bmp = GetBitmapFrame(Key + ".jpg");
                }
                if (bmp == null)
                {
                    bmp = GetBitmapFrame(Key + ".bmp");
                }
                if (bmp != null)
                {
                    ImageSource source = bmp as ImageSource;
                    if (app != null)
                    {
                        // Add throws if the key appeared in the meantime. The existing resource is
                        // then kept and read below.
                        try
                        {
                            // то в глобальную область добавляем ресурс с указанным ключом Key
                            System.Windows.Application.Current.Resources.Add(Key, source);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            ImageSource img = null;
            // если приложение доступно и в глобальной области приложения ресурсы такие есть
            if ((app != null) && app.Resources.Contains(Key))
            {
                // выполняем поиск ресурса с указанным ключом Key и приводим его к типу ImageSource
                img = System.Windows.Application.Current.Resources[Key] as ImageSource;
            }
            else
            {
                // Failures in the 16-pixel fallback are swallowed and yield null.
                QUARATOR.Controls.RImages imgList = new Controls.RImages();
                try
                {
                    img = imgList.GetImageSourceX16(Key);
                }
                catch (Exception)
                {
                }
            }
            // если получилось, то замораживаем изображения, чтобы оптимизировать производительность и предотвратить его изменение
            if (img != null)
            {
                img.Freeze();
            }
            // возвращаем его
            return img;
            // если ресурса не существует - мы получим и вернем значение null
        }

        /// <summary>
        /// Returns null on any load failure, such as a missing file or an unreadable format. The
        /// caller treats that as "try the next extension".
        /// </summary>
        static BitmapFrame GetBitmapFrame(string Key)
        {
            // идентификатор ресурса-картинки
            Uri uri = new Uri("pack://application:,,,/QUARATOR.Core;component/Resources/Images/" + Key, UriKind.RelativeOrAbsolute);
            // пробуем загрузить картинки по указанному идентификатору
            try
            {
                BitmapFrame bmp = BitmapFrame.Create(uri);
                // Frozen before return so the frame can be cached in application resources and
                // shared.
                bmp.Freeze();
                return bmp;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The static constructor, run on first access, merges the filter styles into
    /// System.Windows.Application.Current's resources. It needs an Application then; an exception there surfaces
    /// as TypeInitializationException.
    /// </summary>
    public static class RFilterDictionary
    {
        // ссылка на объект, представляющий приложение
        static Application app;
        // Свойство, в котором хранится ссылка на ResourceDictionary со стилями фильтров
        public static ResourceDictionary Dictionary { get; set; }

        // статический конструктор - который вызывается при первом обращении на работу с темой,
        // если этого не происходит, тогда и конструктор не будет вызван
        static RFilterDictionary()
        {
            app = System.Windows.Application.Current;
            Dictionary = new ResourceDictionary();
            InitializeFilterThemes();
        }

        /// <summary>
        /// Has no body. Calling it only triggers the static constructor.
        /// </summary>
        public static void Init()
        {
        }
        public static void Init(Application appl)
        {
            app = appl;
        }

        // загрузка стилей фильтров
        static void InitializeFilterThemes()
        {
            try
            {
                Uri resourcelocater = new Uri("QUARATOR.Core;component/Themes/FilterStyles.xaml",

                   UriKind.Relative);
                Dictionary = System.Windows.Application.LoadComponent(resourcelocater) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка инициализации DefaultTheme.xaml", ex);
            }
            // добавляем в глоабльную коллекцию ресурсов, хранящихся в приложении
            app.Resources.MergedDictionaries.Add(Dictionary);
        }
    }
}
