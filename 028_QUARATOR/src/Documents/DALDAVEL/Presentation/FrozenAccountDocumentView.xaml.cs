using System.Windows;
using System.Windows.Controls;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
	/// <summary>
	///     Представление приостановления расходных операций
	/// </summary>
	public partial class FrozenAccountDocumentView : RContentControl
	{
		/// <summary>
		///     Конструктор
		/// </summary>
		public FrozenAccountDocumentView()
		{
			// Loads the XAML layout; named fields such as txtFIO and infoPopup stay null until
			// this runs.
			InitializeComponent();
			AgreementList.SelectionChanged += AgreementList_SelectionChanged;
		}

		/// <summary>
		///     A grid's selected rows can't be bound: the agreements chosen, which the toolbar's
		///     «Удалить» takes out of the document, are handed to the model as they are selected.
		/// </summary>
		private void AgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			FrozenAccountDocumentViewModel model = DataContext as FrozenAccountDocumentViewModel;
			if (model != null)
				model.SelectedOnViewAgreements = AgreementList.SelectedItems;
		}
	}
}
