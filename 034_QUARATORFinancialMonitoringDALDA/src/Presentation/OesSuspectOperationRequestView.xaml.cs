/*
 * Code-behind for the request view: the constructor only runs InitializeComponent, so the
 * control's layout, bindings and behaviour are all defined in the XAML markup and whatever data
 * context that markup binds to.
 */
using System.Linq.Expressions;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Navigation;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
	/// <summary>
    /// Логика взаимодействия для OesSuspectOperationRequestView.xaml
	/// </summary>
    public partial class OesSuspectOperationRequestView : RContentControl
	{
		#region Constructors
		public OesSuspectOperationRequestView()
		{
			InitializeComponent();
		}
		#endregion
	}
}
