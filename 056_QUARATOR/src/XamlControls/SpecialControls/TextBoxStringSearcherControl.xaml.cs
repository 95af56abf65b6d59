/*
 * A WPF control that finds every case-insensitive occurrence of a search string in a bound TextBox
 * and steps through the hits. DoSearch fills SearchResult with the start and length of each hit.
 * SearchResultIndex points into that list, with -1 meaning no current hit, and its setter focuses
 * the TextBox and selects that hit. CanUp and CanDown guard the stepping methods and are re-raised
 * whenever the index or the search text changes. Changing TextToSearch does not search again;
 * results refresh only when the search command runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.XamlControls.SpecialControls
{
    /// <summary>
    /// Interaction logic for TextBoxStringSearcherControl.xaml
    /// </summary>
    public partial class TextBoxStringSearcherControl : RObservableContentControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind the TextBox to be searched.
        /// </summary>
        public static readonly DependencyProperty SourseTextBoxProperty =
            DependencyProperty.Register("SourseTextBox", typeof(System.Windows.Controls.TextBox),
                    typeof(TextBoxStringSearcherControl));

        public TextBoxStringSearcherControl()
        {
            InitializeComponent();
        }

        public System.Windows.Controls.TextBox SourseTextBox
        {
            get { return (System.Windows.Controls.TextBox)GetValue(SourseTextBoxProperty); }
            set { SetValue(SourseTextBoxProperty, value); }
        }

        string textToSearch = null;
        public string TextToSearch
        {
            get
            {
                // The getter never returns null: a null or empty value is stored and returned as
                // String.Empty.
                if (String.IsNullOrEmpty(textToSearch))
                {
                    textToSearch = String.Empty;
                }
                return textToSearch;
            }
            set
            {
                textToSearch = value;
                RaisePropertyChanged<string>(() => TextToSearch);
                // The field is set directly rather than through the property, so the TextBox
                // selection stays as it is and no SearchResultIndex notification is raised. CanUp
                // and CanDown then both report false until the next search.
                searchResultIndex = -1;
                RaisePropertyChanged<bool>(() => CanDown);
                RaisePropertyChanged<bool>(() => CanUp);
            }
        }

        List<SearchResult> searchResult = null;
        public List<SearchResult> SearchResult
        {
            get
            {
                // Created on first access, so callers never see null.
                if (searchResult == null) { searchResult = new List<SearchResult>(); }
                return searchResult;
            }
        }

        int searchResultIndex = -1;
        public int SearchResultIndex
        {
            get
            {
                return searchResultIndex;
            }
            set
            {
                searchResultIndex = value;
                RaisePropertyChanged<int>(() => SearchResultIndex);
                if (SourseTextBox != null)
                {
                    SourseTextBox.Focus();
                    // An index of -1 puts the caret at the start with nothing selected. Any other
                    // index must lie within SearchResult.
                    if (searchResultIndex == -1)
                    {
                        SourseTextBox.SelectionStart = 0;
                        SourseTextBox.SelectionLength = 0;
                    }
                    else
                    {
                        SourseTextBox.SelectionStart = SearchResult[searchResultIndex].Pos;
                        SourseTextBox.SelectionLength = SearchResult[searchResultIndex].Length;
                    }
                }
                RaisePropertyChanged<bool>(() => CanDown);
                RaisePropertyChanged<bool>(() => CanUp);
            }
        }

        public bool CanDown
        {
            get
            {
                Boolean result = false;
                // Down is allowed only before the last hit. For example, with 3 hits, index 1
                // gives true and index 2 gives false.
                if (SearchResultIndex != -1 && SearchResultIndex < SearchResult.Count - 1)
                {
                    result = true;
                }
                return result;
            }
        }

        public bool CanUp
        {
            get
            {
                Boolean result = false;
                // Up is allowed only after the first hit, so index 0 or -1 gives false.
                if (SearchResultIndex != -1 && SearchResultIndex > 0)
                {
                    result = true;
                }
                return result;
            }
        }

        private void DoSearch()
        {
            SearchResult.Clear();
            // The index is reset before scanning, which also clears the selection in the TextBox.
            SearchResultIndex = -1;
            if (SourseTextBox != null)
            {
                String source = SourseTextBox.Text;
                if (!String.IsNullOrEmpty(source) && !String.IsNullOrEmpty(TextToSearch))
                {
                    int pos = 0;
                    while (true)
                    {
                        // The scan starts one character past the previous hit, so overlapping
                        // matches are found. For example, searching "aa" in "aaa" finds positions
                        // 0 and 1.
                        int patternPos = source.IndexOf(TextToSearch, pos, StringComparison.InvariantCultureIgnoreCase);
                        if (patternPos == -1)
                        {
                            break;
                        }
                        else
                        {
                            SearchResult.Add(new SearchResult(patternPos, TextToSearch.Length));
                        }
                        pos = patternPos + 1;
                    }
                }
            }
            if (SearchResult.Count > 0)
            {
                // After a search with hits, the first hit is selected at once.
                SearchResultIndex = 0;
            }
        }

        private void DoUp()
        {
            if (CanUp)
            {
                SearchResultIndex--;
            }
        }

        private void DoDown()
        {
            if (CanDown)
            {
                SearchResultIndex++;
            }
        }

        public ICommand DoUpCommand
        {
            get
            {
                // Each get returns a new command. It has no CanExecute, so DoUp and DoDown check
                // CanUp and CanDown themselves.
                return new RDelegateCommand(new Action(() =>
                {
                    DoUp();
                }));
            }
        }

        public ICommand DoDownCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() =>
                {
                    DoDown();
                }));
            }
        }

        public ICommand DoSearchCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() =>
                {
                    DoSearch();
                }));
            }
        }
    }

    /// <summary>
    /// One hit: its start index in the TextBox text and its length, which is the length of the
    /// search string.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(Int32 pos, Int32 length)
        {
            Pos = pos;
            Length = length;
        }

        public Int32 Pos { get; set; }
        public Int32 Length { get; set; }
    }
}
