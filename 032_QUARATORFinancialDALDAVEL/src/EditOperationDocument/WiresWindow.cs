/*
 * Creates a dockable AvalonDock pane whose XAML-declared layout can be replaced by markup read
 * from a file at construction. Without that file, the declared layout is kept; errors surface only
 * as a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.Events;
using QUARATOR.Payment.Async;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Core;
using QUARATOR.Core.Reports.ReporеtView;
using QUARATOR.SpecialControls.Xaml;
using QUARATOR.Core.Collections;
using AvalonDock;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
    public partial class WiresWindow : DockableContent
    {
        public WiresWindow()
        {
            this.InitializeComponent();
            var filename = @"D:\2.08.0016.1\WiresWindow.xaml";
            // The existence check and the read both use the "+"-suffixed path, so the two always
            // refer to the same file.
            if (File.Exists(filename + "+"))
            {
                try
                {
                    var window = System.Windows.Markup.XamlReader.Parse(System.IO.File.ReadAllText(filename + "+")) as AvalonDock.DockableContent;
                    this.Content = window.Content;
                    // The resource dictionary is taken from the loaded root as well, replacing
                    // this pane's own resources.
                    this.Resources = window.Resources;
                }
                catch (Exception ex) { MessageBox.Show(ex.ToString()); }
            }
        }
    }
}
