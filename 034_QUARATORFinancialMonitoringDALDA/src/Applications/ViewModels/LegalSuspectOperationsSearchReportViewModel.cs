/*
 * Grid view model for the suspicious-operations report that also handles saving the keyword
 * vocabulary on close. Its constructor reaches through the report activity to the filter view
 * model and subscribes to LocalVocabularyChanged, which stores a copy of the edited words. When
 * the grid closes with a changed vocabulary, the user is asked to save. The words are then either
 * passed to the activity as a joined string or written to the current user's attribute inside a
 * save transaction. The close goes ahead only when that path reports success.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels {
    public class LegalSuspectOperationsSearchReportViewModel : DataGridViewModel {
        private IMessageBoxService messageBox;

        /// <summary>
        /// The chained "as" casts require the activity and its custom filter to be these exact
        /// report and filter types. Any other type yields null, and the next member access throws.
        /// </summary>
        public LegalSuspectOperationsSearchReportViewModel(IVisualActivity activity, string filterFormXaml, CYDALIXCollection sqlCollection, CydaLixReport report) : base(activity, sqlCollection, report) {
            var gridActivity = activity as LegalSuspectOperationsSearchReportActivity;
            var filterActivity = gridActivity.CustomFilterFormAcivity as LegalSuspectOperationsSearchFilterActivity;
            var filterViewModel = filterActivity.ViewModel as LegalSuspectOperationsSearchFilterViewModel;
            filterViewModel.LocalVocabularyChanged += filterViewModel_LocalVocabularyChanged;
        }

        /// <summary>
        /// ToList copies the words, so later edits to the filter's observable list do not change
        /// what is saved. A null vocabulary is ignored.
        /// </summary>
        void filterViewModel_LocalVocabularyChanged(object sender, LocalVocabularyChangedEventArgs e) {
            if(e.NewVocabulary != null) {
                IsVocabularyChanged = true;
                NewVocabulary = e.NewVocabulary.ToList();
            }
        }

        protected IMessageBoxService MessageBox {
            get {
                if(messageBox == null) {
                    messageBox = Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }

        public bool IsEnabled {
            get {
                return IsCanEditObject;
            }
        }

        public bool IsReadOnly {
            get {
                return !IsCanEditObject;
            }
        }

        public LegalSuspectOperationsSearchReportActivity PhaseActivity {
            get {
                return Activity as LegalSuspectOperationsSearchReportActivity;
            }
        }

        private bool IsVocabularyChanged {
            get;
            set;
        }

        public IList<string> NewVocabulary {
            get;
            set;
        }

        /// <summary>
        /// Any path that leaves success false keeps the grid open. These are a failed save, or a
        /// refusal to continue when the user record is held by another operation.
        /// </summary>
        protected override void OnCloseCommand() {
            bool success = false;
            if(IsVocabularyChanged) {
                var closeResult = MessageBox.Show("Изменен состав словаря поиска подозрительных операций, сохранить изменения?", "Изменение словаря", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Question);
                if(closeResult == MessageBoxServiceResult.OK) {
                    // In this mode the words are handed to the activity as a ';'-joined string for
                    // a later step to save. For example, a, b, c becomes "a;b;c". An empty list
                    // becomes an empty string.
                    if(PhaseActivity.DoUseExternalPhaseForEditVocabulary) {
                        PhaseActivity.NeedToSaveVocabulary = true;
                        PhaseActivity.NewVocabularyContents = string.Join(";", NewVocabulary.ToArray());
                        success = true;
                    }
                    else {
                        // The save runs in a transaction tied to the activity's ScriptState.
                        // Commit runs whatever SaveUser returns.
                        using(IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                            provider.BeginTransaction(PhaseActivity.ScriptState);
                            try {
                                success = SaveUser(provider);
                                provider.Commit();
                            }
                            catch(RGeneralException ex) {
                                if(ex.ErrorCollection.GetOnlyErrorsCollection.Count > 0) {
                                    if(provider.IsTransactionActive) {
                                        provider.Rollback();
                                    }
                                    PhaseActivity.ScriptState.ErrorCollection.Add(ex);
                                    ShowErrors(ex.ErrorCollection);
                                    success = false;
                                }
                                else if(provider.IsTransactionActive) {
                                    provider.Commit();
                                    success = true;
                                }
                            }
                        }
                    }
                }
                else {
                    // Cancel at the save prompt discards the edited vocabulary and closes.
                    success = true;
                }
            }
            else {
                success = true;
            }
            if(success) {
                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// Returns true when the close may go on and false to keep the grid open.
        /// </summary>
        private bool SaveUser(IRSaveProvider provider) {
            var user = REnvironment.Current.User;
            if(user.GetBlockingOperation() == null) {
                // Supervisor and administrator users get no write, but the close still goes ahead.
                if(user.UserType == RUserType.Supervisor || user.UserType == RUserType.Administrator) {
                    return true;
                }
                object anyAttribute = user[AttributeSystemName.Vocabulary_of_the_keywords_for_the_search_of_suspicious_operations];
                IAttributeListValue keyWordVocabulary = anyAttribute as IAttributeListValue;
                // The attribute's values are fully replaced. For example, an old list of a, b
                // saved with a new list of c ends up holding only c.
                keyWordVocabulary.Values.Clear();
                foreach(var keyword in NewVocabulary) {
                    var newKeyWord = keyWordVocabulary.AddNewItem();
                    newKeyWord.Value = keyword;
                }
                user.Save(provider);
                provider.HistoryObjects.Add(user);
                return true;
            }
            else {
                // If the user is held by another operation, OK closes without saving and Cancel
                // keeps the grid open.
                var saveAnywayResult = MessageBox.Show("Текущий пользователь уже захвачен на редактирование другой операцией, продолжить без сохранения?", "Изменение словаря", MessageBoxServiceButton.OKCancel, MessageBoxServiceImage.Question);
                return (saveAnywayResult == MessageBoxServiceResult.OK);
            }
        }
    }
}
