/*
 * Keeps the hosted WebBrowser on the page named by the view model's Source. On each new
 * DataContext it moves its PropertyChanged handler from the old model to the new one and navigates
 * at once. After that it navigates whenever the model reports a change of Source.
 */
using System.ComponentModel;
using System.Windows;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Окно веб-страницы (RWebBrowserActivity). WebBrowser.Source не привязывается, поэтому
    /// страница открывается при смене адреса в модели представления.
    /// </summary>
    internal partial class WebBrowserForm : RContentControl
    {
        public WebBrowserForm()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as RWebBrowserViewModel;
            if (oldModel != null)
            {
                // Without unhooking, the old model would keep this form alive, and its Source
                // changes would still navigate this browser.
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            var model = e.NewValue as RWebBrowserViewModel;
            if (model != null)
            {
                model.PropertyChanged += OnModelPropertyChanged;
                Navigate(model);
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property is matched by string, so renaming Source silently stops navigation.
            if (e.PropertyName == "Source")
            {
                Navigate((RWebBrowserViewModel)sender);
            }
        }

        private void Navigate(RWebBrowserViewModel model)
        {
            // A null Source leaves the browser on its current page.
            if (model.Source != null)
            {
                browser.Navigate(model.Source);
            }
        }
    }
}
