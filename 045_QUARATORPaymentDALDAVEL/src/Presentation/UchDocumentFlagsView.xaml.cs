/*
 * Code-behind for a WPF view that exposes four boolean dependency properties, EditIsEnabled,
 * IsUploadBS, IsConsolidated and IsPrint, so XAML bindings or a host can drive its flags. The
 * static constructor registers each property once before the type is first used. Each CLR wrapper
 * only forwards to GetValue or SetValue, so bindings, styles and direct code all share the same
 * WPF value store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.Async;
using QUARATOR.Core.DataLoader;
using QUARATOR.Core.RViewManager;
using System.ServiceModel;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for UchDocumentFlagsView.xaml
    /// </summary>
    public partial class UchDocumentFlagsView : RObservableContentControl
    {
        /// <summary>
        /// Assigned only in the static constructor, which the runtime runs before any instance is
        /// created or static member is read.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EditIsEnabledProperty;
        public bool EditIsEnabled
        {
            get
            {
                // The unboxing cast holds because the property is registered as Boolean; with no
                // default supplied, an unset flag reads false.
                return (bool)GetValue(EditIsEnabledProperty);
            }
            set
            {
                SetValue(EditIsEnabledProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty IsUploadBSProperty;
        public bool IsUploadBS
        {
            get
            {
                return (bool)GetValue(IsUploadBSProperty);
            }
            set
            {
                SetValue(IsUploadBSProperty, value);
            }
        }

        public static readonly System.Windows.DependencyProperty IsConsolidatedProperty;
        public bool IsConsolidated
        {
            get
            {
                return (bool)GetValue(IsConsolidatedProperty);
            }
            set
            {
                SetValue(IsConsolidatedProperty, value);
            }
        }


        public static readonly System.Windows.DependencyProperty IsPrintProperty;
        public bool IsPrint
        {
            get
            {
                return (bool)GetValue(IsPrintProperty);
            }
            set
            {
                SetValue(IsPrintProperty, value);
            }
        }

        public UchDocumentFlagsView()
        {
            InitializeComponent();
        }

        static UchDocumentFlagsView()
        {
            // Registered without metadata, so each flag defaults to false and has no change
            // callback; registering the same name twice for this owner would throw, which the
            // single run of a static constructor avoids.
            UchDocumentFlagsView.EditIsEnabledProperty = DependencyProperty.Register("EditIsEnabled", typeof(System.Boolean), typeof(UchDocumentFlagsView));

            UchDocumentFlagsView.IsUploadBSProperty = DependencyProperty.Register("IsUploadBS", typeof(System.Boolean), typeof(UchDocumentFlagsView));

            UchDocumentFlagsView.IsConsolidatedProperty = DependencyProperty.Register("IsConsolidated", typeof(System.Boolean), typeof(UchDocumentFlagsView));

            UchDocumentFlagsView.IsPrintProperty = DependencyProperty.Register("IsPrint", typeof(System.Boolean), typeof(UchDocumentFlagsView));
        }
    }
}
