/*
 * Builds a dockable AvalonDock pane from its XAML, then may swap in content and resources parsed
 * at runtime from a file on disk. Any exception during reading, parsing or assigning is shown in a
 * message box instead of propagating.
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
    public partial class WiresTreeWindow : DockableContent
    {
        public WiresTreeWindow()
        {
            this.InitializeComponent();
            var filename = @"d:\2.08.0016.1\TestInterfase\TestInterfase\OperDoc\WiresTreeWindow.xaml";
            // Only the path with a trailing "+" is checked and read; the base path is never
            // opened.
            if (File.Exists(filename + "+"))
            {
                try
                {
                    // If the parsed root is not a DockableContent, the cast yields null and the
                    // next line throws into the catch.
                    var window = System.Windows.Markup.XamlReader.Parse(System.IO.File.ReadAllText(filename + "+")) as AvalonDock.DockableContent;
                    this.Content = window.Content;
                    this.Resources = window.Resources;
                }
                catch (Exception ex) { MessageBox.Show(ex.ToString()); }
            }
        }
    }
}
