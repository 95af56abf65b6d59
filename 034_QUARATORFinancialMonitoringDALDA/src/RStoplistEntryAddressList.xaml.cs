/*
 * Code-behind for a list control of stop-list entry addresses, exposing two bindable dependency
 * properties: the address collection to show and the currently selected address. Neither property
 * has a change callback, so new values reach the XAML bindings without running any code in this
 * class.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.FinancialMonitoring.DALDAVEL
{
    /// <summary>
    /// Interaction logic for RStopListEntryAddressList.xaml
    /// </summary>
    public partial class RStoplistEntryAddressList : RObservableContentControl
    {
        public RStoplistEntryAddressList()
        {
            this.InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Default UIPropertyMetadata gives a null default and no callback, so replacing the
        /// collection only updates the bindings that read it.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryAddressCollectionProperty =
          DependencyProperty.Register(
            "StoplistEntryAddressCollection",
            typeof(RStoplistEntryAddresses),
            typeof(RStoplistEntryAddressList),
            new UIPropertyMetadata());
        public RStoplistEntryAddresses StoplistEntryAddressCollection
        {
            get { return (RStoplistEntryAddresses)GetValue(StoplistEntryAddressCollectionProperty); }
            set { SetValue(StoplistEntryAddressCollectionProperty, value); }
        }
        /// <summary>
        /// Lets the owner read or set the selected address through a binding; null until an address
        /// is selected or assigned.
        /// </summary>
        public static readonly DependencyProperty SelectedAddressProperty =
          DependencyProperty.Register(
          "SelectedAddress",
          typeof(QUARATOR.FinancialMonitoring.RStoplistEntryAddress),
          typeof(RStoplistEntryAddressList),
          new UIPropertyMetadata());
        public QUARATOR.FinancialMonitoring.RStoplistEntryAddress SelectedAddress
        {
            get { return (QUARATOR.FinancialMonitoring.RStoplistEntryAddress)GetValue(SelectedAddressProperty); }
            set { SetValue(SelectedAddressProperty, value); }
        }
        #endregion
    }
}
