/*
 * Code-behind for a WPF content control that shows header parameters of an ROesBase object.
 * Setting the Oes dependency property runs OnOesChanged, which raises a general property-changed
 * notification so bindings re-read derived members such as OesStateName. KfmActionList offers the
 * OesKfmAction values as a dictionary for binding.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for OesHeaderParametersView.xaml
    /// </summary>
    public partial class OesHeaderParametersView : RContentControl
    {
        public OesHeaderParametersView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty OesProperty =
            DependencyProperty.Register("Oes", typeof(ROesBase), typeof(OesHeaderParametersView), new PropertyMetadata((o, e) => OnOesChanged(o, e)));
        public ROesBase Oes
        {
            get { return (ROesBase)GetValue(OesProperty); }
            set { SetValue(OesProperty, value); }
        }
        private static void OnOesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = o as OesHeaderParametersView;
            if (view != null)
            {
                // A null property name tells INotifyPropertyChanged listeners that any property
                // may have changed, so OesStateName is re-read for the new Oes, including when it
                // is null.
                view.RaisePropertyChanged(null);
            }
        }
        public IDictionary<OesKfmAction, string> KfmActionList
        {
            get
            {
                // Built on each read through EnumUtility rather than cached in this class.
                return EnumUtility.GetDictionary<OesKfmAction>();
            }
        }
        public string OesStateName
        {
            get
            {
                // Empty string when no Oes is set or it has no State, so the bound text goes
                // blank.
                if ((Oes != null) && (Oes.State != null))
                    return Oes.State.Name;
                else
                    return string.Empty;

            }
        }
    }
}
