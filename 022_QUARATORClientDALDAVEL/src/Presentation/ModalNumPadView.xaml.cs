/*
 * Code-behind for a modal numeric pad view that redirects typed text into the TxtB box when the
 * box is not focused.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ModalNumPadView.xaml
    /// </summary>
    public partial class ModalNumPadView : RContentControl
    {
        public ModalNumPadView()
        {
            InitializeComponent();
        }

        private void Root_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (Keyboard.FocusedElement != TxtB)
            {
                Keyboard.Focus(TxtB);
                // Focus moves first so later keystrokes reach TxtB directly. The first character
                // replaces its text and Select puts the caret after it; typing 5 leaves "5" with
                // the caret at index 1.
                TxtB.Text = e.Text;
                TxtB.Select(e.Text.Length, 0);
            }
        }
    }
}
