using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Filter form of the search for suspicious operations of legal entities: the period, the least
    /// sum, the search flags and the keywords to look for
    /// </summary>
    public partial class LegalSuspectOperationsSearchFilterView : RContentControl
    {
        public LegalSuspectOperationsSearchFilterView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A list box's selected items can't be bound, so the keywords picked are handed to the
        /// view model here.
        /// </summary>
        private void KeywordsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as LegalSuspectOperationsSearchFilterViewModel;
            if (viewModel == null)
            {
                return;
            }
            foreach (string keyword in e.RemovedItems)
            {
                viewModel.SelectedKeywords.Remove(keyword);
            }
            foreach (string keyword in e.AddedItems)
            {
                viewModel.SelectedKeywords.Add(keyword);
            }
        }

        /// <summary>
        /// Adds the typed word to the vocabulary shown; the view model reports edits of the user's
        /// own vocabulary when the form closes.
        /// </summary>
        private void AddKeyword_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as LegalSuspectOperationsSearchFilterViewModel;
            string keyword = NewKeyword.Text.Trim();
            if (viewModel != null && keyword.Length > 0 && !viewModel.KeywordsVocabulary.Contains(keyword))
            {
                viewModel.KeywordsVocabulary.Add(keyword);
                NewKeyword.Clear();
            }
        }

        /// <summary>
        /// Removes the chosen words from the vocabulary shown.
        /// </summary>
        private void RemoveKeyword_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as LegalSuspectOperationsSearchFilterViewModel;
            if (viewModel != null)
            {
                foreach (string keyword in KeywordsList.SelectedItems.Cast<string>().ToList())
                {
                    viewModel.KeywordsVocabulary.Remove(keyword);
                }
            }
        }
    }
}
