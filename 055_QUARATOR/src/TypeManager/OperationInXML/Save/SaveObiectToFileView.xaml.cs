using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Markup;
using System.Xml.XPath;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.OperationInXML.Save
{
	/// <summary>
	/// Логика взаимодействия для SaveObiectToFileView.xaml
	/// </summary>
	public partial class SaveObiectToFileView : RContentControl
	{
        /// <summary>
        /// Конструктор
        /// </summary>
        public SaveObiectToFileView()
		{
			this.InitializeComponent();
#if DEBUG
            // The view is replaced by markup from this file only when the file exists; otherwise
            // the compiled layout with its ShowTree check box stays.
            string xaml = @"D:\2.08.0000\TestInterfase\TestInterfase\SaveObiectToFileView.xaml";
            // Выполняем подготовку только если файл существует.
            if (File.Exists(xaml))
            {
                // Выгружаем файл в ContentControl
                string code = File.ReadAllText(xaml);
                // The loaded markup replaces every child of the grid, so the compiled check box is
                // dropped.
                InnerContent.Children.Clear();
                InnerContent.Children.Add(XamlReader.Parse(code) as FrameworkElement);
            }
#endif
        }
	
	}
}
