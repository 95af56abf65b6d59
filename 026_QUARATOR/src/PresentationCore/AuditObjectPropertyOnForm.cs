/*
 * Audits an object bound to a form: when the attached AuditRObject value changes on an element,
 * the new value goes to RAuditManager.Audit together with the script state of the nearest editable
 * phase view model found through DataContext.
 */
using System.Windows;

using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Common;

namespace QUARATOR.PresentationCore
{
    public class AuditObjectPropertyOnForm
    {
        /// <summary>
        /// The default is a fresh object instance, so any value that is set, null included, counts
        /// as a change and triggers auditing.
        /// </summary>
        public static DependencyProperty AuditRObjectProperty =
        DependencyProperty.RegisterAttached("AuditRObject", typeof(object), typeof(AuditObjectPropertyOnForm), new UIPropertyMetadata(new object(), OnAuditRObjectPropertyChanged));

        public static RObject GetAuditRObject(DependencyObject frm)
        {
            return (RObject)frm.GetValue(AuditRObjectProperty);
        }

        public static void SetAuditRObject(DependencyObject frm, RObject value)
        {
            frm.SetValue(AuditRObjectProperty, value);
        }


        private static void OnAuditRObjectPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fel = depObj as FrameworkElement;
            RBaseEditablePhaseViewModel fromViewModel = GetActualDataContext(fel) as RBaseEditablePhaseViewModel;

            if (fromViewModel != null)
            {
                RAuditManager audM = new RAuditManager();
                audM.Audit(e.NewValue, fromViewModel.ScriptState);
            }
        }

        /// <summary>
        /// Walks up logical parents until one has a non-null DataContext and returns null past the
        /// top; each element on the way must be a FrameworkElement.
        /// </summary>
        private static object GetActualDataContext(DependencyObject frm)
        {
            object dataContext = null;

            if (frm != null)
            {
                dataContext = (frm as FrameworkElement).DataContext;

                if (dataContext == null)
                {
                    dataContext = GetActualDataContext((frm as FrameworkElement).Parent);
                }
            }
            return dataContext;
        }
    }
}
