using System.Windows;
using System.Windows.Controls;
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
		}
	}
}
