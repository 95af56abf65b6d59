/*
 * Builds AvalonEdit completion entries for object fields and loads them into a static dictionary
 * keyed by field name. RCompletionData holds a type name, the inserted text and a description,
 * draws itself as a small WPF grid, and on completion writes its text into the editor.
 * DescriptionDataDictionary's static constructor calls Load, so calling Init or touching any
 * member fills Descriptions before first use. Load reads a semicolon-separated file from the
 * current working directory, and the entries it creates use the constructor without an image, so
 * they show no icon.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using System.Reflection;
using System.IO;

namespace QUARATOR.AvalonEdit.Description
{
	/// <summary>
	/// One completion entry; the type name chooses the colour of the name in the list.
	/// </summary>
	public class RCompletionData : ICompletionData
    {
        private string _type;
        private string _description;
        private ImageSource _image;

        /// <summary>
        /// Writes here also change what Description returns, because both read the same field.
        /// </summary>
        public string SrtingDescription
        {
            get { return _description; }
            set { _description = value; }
        }

        public object Description
        {
            get { return _description; }
        }

        public ImageSource Image
        {
            get { return _image; }
        }

        /// <summary>
        /// Builds a manifest resource name from a fixed prefix and a file name picked by the type,
        /// then decodes that resource into a bitmap.
        /// </summary>
        private ImageSource getResourceImage()
        {
            try 
            {
                StringBuilder sb = new StringBuilder("QUARATOR.TypeManager.resources.");
                switch (_type)
                {
                    case "Строка":
                        sb.Append("string.gif");
                        break;
                    case "Число":
                        sb.Append("number.jpg");
                        break;
                    case "Дата":
                        sb.Append("date.png");
                        break;
                    default:
                        // A type other than the three known ones gets no image, and no resource is
                        // opened.
                        return null;
                } 
                Assembly assem = Assembly.GetExecutingAssembly();
                Stream stream = assem.GetManifestResourceStream(sb.ToString());
                System.Windows.Media.Imaging.BitmapImage photo = new System.Windows.Media.Imaging.BitmapImage(); 
                photo.BeginInit();
                photo.StreamSource = stream;
                photo.EndInit();
                return photo;
            } 
	        catch
        	{
                // Any failure, such as a resource name absent from the assembly, yields no image
                // instead of an exception.
                return null;
	        }
        }

        public string Text { get; private set; }

        /// <summary>
        /// A new grid is built on every read: icon in column 0, the bold coloured name in column 1
        /// (at least 100 wide), and the italic description filling the rest.
        /// </summary>
        public object Content
        {
            get
            {
                // Types outside the switch, including null, keep black.
                var brush = System.Windows.Media.Brushes.Black;
                switch (_type)
                { 
                    case "Идентификатор объекта":
                        brush = System.Windows.Media.Brushes.Blue;
                        break;
                    case "Строка":
                        brush = System.Windows.Media.Brushes.DeepPink;
                        break;
                    case "Число":
                        brush = System.Windows.Media.Brushes.DarkBlue;
                        break;
                    case "Дата":
                        brush = System.Windows.Media.Brushes.Crimson;
                        break;
                    default:;
                        break;
                }
                System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();
                System.Windows.Controls.ColumnDefinition column0 = new System.Windows.Controls.ColumnDefinition();
                column0.Width = System.Windows.GridLength.Auto;

                System.Windows.Controls.ColumnDefinition column1 = new System.Windows.Controls.ColumnDefinition();
                column1.Width = System.Windows.GridLength.Auto;
                column1.MinWidth = 100;

                System.Windows.Controls.ColumnDefinition column2 = new System.Windows.Controls.ColumnDefinition();
                
                column2.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
     
                grid.ColumnDefinitions.Add(column0);
                grid.ColumnDefinitions.Add(column1);
                grid.ColumnDefinitions.Add(column2);

                // With no image, column 0 stays empty and its auto width shrinks to nothing.
                if (Image != null)
                {
                    System.Windows.FrameworkElement icon = new System.Windows.Controls.Image
                    {
                        Source = Image,
                        Width = 16,
                        Height = 16
                    };
                    grid.Children.Add(icon);
                    System.Windows.Controls.Grid.SetColumn(icon, 0);
                }

                System.Windows.FrameworkElement nameText = new System.Windows.Controls.TextBlock
                {
                    Text = Text,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = brush
                };
                grid.Children.Add(nameText);
                System.Windows.Controls.Grid.SetColumn(nameText, 1);

                System.Windows.FrameworkElement t = new System.Windows.Controls.TextBlock
                {
                    Text = SrtingDescription,
                    FontStyle = System.Windows.FontStyles.Italic
                };
                grid.Children.Add(t);
                System.Windows.Controls.Grid.SetColumn(t, 2);

                return grid;
            }
        }
        
        /// <summary>
        /// Every entry has the same priority, so none is ranked above another.
        /// </summary>
        public double Priority
        {
            get { return 0.0; }
        }

        /// <summary>
        /// Создание элемента для добавления в AvalonEdit
        /// </summary>
        /// <param name="type">Название типа данных (например: string, int, date)</param>
        /// <param name="text">Имя поля</param>
        /// <param name="description">Описание поля</param>
        public RCompletionData(string type, string text, string description)
        {
            _type = type;
            this.Text = text;
            _description = description;
        }

        /// <summary>
        /// Создание элемента для добавления в AvalonEdit
        /// </summary>
        /// <param name="type">Название типа данных (например: string, int, date)</param>
        /// <param name="text">Имя поля</param>
        /// <param name="description">Описание поля</param>
        public RCompletionData(ImageSource im, string type, string text, string description)
        {
            _image = im;
            _type = type;
            this.Text = text;
            _description = description;
        }
        /// <summary>
        /// Replaces the typed segment with Text; the event arguments are not used.
        /// </summary>
        public void Complete(ICSharpCode.AvalonEdit.Editing.TextArea textArea, ICSharpCode.AvalonEdit.Document.ISegment completionSegment, System.EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, this.Text);
        }
    }
    /// <summary>
    /// Словарь описания полей типов объектов
    /// </summary>
    public static class DescriptionDataDictionary
    {
        /// <summary>
        /// Loading runs once, the first time the class is used.
        /// </summary>
        static DescriptionDataDictionary()
        {
            Load();
        }

        /// <summary>
        /// Resolved against the current working directory, not the program's folder, so changing
        /// the working directory changes which file is read.
        /// </summary>
        public static string fieldsDescriptionFile = "FieldDescription.csv";
        /// <summary>
        /// Словарь описаний полей.
        /// </summary>
        public static Dictionary<string, ICompletionData> Descriptions;

        /// <summary>
        /// Проинициализировать класс.
        /// Инициализация необходима для выполнения static конструктора. 
        /// </summary>
        public static void Init()
        { }

        /// <summary>
        /// Загрузка фаила с описанием полей.
        /// </summary>
        public static void Load()
        {
            // A fresh dictionary is made first, so calling Load again drops earlier entries, and a
            // missing file leaves it empty.
            Descriptions = new Dictionary<string, ICompletionData>();
            if (File.Exists(System.IO.Directory.GetCurrentDirectory() + "/" + fieldsDescriptionFile))
            {
                // Read with code page 1251 (Windows Cyrillic), so the file must be saved in that
                // encoding.
                string[] strings = File.ReadAllLines(System.IO.Directory.GetCurrentDirectory() + "/" + fieldsDescriptionFile, System.Text.Encoding.GetEncoding(1251));
                foreach (var row in strings)
                {
                    string[] item = row.Split(';');
                    // Rows with fewer than four fields are skipped, and for a repeated name only
                    // the first row counts. For "Name;Строка;x;Client name" the key and text are
                    // Name, the type is Строка, the description is Client name, and the third
                    // field is ignored.
                    if (item.Length > 3 && !Descriptions.ContainsKey(item[0]))
                    {
                        Descriptions.Add(item[0], new RCompletionData(item[1], item[0], item[3]));
                    }
                }
            }
        }
    }
}
