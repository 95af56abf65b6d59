/*
 * Pops up a menu of the view model's possible addresses under the add button; choosing an entry
 * makes it the current possible address and adds it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Address;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL
{
	/// <summary>
	/// Interaction logic for RObjectAddressesToolBar.xaml
	/// </summary>
	public partial class RObjectAddressesToolBar : RObservableContentControl
	{
		public RObjectAddressesToolBar()
		{
			InitializeComponent();
		}

		private ContextMenu PossibleAddressMenu
		{
			// The menu is held in the button's resources, so every open reuses the same menu
			// instance.
			get { return (ContextMenu)AddAddressButton.Resources["PossibleAddressMenu"]; }
		}

		#region Private Method
		private void AddAddressButtonOpen(object sender, RoutedEventArgs e)
		{
			Button b = (Button)e.Source;
			// Requires the button's DataContext to be an AddressesViewModelBase, or the cast
			// throws.
			AddressesViewModelBase viewModel = (AddressesViewModelBase)b.DataContext;
			// The items are re-read from the view model on each open.
			PossibleAddressMenu.ItemsSource = viewModel.PossibleAddresses;
			AddAddressButton.ContextMenu = PossibleAddressMenu;
			PossibleAddressMenu.PlacementTarget = AddAddressButton;
			PossibleAddressMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			PossibleAddressMenu.IsOpen = true;
			PossibleAddressMenu.StaysOpen = false;
		}

		private void PossibleAddressClick(object sender, RoutedEventArgs e)
		{
			// Any exception, including a failed cast, is swallowed, so a bad click does nothing.
			try
			{
				MenuItem mi = (MenuItem)e.OriginalSource;
				ContextMenu cm = (ContextMenu)e.Source;
				AddressesViewModelBase viewModel = (AddressesViewModelBase)cm.DataContext;
				// Must be set before AddPossibleAddress, which takes no argument.
				viewModel.CurrentPossibleAddress = (RAddress)mi.Header;
				viewModel.AddPossibleAddress();
			}
			catch (Exception) { }
		}
		#endregion
	}
}
