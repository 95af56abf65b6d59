/*
 * Partial code-behind that contributes only the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Controls;

namespace QUARATOR.CardFile.Presentation
{
	/// <summary>
	/// Логика взаимодействия для CardFileAcceptView.xaml
	/// </summary>
    public partial class CardFileAcceptView
	{
		public CardFileAcceptView()
		{ 
			// Loads and wires the XAML-defined elements; without it the view stays empty.
			this.InitializeComponent();
		}
    }
}
