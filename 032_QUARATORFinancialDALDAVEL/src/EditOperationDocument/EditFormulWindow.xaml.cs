/*
 * Dockable pane with no compiled markup of its own: the constructor does not call
 * InitializeComponent, so all its content comes from a file at a fixed path.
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
    /// Логика взаимодействия для EditFormulWindow.xaml
    /// </summary>
    public class EditFormulWindow : DockableContent
    {
        public EditFormulWindow()
        {
            string _xaml = @"d:\2.08.0016.1\TestInterfase\TestInterfase\OperDoc\EditFormulWindow.xaml+";
            if (System.IO.File.Exists(_xaml))
            {
                try
                {
                    // When the file is absent or fails to parse, the pane stays empty; in the
                    // failure case the exception text is shown in a message box.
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
