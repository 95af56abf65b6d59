/*
 * A WPF content control that acts as a view, with empty window operations, change notifications
 * and a per-property error store exposed through IDataErrorInfo. Derived controls call AddError,
 * RemoveError or ClearErrors, and each change raises PropertyChanged for Error and for the
 * property name, so bindings re-read both the summary and the indexer. Setting the view model
 * through the view interface is moved onto the control's dispatcher thread when called from
 * another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Extensions;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core
{
    public class RObservableContentControl : ContentControl, IView, INotifyPropertyChanged, IDataErrorInfo
    {
        #region IView

        /// <summary>
        /// Close, Show, Hide and Activate do nothing for this control.
        /// </summary>
        void IView.Close()
        {

        }

        void IView.Show()
        {

        }

        void IView.Hide()
        {

        }

        void IView.Activate()
        {

        }

        SizeToContent IView.SizeToContent
        {
            // Always reports Manual, whatever the content size.
            get { return System.Windows.SizeToContent.Manual; }
        }

        IViewModel IView.DataContext
        {
            // Yields null when the DataContext is not an IViewModel.
            get { return this.DataContext as IViewModel; }
            set
            {
                SetDataContext(value);
                // Raised on the caller's thread once SetDataContext has returned.
                this.RaisePropertyChanged("DataContext");
            }
        }

        IAddChild IView.ViewContainer
        {
            get { return this.Parent as IAddChild; }
            // The assigned value is ignored; setting only raises the notification, and the getter
            // is null unless the parent implements IAddChild.
            set { this.RaisePropertyChanged("ViewContainer"); }
        }

        bool IView.IsLongAction { get; set; }

        string IView.LongActionText { get; set; }

        string IView.GetXAML()
        {
            return Helper.GetXAMLText(this);
        }

        #endregion  //IView

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetDataContext(IViewModel value)
        {
            if (this.CheckAccess())
            {
                this.DataContext = value;
            }
            else
            {
                // Invoke blocks until the dispatcher thread has run this method again, where
                // CheckAccess now succeeds.
                this.Dispatcher.Invoke(new SetDataContextDelegate(this.SetDataContext), value);
            }
        }

        protected void RaisePropertyChanged(string propName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            PropertyChangedEventHandler changed = PropertyChanged;

            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Takes a lambda such as () =&gt; this.Error and builds the event arguments from it.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            this.RaisePropertyChangedInternal(PropertyExtensions.CreateChangeEventArgs(property));
        }

        private void RaisePropertyChangedInternal(PropertyChangedEventArgs args)
        {
            PropertyChangedEventHandler changed = PropertyChanged;

            if (null != changed)
            {
                changed(this, args);
            }
        }

        #endregion  //INotifyPropertyChanged

        #region IDataErrorInfo

        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (string name in _ErrorDictonary.Keys)
                {
                    // One line per entry, e.g. "Name=Required"; with no errors the result is an
                    // empty string.
                    sb.AppendLine(string.Format("{0}={1}", name, _ErrorDictonary[name].Text));
                }
                return sb.ToString();
            }
        }

        public string this[string propertyName]
        {
            get
            {
                // Properties without an entry report an empty string, which bindings read as
                // valid.
                string result = string.Empty;

                IError error;
                if (_ErrorDictonary.TryGetValue(propertyName, out error))
                {
                    result = error.Text;
                }

                return result;
            }
        }

        #endregion  //IDataErrorInfo

        #region Errors

        private Dictionary<string, IError> _ErrorDictonary = new Dictionary<string, IError>();

        protected void AddError(string propertyName, IError error)
        {
            // Removing first lets an existing entry be replaced, since Add throws on a duplicate
            // key; this also raises the notifications a second time.
            this.RemoveError(propertyName);
            _ErrorDictonary.Add(propertyName, error);
            this.RaisePropertyChanged(() => this.Error);
            this.RaisePropertyChanged(propertyName);
        }

        protected void AddError(string propertyName, string text)
        {
            // The text is wrapped in an RError whose first argument is empty.
            this.AddError(propertyName, new RError(string.Empty, text));
        }

        protected void RemoveError(string propertyName)
        {
            // Removing a name with no entry does nothing, but the notifications are still raised.
            _ErrorDictonary.Remove(propertyName);
            this.RaisePropertyChanged(() => this.Error);
            this.RaisePropertyChanged(propertyName);
        }

        protected void ClearErrors()
        {
            // ToList takes a snapshot because RemoveError changes the dictionary during the loop.
            foreach (string name in _ErrorDictonary.Keys.ToList())
            {
                this.RemoveError(name);
            }
        }

        protected RErrorCollection GetTemporaryErrors
        {
            get
            {
                // A new collection is built on every read and holds only the errors, not their
                // property names.
                RErrorCollection result = new RErrorCollection();
                foreach (KeyValuePair<string, IError> kvp in _ErrorDictonary)
                {
                    result.Add(kvp.Value);
                }
                return result;
            }
        }
        #endregion //Errors
    }
}
