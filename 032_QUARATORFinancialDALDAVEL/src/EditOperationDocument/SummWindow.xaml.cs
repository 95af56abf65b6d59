/*
 * Dockable pane opened from OperationDocumentFullView's menu. After InitializeComponent it
 * replaces its content and resources with those of a DockableContent parsed from a fixed-path
 * file, when that file exists.
 */
using AvalonDock;
using System;
using System.IO;
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Логика взаимодействия для SummWindow.xaml
    /// </summary>
    public partial class SummWindow : DockableContent
    {
        public SummWindow()
        {
            InitializeComponent();
            string _xaml = @"d:\2.08.0016.1\TestInterfase\TestInterfase\OperDoc\SummWindow.xam+l";
            if (System.IO.File.Exists(_xaml))
            {
                try
                {
                    // Any exception, including one from a root of another type, is caught and
                    // shown; the compiled layout remains.
                    DockableContent _content = System.Windows.Markup.XamlReader.Parse(File.ReadAllText(_xaml)) as DockableContent;
                    Content = _content.Content;
                    Resources = _content.Resources;
                }
                catch (Exception ez)
                {
                    System.Windows.MessageBox.Show(ez.ToString());
                }
            }
        }
    }
}
