/*
 * Code-behind for a WPF view derived from RContentControl; its constructor only calls
 * InitializeComponent, which creates the controls declared in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.View.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
	/// <summary>
	/// Логика взаимодействия для RAccountingTransactionView.xaml
	/// </summary>
	public partial class RAccountingTransactionView : RContentControl
	{
		public RAccountingTransactionView()
		{
			this.InitializeComponent();
		}
	}
}
