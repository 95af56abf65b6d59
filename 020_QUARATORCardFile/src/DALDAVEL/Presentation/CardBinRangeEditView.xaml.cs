/*
 * WPF code-behind whose layout is defined in XAML; it adds no behaviour beyond loading that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
	/// <summary>
	/// Логика взаимодействия для CardBinRangeEditView.xaml
	/// </summary>
	public partial class CardBinRangeEditView : RContentControl
	{
		public CardBinRangeEditView()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
