/*
 * Main pane of the operation document editor, shown first by OperationDocumentFullView when it
 * loads; it builds its compiled layout and may swap in content and resources parsed from a
 * fixed-path file.
 */
using AvalonDock;
using System;
using System.IO;
using System.Windows;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    /// <summary>
    /// Логика взаимодействия для MainView.xaml
    /// </summary>
    public partial class MainView : DockableContent
    {
        public MainView()
        {
            // Called before InitializeComponent, so the compiled markup loads only after this
            // initialisation has run.
            RResourceDictionary.Init();
            InitializeComponent();
            string _xaml = @" D:\2.08.0016.1\TestInterfase\TestInterfase\OperDoc\mainOperDoc.xaml+";
            if (System.IO.File.Exists(_xaml))
            {
                try
                {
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
