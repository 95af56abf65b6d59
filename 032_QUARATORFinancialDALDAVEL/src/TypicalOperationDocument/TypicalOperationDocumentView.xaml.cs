/*
 * WPF code-behind whose only logic is a constructor that loads the markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
	/// <summary>
	/// Interaction logic for TypicalOperationDocumentView.xaml
	/// </summary>
	public partial class TypicalOperationDocumentView : RContentControl
	{
		public TypicalOperationDocumentView()
		{
			// Builds the element tree declared in the XAML; without this call the view stays
			// empty.
			InitializeComponent();
		}
	}
}
