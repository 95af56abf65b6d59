/*
 * Code-behind for the options grid. When the view model arrives as DataContext, it binds the grid
 * to the model's filtered UsedOptions and builds three frozen text columns plus one template
 * column per possible term value. If the term attribute is not known yet, the columns wait for a
 * matching property-change notification from the model. ProductOptionsTemplateSelector builds each
 * term cell's template from XAML text bound to the option's DinObject member for that term.
 * ProductOptionsTemplateDictionary loads a shared resource dictionary once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.TypeManager;
using System.Windows.Data;
using QUARATOR.Core;
using System.ComponentModel;
using Microsoft.Win32;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    public partial class RProductOptionsView : RContentControl
    {
        public RProductOptionsView()
        {
            // Subscribed before InitializeComponent so that a DataContext set during
            // initialization is still handled.
            DataContextChanged += RProductOptionsView_DataContextChanged;
            InitializeComponent();
        }

        void RProductOptionsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribes at once, so this setup runs only for the first DataContext assigned.
            DataContextChanged -= RProductOptionsView_DataContextChanged;
            var model = DataContext as RProductOptionsModel;
            if (model.OptionsSet.AgreeTermAttr != null)
            {
                AddColumns(model);
            }
            else
            {
                // Column building waits for the change that model_PropertyChanged checks for.
                model.PropertyChanged += model_PropertyChanged;
            }
            optionsDataGrid.ItemsSource = model.UsedOptions;

        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            var model = sender as RProductOptionsModel;
            // Only this property name rebuilds the columns. The handler stays attached, so each
            // such notification rebuilds them again.
            if (e.PropertyName == "Procuct")
            {
                AddColumns(model);
            }
        }

        private void AddColumns(RProductOptionsModel model)
        {
            // Clearing first lets repeated calls rebuild the columns without duplicates.
            optionsDataGrid.Columns.Clear();
            optionsDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Наименование опции", Binding = new Binding("Name") });
            optionsDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Валюта", Binding = new Binding("Currency.ShortName") });
            optionsDataGrid.Columns.Add(new DataGridTextColumn() { Header = "Значение опции", Binding = new Binding("OptionValue"), Width= 100 });
            // The name, currency and value columns stay in view while the term columns scroll.
            optionsDataGrid.FrozenColumnCount = 3;
            optionsDataGrid.MaxHeight = SystemParameters.PrimaryScreenHeight- 200;
            if (model.OptionsSet.AgreeTermAttr != null)
            {
                // Each term column binds to DinObject under the term name passed through
                // GetValidName. The display selector and the edit selector differ only in ForEdit.
                foreach (QUARATOR.Core.INamedValue nameValue in model.OptionsSet.AgreeTermAttr.PossibleValues)
                {
                    var col = new DataGridTemplateColumn()
                    {
                        Header = nameValue.Name,
                        CellTemplateSelector = new ProductOptionsTemplateSelector()
                        {
                            BindingPath = "DinObject." + nameValue.Name.GetValidName()
                        },
                        CellEditingTemplateSelector = new ProductOptionsTemplateSelector()
                        {
                            BindingPath = "DinObject." + nameValue.Name.GetValidName(),
                            ForEdit = true
                        },
                    };

                    optionsDataGrid.Columns.Add(col);
                }
            }
        }

    }

    /// <summary>
    /// Builds cell templates at run time by parsing XAML text with XamlReader.Parse, with
    /// BindingPath spliced into the markup, so BindingPath must be valid binding path text.
    /// </summary>
    public class ProductOptionsTemplateSelector : DataTemplateSelector
    {
        public bool ForEdit { set; get; }
        /// <summary>
        /// Check box whose binding writes back on every change.
        /// </summary>
        private DataTemplate GetLogicalTemplate()
        {

            var s = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:velletix=""http://www.vendor.example/xaml/presentation"" >"
              + "  <CheckBox IsChecked=\"{Binding " + this.BindingPath + ",UpdateSourceTrigger=PropertyChanged }\" ";

            s += "/></DataTemplate>";
            object o = System.Windows.Markup.XamlReader.Parse(s);
            return (o is DataTemplate) ? (DataTemplate)o : null;
        }
        /// <summary>
        /// Text box that writes back when focus leaves it. Only the display version gets a thin
        /// border.
        /// </summary>
        private DataTemplate GetTextTemplate()
        {

            var s = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:velletix=""http://www.vendor.example/xaml/presentation"" >"
              + "  <TextBox Text=\"{Binding " + this.BindingPath + ",UpdateSourceTrigger=LostFocus}\" ";
            if (!ForEdit)
            {
                s+=" BorderThickness=\"0.5\"    ";
            }
            s += "/></DataTemplate>";
            object o = System.Windows.Markup.XamlReader.Parse(s);
            return (o is DataTemplate) ? (DataTemplate)o : null;
        }

        /// <summary>
        /// Combo box that lists BaseAttr.PossibleValues and stores their Value. In display mode the
        /// combo is collapsed, and a text block shows its Text through the element name.
        /// </summary>
        private DataTemplate GetComboTemplate()
        {

            var s = @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:velletix=""http://www.vendor.example/xaml/presentation"" >"
                + "<Grid>"
                    + "<ComboBox SelectedValue=\"{Binding " + this.BindingPath + " ,UpdateSourceTrigger=PropertyChanged}\" ItemsSource=\"{Binding BaseAttr.PossibleValues }\" Name=\"ComboBox\"   SelectedValuePath=\"Value\"  ";
            if (!ForEdit)
            { s += " BorderThickness=\"0\"    Visibility=\"Collapsed\" "; }
            s += ">"
              + "<ComboBox.ItemTemplate> <DataTemplate>  <Border BorderThickness=\"0.5\" BorderBrush=\"Navy\" >"
              + " <TextBlock MaxHeight=\"100\" MaxWidth=\"150\" TextWrapping=\"WrapWithOverflow\" Text=\"{Binding Name}\" />"

              + " </Border></DataTemplate></ComboBox.ItemTemplate></ComboBox>";
            if (!ForEdit)
            {
                s += "            <TextBlock MaxHeight=\"100\" MaxWidth=\"150\" TextWrapping=\"WrapWithOverflow\" Text=\"{Binding ElementName=ComboBox ,Path=Text}\" />";
            }

            s += "</Grid></DataTemplate>  ";
            object o = System.Windows.Markup.XamlReader.Parse(s);
            return (o is DataTemplate) ? (DataTemplate)o : null;
        }
        public string BindingPath { set; get; }

        /// <summary>
        /// Every RProductOption gets the text template. Any other item gets an empty DataTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RProductOption option = item as RProductOption;
            var res = new DataTemplate();
            if (option != null)
            {

                res = GetTextTemplate();
                return res;
            }
            else
            {
                return res;
            }
        }
    }

    /// <summary>
    /// The static constructor loads TemplateDictionary.xaml when the class is first used. A failed
    /// load is shown in a message box and leaves Dictionary empty but not null.
    /// </summary>
    public static class ProductOptionsTemplateDictionary
    {
        public static ResourceDictionary Dictionary;
        static ProductOptionsTemplateDictionary()
        {

            Dictionary = new ResourceDictionary();
            try
            {
                Uri uri = new Uri("QUARATOR.Core;component/ProductOptions/TemplateDictionary.xaml", UriKind.Relative);
                Dictionary.MergedDictionaries.Add(System.Windows.Application.LoadComponent(uri) as ResourceDictionary);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
    }


}
