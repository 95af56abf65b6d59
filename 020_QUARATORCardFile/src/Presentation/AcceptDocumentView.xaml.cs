/*
 * Code-behind part that adds no logic beyond loading the view's markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Controls;
using System.Windows.Controls.Primitives;

namespace QUARATOR.CardFile.Presentation
{
	/// <summary>
	/// Логика взаимодействия для AcceptDocumentView.xaml
	/// </summary>
    public partial class AcceptDocumentView
    {
		public AcceptDocumentView()
		{ 
			// Must run first in the constructor so the XAML-declared controls exist.
			this.InitializeComponent();
		}
    }
}
