/*
 * Moves typed text into the txt box when another element holds keyboard focus, so that typing
 * anywhere in the view starts the entry.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Card.DALDAVEL;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using System.Windows.Controls.Primitives;

namespace QUARATOR.Card.DALDAVEL
{
	/// <summary>
	/// Interaction logic for PANReaderView.xaml
	/// </summary>
	public partial class PANReaderView : RContentControl
	{
		#region Constructor

		public PANReaderView()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Methode

		private void Root_TextInput(object sender, TextCompositionEventArgs e)
		{
			if (Keyboard.FocusedElement != txt)
			{
				Keyboard.Focus(txt);
				// The typed text replaces the box's earlier content and the caret is placed after
				// it; once txt has focus, the handler does nothing.
				txt.Text = e.Text;
				txt.Select(e.Text.Length, 0);
			}
		}
		#endregion
	}//cls
}//nmsp
