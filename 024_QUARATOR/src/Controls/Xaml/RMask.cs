/*
 * Attaches an input mask to a TextBox so the text keeps its length and characters are only
 * overwritten in place. The box's key, text input, selection, paste and copy events are routed to
 * this class. Editable positions are those found in EditableCollection, and typed characters are
 * checked against the mask letter at that position. Cleared or rejected positions get defChar, and
 * GetPlace and GetPlaceBack move the caret between editable positions. The selectionChang flag
 * stops the selection handler from moving the caret while the class moves it itself.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Utils;

namespace QUARATOR.Controls.Xaml
{
    public class RMask : RBaseMask
    {
        #region Свойства

        /// <summary>
        /// Both values are computed from the current box text on each read. They need a TextBox,
        /// which the constructor taking only a mask does not set.
        /// </summary>
        public string Value { get { return GetValue(); } }
        public bool IsCorrect { get { return IsCorrectForMask(GetValue()); } }

        private TextBox _TextBox;

        private bool _isCanAllSelected;
        public bool IsCanAllSelected
        {
            get { return _isCanAllSelected; }
            set { _isCanAllSelected = value; }
        }

        #endregion

        #region Конструктор

        public RMask(string Mask)
            : base(Mask)
        {
        }

        public RMask(TextBox textBox)
        {
            initTB(textBox);
        }

        /// <summary>
        /// The mask is set before the handlers are attached and before init(true) runs.
        /// </summary>
        public RMask(TextBox textBox, string Mask)
        {
            this.Mask = Mask;
            initTB(textBox);
            init(true);
        }

        private void initTB(TextBox textBox)
        {
            _TextBox = textBox;

            _TextBox.PreviewTextInput += _TextBox_PreviewTextInput;
            _TextBox.SelectionChanged += _TextBox_SelectionChanged;
            _TextBox.PreviewKeyDown += _TextBox_PreviewKeyDown;

            // The pasting handler of RRegexTextBox is removed so that only this class's Pasting
            // runs for this box.
            DataObject.RemovePastingHandler(_TextBox, RRegexTextBox.Pasting);
            DataObject.AddPastingHandler(_TextBox, Pasting);

            DataObject.RemoveCopyingHandler(_TextBox, Copying);
            DataObject.AddCopyingHandler(_TextBox, Copying);
        }

        #endregion

        #region События

        private void _TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Cleared while keys are handled so that caret moves made here are not snapped again
            // by the selection handler. It is set back after the keys below are handled.
            selectionChang = false;

            TextBox tb = sender as TextBox;

            // A read-only box swallows every key, including the arrow keys.
            if (tb.IsReadOnly)
            {
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Space)
                e.Handled = true;

            // Backspace, Delete and the arrows are fully handled here, so the TextBox never
            // removes characters or moves the caret by itself. Other keys, such as Tab, pass
            // through.
            if (e.Key == Key.Back)
            {
                Back();
                e.Handled = true;
            }

            if (e.Key == Key.Left && tb != null)
            {
                int place = tb.SelectionStart;
                Left(ref place);
                tb.SelectionStart = place;
                e.Handled = true;
            }

            if (e.Key == Key.Right && tb != null)
            {
                int place = tb.SelectionStart;
                Right(ref place);
                tb.SelectionStart = place;
                e.Handled = true;
            }

            if (e.Key == Key.Delete)
            {
                Delete();
                e.Handled = true;
            }
            selectionChang = true;
        }

        private void _TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null && tb.IsReadOnly)
                return;
            // A tab arriving as text is left unhandled. Every other input is marked handled after
            // insertChar, so the box itself never inserts text.
            if (e.Text == "\t")
                return;
            selectionChang = false;
            insertChar(e.Text);
            selectionChang = true;
            e.Handled = true;
        }

        private void _TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                // Keeps a one-character selection like an overwrite cursor. A caret at the end of
                // "12.34" (start 5) moves to 4, and an empty selection inside the text gets length
                // 1.
                if (tb.SelectionStart > 0 && tb.SelectionStart == tb.Text.Length && tb.Text.Length > 0)
                    tb.SelectionStart = tb.Text.Length - 1;

                if (tb.SelectionLength < 1 && tb.SelectionStart < tb.Text.Length)
                    tb.SelectionLength = 1;
            }
            // Snapping to the next editable position is skipped while the class moves the caret
            // itself, or when IsCanAllSelected is true.
            if (selectionChang && !IsCanAllSelected)
            {
                selectionChang = false;
                _TextBox.SelectionStart = GetPlace(_TextBox.SelectionStart);
                e.Handled = true;
                selectionChang = true;
            }
        }

        private void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (e.DataObject.GetDataPresent(typeof(System.String)))
            {
                int start = tb.SelectionStart;
                int length = tb.SelectionLength;
                string paste = (String)e.DataObject.GetData(typeof(System.String));

                // Each pasted character goes through insertChar at the current caret, which moves
                // on after each one. The loop ends when the pasted text runs out or the caret
                // passes the end of the working mask.
                for (int i = 0; tb.SelectionStart <= workMask.Length && i < paste.Length; i++)
                {
                    if (length > 0)
                    {
                        tb.SelectionLength = 1;
                        length--;
                    }
                    else
                        tb.SelectionLength = 0;

                    insertChar(paste[i].ToString());
                }
                // The default paste is always cancelled, so non-text data pastes nothing.
                e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void Copying(object sender, DataObjectCopyingEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                int selStart = tb.SelectionStart;
                int selLength = tb.SelectionLength;
                string text = tb.Text;
                // The clipboard gets the value built by GetSelectedValue instead of the raw
                // selected text, and the default copy is cancelled.
                string replText = GetSelectedValue(selStart, selLength, text);

                e.DataObject.SetData(DataFormats.Text, replText);
                System.Windows.IDataObject dataObject = e.DataObject.GetData(DataFormats.Text) as System.Windows.IDataObject;
                Clipboard.SetData(DataFormats.Text, replText);
                e.Handled = true;
                e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        #endregion

        #region Методы

        public string GetSelectedValue(int selStart, int selLength, string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }

            StringBuilder resultText = new StringBuilder();

            if (MaskIsCorrect)
            {
                int place1, place2;
                for (place1 = 0, place2 = selStart;
                    place1 < selLength && place2 < text.Length;
                    place1++, place2++)
                {
                    // Positions in BracesCollection copy the stored entry for that position, and
                    // positions in SquareBracketsCollection are left out. Any other character is
                    // copied unless it equals defChar.
                    if (BracesCollection.ContainsKey(place2) || SquareBracketsCollection.ContainsKey(place2))
                    {
                        if (BracesCollection.ContainsKey(place2))
                        {
                            resultText.Append(BracesCollection[place2]);
                        }
                    }
                    else
                    {
                        string tmpT = text[place2].ToString();

                        if (!string.IsNullOrEmpty(tmpT))
                        {
                            if (!tmpT.Equals(defChar))
                            {
                                resultText.Append(tmpT);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a correct mask the raw text is used. A start at or past the end gives an
                // empty string, and a selection reaching the end returns the whole text.
                if (selStart >= text.Length)
                {
                    return string.Empty;
                }
                if ((selStart + selLength) >= text.Length)
                {
                    return (text);
                }
                resultText.Append(text.Substring(selStart, selLength));
            }
            // Only the results built here are trimmed; the early returns give the text unchanged.
            return resultText.ToString().Trim();
        }
        public string GetValue()
        {
            return GetValue(_TextBox.Text);
        }

        #region Editable

        private bool selectionChang = true;

        private int GetPlace(int place)
        {
            if (Mask == null)
                return 0;
            // Returns the first editable index at or after place; if none is left, it falls back
            // to GetPlaceBack(workMask.Length, true). With editable positions 0, 1 and 3 in a
            // five-letter mask, GetPlace(4) returns 4. With no editable position at all, it
            // returns 0.
            for (int i = place; i < workMask.Length; i++)
                if (EditableCollection.ContainsKey(i))
                    return i;
            return GetPlaceBack(workMask.Length, true);
        }

        private int GetPlaceBack(int place)
        {
            return GetPlaceBack(place, false);
        }

        private int GetPlaceBack(int place, bool p)
        {
            // Scans down from place for the nearest editable index. If any non-editable index was
            // passed first, one past the found index is returned. With editable 0, 1 and 3, a scan
            // from 3 returns 3 and a scan from 5 returns 4.
            bool c = false;
            int ret = -1;
            for (int i = place; i >= 0; i--)
            {
                if (EditableCollection.ContainsKey(i))
                {
                    ret = i;
                    break;
                }
                c = true;
            }
            if (ret > -1)
            {
                if (c)
                    return ret + 1;
                else
                    return ret;
            }
            else
            {
                // When nothing below is editable, p false falls back to the first editable
                // position from 0, while p true returns 0. The p true case is what stops GetPlace
                // and this method from calling each other again.
                if (!p)
                    return GetPlace(0);
                else
                    return 0;
            }
        }

        public void Back()
        {
            string text = _TextBox.Text;
            int place = _TextBox.SelectionStart;
            // The character under the caret is replaced by defChar, so the text length never
            // changes. With editable 0, 1 and 2 and the caret at 2, GetPlaceBack(2) gives 2 and
            // the caret moves to 1.
            if (EditableCollection.ContainsKey(place))
            {
                string temp = text.Remove(place, 1);
                temp = temp.Insert(place, defChar);
                _TextBox.Text = temp;
            }
            place = GetPlaceBack(place);
            _TextBox.SelectionStart = place > 0 ? place - 1 : 0;
        }

        public void Delete()
        {
            string text = _TextBox.Text;
            int place = _TextBox.SelectionStart;
            if (EditableCollection.ContainsKey(place))
            {
                string temp = text.Remove(place, 1);
                temp = temp.Insert(place, defChar);
                _TextBox.Text = temp;
            }
            // Unlike Back, the caret moves forward to the next editable position after the cleared
            // one.
            _TextBox.SelectionStart = GetPlace(place + 1);
        }

        public void Left(ref int place)
        {
            place = GetPlaceBack(place - 1);
        }

        public void Right(ref int place)
        {
            place = GetPlace(place + 1);
        }

        private void insertChar(string insertChar)
        {
            string text = _TextBox.Text;

            // An empty box is left alone, so the masked text must already be present before typing
            // has any effect.
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            int place = _TextBox.SelectionStart;

            if (EditableCollection.ContainsKey(place))
            {
                string temp = text.Remove(place, 1);
                char pmask = workMask[place];
                bool replaceWithEntered = false;
                // 'N' accepts what testNumber matches, 'A' what testNotNumber matches, and 'X'
                // anything. A rejected character writes defChar, which clears that position
                // instead of keeping the old character.
                if (pmask == 'N' && testNumber.IsMatch(insertChar))
                {
                    replaceWithEntered = true;
                }
                if (pmask == 'A' && testNotNumber.IsMatch(insertChar))
                {
                    replaceWithEntered = true;
                }
                if (pmask == 'X')
                {
                    replaceWithEntered = true;
                }
                if (replaceWithEntered == false)
                {
                    temp = temp.Insert(place, defChar);
                }
                else
                {
                    temp = temp.Insert(place, insertChar);
                }
                _TextBox.Text = temp;
            }
            // The caret advances to the next editable position even when the character was
            // rejected or the caret was not on an editable position.
            _TextBox.SelectionStart = GetPlace(place + 1);
        }


        #endregion

        #region Dispose

        /// <summary>
        /// Detaches the key, text, selection, paste and copy handlers of this instance from the
        /// box.
        /// </summary>
        public void Dispose()
        {
            _TextBox.PreviewTextInput -= _TextBox_PreviewTextInput;
            _TextBox.SelectionChanged -= _TextBox_SelectionChanged;
            _TextBox.PreviewKeyDown -= _TextBox_PreviewKeyDown;

            DataObject.RemovePastingHandler(_TextBox, Pasting);

            DataObject.RemoveCopyingHandler(_TextBox, Copying);
        }
        #endregion

        #endregion
    }
}
