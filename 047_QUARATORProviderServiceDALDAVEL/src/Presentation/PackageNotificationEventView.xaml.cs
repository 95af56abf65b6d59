/*
 * Code-behind for the package notification event view; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Localization;
using System.Windows.Controls;
using QUARATOR.Exceptions;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
	/// <summary>
	/// Логика взаимодействия для PackageNotificationEventView.xaml
	/// </summary>
	public partial class RPackageNotificationEventView : RContentControl
	{
		public RPackageNotificationEventView()
		{
			this.InitializeComponent();
		}
	}
}
