/*
 * Edits a typical operation document: the constructor either loads an existing document or creates
 * a new one. The document's sums, accounts, account definitions, wires and assignment templates
 * are exposed to the view as lazily built, filtered collection views. Each view is created once
 * over the document present on first access, so OperationDocument must be set before any view is
 * read, and replacing it later does not rebuild them. Deleting sums and wires only flags them
 * Deleted and refreshes the view, while deleted accounts and account definitions are also removed
 * from their collection. A test section keeps test cases tied to the document's available
 * variables, loads and saves them as code page 1251 text through lazily created file dialogs, and
 * runs the selected case through a database query. OK validates the document and saves it in one
 * transaction, and Close terminates the hosting activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.CoreActivities;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager.Report;
using QUARATOR.Collection;
using System.Collections.ObjectModel;
using QUARATOR.PresentationCore;
using QUARATOR.Financial;
using QUARATOR.Business.Core;
using Microsoft.Win32;
using System.IO;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Data;

namespace QUARATOR.Financial.DALDAVEL.OperationDocument
{
    public class EditOperDocumentViewModel : RBaseEditablePhaseViewModel
    {

        #region Сохранение и загрузка тестов

        /// <summary>
        /// Created on first use and then reused, so the dialog keeps the last chosen folder and
        /// file name between Save As calls; RestoreDirectory puts the process working directory
        /// back after the dialog closes.
        /// </summary>
        internal SaveFileDialog SaveFileDialog
        {
            get
            {
                if (_saveFileDialog == null)
                {
                    _saveFileDialog = new SaveFileDialog();
                    // The filter offers *.XMLTest files or all files, and DefaultExt appends
                    // .XMLTest when the user types a name without an extension.
                    _saveFileDialog.DefaultExt = "XMLTest";
                    _saveFileDialog.RestoreDirectory = true;
                    _saveFileDialog.Filter = "тест  значения |*.XMLTest|Все файлы|*.*";
                }
                return _saveFileDialog;
            }
        }
        /// <summary>
        /// Built the same way as SaveFileDialog, with the same extension and filter, so LoadTest
        /// reads the same files that SaveTestAs writes.
        /// </summary>
        internal OpenFileDialog OpenFileDialog
        {
            get
            {
                if (_openFileDialog == null)
                {
                    _openFileDialog = new OpenFileDialog();
                    _openFileDialog.DefaultExt = "XMLTest";
                    _openFileDialog.RestoreDirectory = true;
                    _openFileDialog.Filter = "тест  значения |*.XMLTest|Все файлы|*.*";
                }
                return _openFileDialog;
            }
        }

        #endregion

        #region Свойства

        private SaveFileDialog _saveFileDialog;
        private OpenFileDialog _openFileDialog;

        private RTypicalOperationDocument typicalOperationDocument;
        /// <summary>
        /// Raises change notification, but the cached collection views below keep pointing at the
        /// collections of the document they were first built from.
        /// </summary>
        public RTypicalOperationDocument OperationDocument
        {
            get
            {
                return typicalOperationDocument;
            }
            set
            {
                typicalOperationDocument = value;
                RaisePropertyChanged(() => OperationDocument);
            }
        }
        private RVariableDescription _selectedAnaliticalSign;
        public RVariableDescription SelectedAnaliticalSign
        {
            get
            {
                return _selectedAnaliticalSign;
            }
            set
            {
                _selectedAnaliticalSign = value;
                RaisePropertyChanged(() => SelectedAnaliticalSign);
            }
        }

        private RListCollectionView _summCollection;

        /// <summary>
        /// Lists the document's sums without those flagged Deleted; DeleteSumm flags an item and
        /// then calls Refresh on this view so that it disappears, while the item stays in the
        /// document's collection.
        /// </summary>
        public RListCollectionView SummCollection
        {
            get
            {
                if (_summCollection == null)
                {
                    _summCollection = new RListCollectionView(this.OperationDocument.SummCollection);
                    _summCollection.Filter = FilterShowNotDeleted;
                }
                return _summCollection;
            }
        }
        private RFinSumm selectedSumm;

        public RFinSumm SelectedSumm
        {
            get { return selectedSumm; }
            set
            {
                selectedSumm = value;
                RaisePropertyChanged(() => SelectedSumm);
            }
        }

        private RFinAccount selectedAccount;

        /// <summary>
        /// Changing the account clears the selected definition, which in turn clears the tree node
        /// field, so nothing from the previous account stays selected.
        /// </summary>
        public RFinAccount SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                selectedAccount = value;
                SelectedDefinitionOfAccount = null;
                RaisePropertyChanged("SelectedAccount");
            }
        }

        private RDefinitionOfAccount _definitionOfAccount;

        public RDefinitionOfAccount SelectedDefinitionOfAccount
        {
            get { return _definitionOfAccount; }
            set
            {
                // Assigned through the field, so no SelectedAccountTreeSelectedNode notification
                // is raised when the node is cleared here.
                _selectedAccountTreeSelectedNode = null;
                _definitionOfAccount = value;
                RaisePropertyChanged("SelectedDefinitionOfAccount");
            }
        }
        private RBaseConditionTreeNode _selectedAccountTreeSelectedNode;
        /// <summary>
        /// Выбранный node в дереве условий открытия документов
        /// </summary>
        public RBaseConditionTreeNode SelectedAccountTreeSelectedNode
        {
            get { return _selectedAccountTreeSelectedNode; }
            set
            {
                _selectedAccountTreeSelectedNode = value;
                RaisePropertyChanged(() => SelectedAccountTreeSelectedNode);
            }
        }
        private RFinancingItem _selectedWire;

        /// <summary>
        /// Also raises SelectedTest, so bindings re-read the test selection, whose getter may pick
        /// the first case on that read.
        /// </summary>
        public RFinancingItem SelectedWire
        {
            get { return _selectedWire; }
            set
            {
                _selectedWire = value;
                RaisePropertyChanged("SelectedWire");
                RaisePropertyChanged("SelectedTest");
            }
        }
        private ObservableCollection<object> _toolBarItems;
       /// <summary>
        /// Ипровизированная панель инструментов 
        /// </summary>
        public ObservableCollection<object> WireToolBarItems
        {
            get
            {
                // Filled on first read; GetToolBarItems reads WireCommand, so the wire command is
                // created at that point too.
                if (_toolBarItems == null)
                {
                    //Заполняем панель инструментов
                    _toolBarItems = GetToolBarItems();
                }
                return _toolBarItems;
            }
        }
        #endregion
        #region Коллекции
        /// <summary>
        /// Список документов, на которые необходимо дополнительное разложение.
        /// Обернут так для того, чтобы перед возможными операциями мог загрузится кэш из БД
        /// </summary>
        private List<RTypicalAccountingTransactionDocument> documents;
        /// <summary>
        /// Built once on first read. Two placeholder entries come first (ID -1 for the separator,
        /// ID 0 for "no decomposition needed"), and then every document returned by a single load
        /// from storage. Documents added after that first read do not appear.
        /// </summary>
        public List<RTypicalAccountingTransactionDocument> DiscountDocumnetnsList
        {
            get
            {
                if (documents == null)
                {
                    RTypicalAccountingTransactionDocumentCollection resultDocs = new RTypicalAccountingTransactionDocumentCollection();
                    documents = new List<RTypicalAccountingTransactionDocument>();
                    documents.Add(new RTypicalAccountingTransactionDocument(true) { ID = -1, Name = "<<Разделитель>>" });
                    documents.Add(new RTypicalAccountingTransactionDocument(true) { ID = 0, Name = "<Разложение не требуется>" });
                    // Load is called only here, so opening the edit form does not touch storage
                    // until something binds to this list.
                    resultDocs.Load();
                    documents.AddRange(resultDocs);
                }

                return documents;

            }
        }


        private List<cutReport> _accountReports;

        /// <summary>
        /// The first entry is a "&lt;Нет&gt;" choice with an empty ShortName; after it come only
        /// the reports of type Счет from RReportsList.Reports, in their original order, cached
        /// after the first read.
        /// </summary>
        public List<cutReport> AccountReports
        {
            get
            {
                if (_accountReports == null)
                {
                    _accountReports = new List<cutReport>();

                    _accountReports.Add(new cutReport { Name = "<Нет>", ShortName = "", });
                    foreach (cutReport c in RReportsList.Reports)
                    {
                        if (c.Type == RReportType.Счет)
                        {
                            _accountReports.Add(c);
                        }
                    }
                }
                return _accountReports;
            }
          }

        private List<cutReport> _sourceReports;

        /// <summary>
        /// Same pattern as AccountReports, with the reports limited to type SourceDocument after
        /// the "&lt;Нет&gt;" entry.
        /// </summary>
        public List<cutReport> SourceReports
        {
            get
            {
                if (_sourceReports == null)
                {
                    _sourceReports = new List<cutReport>();

                    _sourceReports.Add(new cutReport { Name = "<Нет>", ShortName = "", });
                    foreach (cutReport c in RReportsList.Reports)
                    {
                        if (c.Type == RReportType.SourceDocument)
                        {
                            _sourceReports.Add(c);
                        }
                    }
                }
                return _sourceReports;
            }
        }

        private List<cutReport> _anSignReports;

        /// <summary>
        /// Same pattern as AccountReports, with the reports limited to type AnaliticalSignReport
        /// after the "&lt;Нет&gt;" entry.
        /// </summary>
        public List<cutReport> AnaliticalSignReports
        {
            get
            {
                if (_anSignReports == null)
                {
                    _anSignReports = new List<cutReport>();

                    _anSignReports.Add(new cutReport { Name = "<Нет>", ShortName = "", });
                    foreach (cutReport c in RReportsList.Reports)
                    {
                        if (c.Type == RReportType.AnaliticalSignReport)
                        {
                            _anSignReports.Add(c);
                        }
                    }
                }
                return _anSignReports;
            }
        }


        private ListCollectionView _sourceSummCollection;

        /// <summary>
        /// A plain ListCollectionView over the document's available variables that keeps only
        /// variables whose domain is named "Сумма"; the cast to IList yields null if
        /// AvailableVariables does not implement IList.
        /// </summary>
        public ListCollectionView SourceSummCollection
        {
            get
            {
                if (_sourceSummCollection == null)
                {
                    _sourceSummCollection = new ListCollectionView(this.OperationDocument.AvailableVariables as IList);
                    _sourceSummCollection.Filter = FilterSumm;
                }
                return _sourceSummCollection;
            }
        }
        /// <summary>
        /// Keeps only RVariableDescription items whose Domain.Name is exactly "Сумма" (case and
        /// spacing must match); any other object is rejected.
        /// </summary>
        public bool FilterSumm(object obj)
        {
            if (obj is RVariableDescription)
            {
                if (((RVariableDescription)obj).Domain.Name == "Сумма")
                    return true;
            }
            return false;
        }

        private ListCollectionView _sourceValCollection;

        /// <summary>
        /// Same source as SourceSummCollection, but FilterVal keeps only variables whose domain is
        /// named "Валюта".
        /// </summary>
        public ListCollectionView SourceValCollection
        {
            get
            {
                if (_sourceValCollection == null)
                {
                    _sourceValCollection = new ListCollectionView(this.OperationDocument.AvailableVariables as IList);
                    _sourceValCollection.Filter = FilterVal;
                }
                return _sourceValCollection;
            }
        }
        /// <summary>
        /// Keeps only RVariableDescription items whose Domain.Name is exactly "Валюта"; anything
        /// else is rejected.
        /// </summary>
        public bool FilterVal(object obj)
        {
            if (obj is RVariableDescription)
            {
                if (((RVariableDescription)obj).Domain.Name == "Валюта")
                    return true;
            }
            return false;
        }
        private RListCollectionView _FinItemCollection;

        /// <summary>
        /// Hides deleted wires and sorts the rest by DocumentNumber, so moveWire and canMove see
        /// the wires in numbered order. After a number changes, only Refresh re-sorts the view.
        /// </summary>
        public RListCollectionView FinItemCollection
        {
            get
            {
                if (_FinItemCollection == null)
                {
                    _FinItemCollection = new RListCollectionView(this.OperationDocument.FinItemCollection);
                    _FinItemCollection.Filter = FilterShowNotDeleted;
                    _FinItemCollection.SortDescriptions.Add(new SortDescription("DocumentNumber", ListSortDirection.Ascending));
                }
                return _FinItemCollection;
            }
        }

        private RListCollectionView _accountingTemplateCollection;

        /// <summary>
        /// Copies the document's assignment templates into a new list once, so later changes to
        /// AssignmentCollection are not shown by this view.
        /// </summary>
        public RListCollectionView AccountingTemplateCollection
        {
            get
            {
                if (_accountingTemplateCollection == null)
                {
                    List<RAssignmentTemplate> templList = new List<RAssignmentTemplate>();
                    foreach (RAssignmentTemplate tmp in OperationDocument.AssignmentCollection)
                    {
                        templList.Add(tmp);
                    }

                    // AssignmentTemplateComparer treats templates with the same Template value as
                    // duplicates, and Distinct keeps the first occurrence. For example, three
                    // entries with Template values A, B, A become A, B.
                    List<RAssignmentTemplate> ccc = templList.Distinct(new AssignmentTemplateComparer()).ToList();

                    _accountingTemplateCollection = new RListCollectionView(ccc);

                }
                return _accountingTemplateCollection;
            }
        }

        private RListCollectionView _coefficientCollection;

        /// <summary>
        /// Shows only the sums flagged IsСoefficient that are not deleted; TrueSummCollection shows
        /// the complementary set over the same source.
        /// </summary>
        public RListCollectionView СoefficientCollection
        {
            get
            {
                if (_coefficientCollection == null)
                {
                    _coefficientCollection = new RListCollectionView(this.OperationDocument.SummCollection);
                    _coefficientCollection.Filter = coefficientFilter;
                }
                return _coefficientCollection;
            }
        }
        /// <summary>
        /// Passes an RFinSumm only when it is a coefficient and not deleted; non-RFinSumm objects
        /// are rejected.
        /// </summary>
        private bool coefficientFilter(object x)
        {
            RFinSumm item = x as RFinSumm;
            if (item != null)
                if (item.IsСoefficient && !item.Deleted) return true;
            return false;
        }


        private RListCollectionView _trueSummCollection;

        /// <summary>
        /// The sums that are not coefficients, excluding deleted ones; together with
        /// СoefficientCollection this covers every non-deleted sum exactly once.
        /// </summary>
        public RListCollectionView TrueSummCollection
        {
            get
            {
                if (_trueSummCollection == null)
                {
                    _trueSummCollection = new RListCollectionView(this.OperationDocument.SummCollection);
                    _trueSummCollection.Filter = TrueSummCollectionFilter;
                }
                return _trueSummCollection;
            }
        }
        private bool TrueSummCollectionFilter(object x)
        {
            RFinSumm item = x as RFinSumm;
            if (item != null)
                if (!item.IsСoefficient && !item.Deleted) return true;
            return false;
        }

        #endregion
        #region Поля и методы для тестирования
        /// <summary>
        /// Коллекция для тестирования
        /// </summary>
        private RTestCaseCollection _testCollection;
        /// <summary>
        /// Created lazily from the document's available variables; LoadTest builds its replacement
        /// collection from the same variables, so loaded cases refer to the same variable set.
        /// </summary>
        public RTestCaseCollection TestCollection
        {
            get
            {

                if (_testCollection == null)
                {
                    _testCollection = new RTestCaseCollection(OperationDocument.AvailableVariables);
                    _testCollection.CollectionChanged += TestCollectionCollectionChanged;
                }
                return _testCollection;
            }
            // Moves the CollectionChanged subscription from the old collection to the new one,
            // then selects the first case, or clears the selection when the collection is empty.
            set
            {
                //Если уже установлена то отписываемся от событий
                if (_testCollection != null)
                {
                    _testCollection.CollectionChanged -= TestCollectionCollectionChanged;
                }
                _testCollection = value;
                if (_testCollection != null)
                {
                    _testCollection.CollectionChanged += TestCollectionCollectionChanged;
                }
                //Установка selectedTest
                else
                {
                    SelectedTest = null;
                }

                if (_testCollection.Count() > 0)
                {
                    SelectedTest = _testCollection[0];
                }
                //Если ничего нет т ос выделенным делаем null
                else
                {
                    SelectedTest = null;
                }
                RaisePropertyChanged(() => TestCollection);
            }
        }

        private void TestCollectionCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
        private RTestCase _selectedTest;
        /// <summary>
        /// Выбранный тест кейс
        /// </summary>
        public RTestCase SelectedTest
        {
            // Reading this property can create TestCollection and silently select its first case,
            // so a null selection only lasts while the collection is empty.
            get
            {
                if (_selectedTest == null && TestCollection.Any())
                {
                    _selectedTest = TestCollection[0];
                    RaisePropertyChanged(() => SelectedTest);
                }
                return _selectedTest;
            }
            set
            {
                _selectedTest = value;
                RaisePropertyChanged(() => SelectedTest);
            }
        }

        #endregion
        #region Конструкторы
        /// <summary>
        /// Текущий документ для редактирования
        /// </summary>
        public EditOperDocumentViewModel(QUARATOR.Activity.Core.IActivity activity, decimal ID)
            : base(activity)
        {
            // An ID of 0 means a new document: it is created with the new flag and nothing is
            // loaded. Any other ID loads the stored document before validation.
            bool forNew = ID == 0;
            typicalOperationDocument = new RTypicalOperationDocument(ID, "", forNew);
            // ValidateProp runs after the optional Load, so validation sees the stored values
            // rather than the empty ones from the constructor.
            typicalOperationDocument.ForEdit = true;
            //Если не режим создания нового то грузим расчетный документ
            if (!forNew)
            {
                typicalOperationDocument.Load();
            }
            // Выполняем валидацию после загрузки для 
            typicalOperationDocument.ValidateProp();
        }
        /// <summary>
        /// Текущий документ для редактирования
        /// </summary>
        public EditOperDocumentViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // This constructor only creates an empty document marked New; it does not set ForEdit
            // or call ValidateProp, unlike the ID-based constructor.
            this.typicalOperationDocument = new RTypicalOperationDocument() { New = true };
        }
        #endregion
        #region Команды

        #region Команды для раздела условия открытия
        private ICommand _reloadCommand;
        public ICommand ReloadCommand
        {
            get
            {
                if (_reloadCommand == null)
                {
                    _reloadCommand = new RDelegateCommand(
                    p => Reload(p),
                    p => CanReload(p)
                    );
                }
                return _reloadCommand;
            }
        }

        /// <summary>
        /// Reloads the document's condition tree in place; the cast requires the tree to be an
        /// RConditionTree.
        /// </summary>
        private void Reload(object par)
        {
            ((this.OperationDocument.ConditionTree as RConditionTree)).Load();
        }

        private bool CanReload(object par)
        {
            return true;
        }
        #endregion

        #region Команды для раздела переменные

        #region Добавление и удаление сумм

        private ICommand _addSummCommand;
        public ICommand AddSummCommand
        {
            get
            {
                if (_addSummCommand == null)
                {
                    _addSummCommand = new RDelegateCommand(
                    p => AddSumm(p),
                    p => CanAddSumm(p)
                    );
                }
                return _addSummCommand;
            }
        }

        public void AddSumm(object par)
        {
            // The new sum is bound to the document and marked New; it is appended to the
            // document's collection, which the sum views filter on.
            RFinSumm _selected = new RFinSumm(OperationDocument) { New = true };
            OperationDocument.SummCollection.Add(_selected);
        }
        private bool CanAddSumm(object par)
        {
            return true;
        }
        private ICommand _deleteSummCommand;
        public ICommand DeleteSummCommand
        {
            get
            {
                if (_deleteSummCommand == null)
                {
                    _deleteSummCommand = new RDelegateCommand(
                    p => DeleteSumm(p),
                    p => CanDeleteSumm(p)
                    );
                }
                return _deleteSummCommand;
            }
        }

        /// <summary>
        /// Soft delete: the item stays in the document's collection with Deleted set, and Refresh
        /// makes FilterShowNotDeleted hide it from SummCollection.
        /// </summary>
        private void DeleteSumm(object par)
        {
            SelectedSumm.Deleted = true;
            this.SummCollection.Refresh();
        }

        private bool CanDeleteSumm(object par)
        {
            if (SelectedSumm == null)
            {
                return false;
            }
            return true;
        }
        #endregion
        private ICommand _testSelectedSummFormulCommand;
        public ICommand TestSelectedSummFormulCommand
        {
            get
            {
                if (_testSelectedSummFormulCommand == null)
                {
                    _testSelectedSummFormulCommand = new RDelegateCommand(
                    p => TestSummFormul(p),
                    p => CanTestSummFormul(p)
                    );
                }
                return _testSelectedSummFormulCommand;
            }
        }
        /// <summary>
        /// Runs the formula check on the field behind SelectedSumm; the command only enables when a
        /// sum is selected and its formula is not blank.
        /// </summary>
        public void TestSummFormul(object par)
        {
            selectedSumm.TestSummFormula();
        }
        private bool CanTestSummFormul(object par)
        {
            if (selectedSumm == null)
            {
                return false;
            }

            // A formula made only of whitespace counts as empty, so the test command stays
            // disabled for it.
            return !string.IsNullOrWhiteSpace(selectedSumm.SummFormul) ? true : false;

        }
        #endregion
        #region Команды для раздела бух. проводки по лицевым счетам

        #region Операции с определениями счета
        private ICommand _addDefinitionOfAccountCommand;
        public ICommand AddDefinitionOfAccountCommand
        {
            get
            {
                if (_addDefinitionOfAccountCommand == null)
                {
                    _addDefinitionOfAccountCommand = new RDelegateCommand(
                    p => AddDefinitionOfAccount(p),
                    p => CanAddDefinitionOfAccount(p)
                    );
                }
                return _addDefinitionOfAccountCommand;
            }
        }

        /// <summary>
        /// Requires SelectedAccount, as CanAddDefinitionOfAccount checks. The new definition gets
        /// the next ID from the account's definition collection and the account's base document.
        /// When the selected tree node is an else node, the definition is also added as a result
        /// under that node.
        /// </summary>
        public void AddDefinitionOfAccount(object par)
        {
            int next = selectedAccount.DefinitionOfAccountCollection.GetNextID();
            RDefinitionOfAccount derInfAcc = new RDefinitionOfAccount(selectedAccount._baseDocument, selectedAccount, next, "");
            selectedAccount.DefinitionOfAccountCollection.Add(derInfAcc);
            if (SelectedAccountTreeSelectedNode is RElseNode)
            {
                (SelectedAccountTreeSelectedNode as RElseNode).ChildNodes.AddResult(derInfAcc);
            }
        }


        private bool CanAddDefinitionOfAccount(object par)
        {
            if (selectedAccount == null)
            {
                return false;
            }
            return true;
        }

        private ICommand _deleteDefinitionOfAccountCommand;
        public ICommand DeleteDefinitionOfAccountCommand
        {
            get
            {
                if (_deleteDefinitionOfAccountCommand == null)
                {
                    _deleteDefinitionOfAccountCommand = new RDelegateCommand(
                    p => DeleteDefinitionOfAccount(p),
                    p => CanDeleteDefinitionOfAccount(p)
                    );
                }
                return _deleteDefinitionOfAccountCommand;
            }
        }

        /// <summary>
        /// The selected definition is flagged Deleted and also removed from the selected account's
        /// collection, unlike sums and wires, which stay in their collections.
        /// </summary>
        private void DeleteDefinitionOfAccount(object par)
        {
            SelectedDefinitionOfAccount.Deleted = true;
            SelectedAccount.DefinitionOfAccountCollection.Remove(SelectedDefinitionOfAccount);
        }

        private bool CanDeleteDefinitionOfAccount(object par)
        {
            if (SelectedDefinitionOfAccount == null)
            {
                return false;
            }
            return true;
        }


        #endregion


        private ICommand _addAccountCommand;
        public ICommand AddAccountCommand
        {
            get
            {
                if (_addAccountCommand == null)
                {
                    _addAccountCommand = new RDelegateCommand(
                    p => AddAccount(p),
                    p => CanAddAccount(p)
                    );
                }
                return _addAccountCommand;
            }
        }

        /// <summary>
        /// Adds a new account marked New to the document, and also adds it as a result under the
        /// selected tree node when that node is an else node.
        /// </summary>
        public void AddAccount(object par)
        {
            RFinAccount acc = new RFinAccount(OperationDocument) { New = true };
            this.OperationDocument.AccountCollection.Add(acc);
            if (SelectedAccountTreeSelectedNode is RElseNode)
            {
                (SelectedAccountTreeSelectedNode as RElseNode).ChildNodes.AddResult(acc);
            }
        }
        private bool CanAddAccount(object par)
        {
            return true;
        }

        private ICommand _deleteAccountCommand;
        public ICommand DeleteAccountCommand
        {
            get
            {
                if (_deleteAccountCommand == null)
                {
                    _deleteAccountCommand = new RDelegateCommand(
                    p => DeleteAccount(p),
                    p => CanDeleteAccount(p)
                    );
                }
                return _deleteAccountCommand;
            }
        }

        /// <summary>
        /// Flags the selected account Deleted and removes it from the document's account
        /// collection.
        /// </summary>
        private void DeleteAccount(object par)
        {
            SelectedAccount.Deleted = true;
            this.OperationDocument.AccountCollection.Remove(SelectedAccount);
        }

        private bool CanDeleteAccount(object par)
        {
            if (SelectedAccount == null)
            {
                return false;
            }
            return true;
        }

        #endregion
        #region Команды для раздела проводки

        #region  Коллеекция подразделов для панели инструментов
        /// <summary>
        /// Заполняет коллекцию подразделов панели инструментов
        /// </summary>
        private ObservableCollection<object> GetToolBarItems()
        {
            // A separator followed by four buttons. All of them share WireCommand and differ only
            // in the string parameter, which must match the cases in Wire and CanWire exactly
            // ("up", "down", "add", "delete").
            ObservableCollection<object> result = new ObservableCollection<object>()
            {
              RViewModelSeparator.Empty,
                new RViewModelMenuItem()
                {
                    Icon = RResourceDictionary.GetImageSource("up"),
                    ToolTip = "Передвинуть проводку вверх",
                     ItemCommand = WireCommand, ItemCommandParameter = "up"
                },
                new RViewModelMenuItem()
                { 
                    Icon=RResourceDictionary.GetImageSource("down"), 
                    ToolTip="Передвинуть проводку вниз", 
                    ItemCommand=WireCommand, ItemCommandParameter="down"
                },
                new RViewModelMenuItem(){  
                    Icon= RResourceDictionary.GetImageSource("add"),  
                    ToolTip="Добавить проводку",  
                    ItemCommand=WireCommand, ItemCommandParameter="add"
                },
                new RViewModelMenuItem(){  
                    Icon= RResourceDictionary.GetImageSource("X"),  
                    ToolTip="Удалить проводку", 
                    ItemCommand=WireCommand, ItemCommandParameter="delete"
                }
            };
            return result;
        }
        #endregion
        #region Команда для операций с документами
        /// <summary>
        /// Команда для управления проводками
        /// </summary>
        private ICommand _wireCommand;
        public ICommand WireCommand
        {
            get
            {
                if (_wireCommand == null)
                {
                    _wireCommand = new RDelegateCommand(
                    p => Wire(p),
                    p => CanWire(p)
                    );
                }
                return _wireCommand;
            }
        }

        /// <summary>
        /// Dispatches on the parameter's string form; null or unrecognised strings do nothing, and
        /// CanWire disables the command for them anyway.
        /// </summary>
        private void Wire(object par)
        {
            if (par != null)
            {
                string param = par.ToString();
                switch (param)
                {
                    case "delete": deleteWire(); break;
                    case "add": AddWire(); break;
                    case "up": moveWire(true); break;
                    case "down": moveWire(false); break;
                }
            }
        }
        /// <summary>
        /// Добавить проводку 
        /// </summary>
        private void AddWire()
        {
            // The new wire takes the next unique number from the document's wire collection;
            // ReOrder then runs over the collection, and Refresh re-sorts the view before the wire
            // is selected.
            RFinancingItem wire = new RFinancingItem(this.OperationDocument) { New = true };

            wire.UniqueNumber = this.OperationDocument.FinItemCollection.GetNextUnicNumber();
            OperationDocument.FinItemCollection.Add(wire);
            this.OperationDocument.FinItemCollection.ReOrder();
            FinItemCollection.Refresh();
            SelectedWire = wire;
        }

        /// <summary>
        /// Soft delete: the wire stays in the collection, flagged Deleted and given DocumentNumber
        /// -1, and the selection is cleared before ReOrder and Refresh run.
        /// </summary>
        private void deleteWire()
        {
            SelectedWire.Deleted = true;
            SelectedWire.DocumentNumber = -1;
            this.SelectedWire = null;
            this.OperationDocument.FinItemCollection.ReOrder();
            this.FinItemCollection.Refresh();
        }

        /// <summary>
        /// Swaps DocumentNumber with the visible wire numbered exactly one below (up) or one above
        /// (down). For example, if the selected wire has 3 and moving up finds a wire with 2, the
        /// selected wire becomes 2 and the other becomes 3. If no wire has the adjacent number,
        /// nothing changes.
        /// </summary>
        private void moveWire(bool dir)
        {
            int tmp = SelectedWire.DocumentNumber;
            foreach (RFinancingItem finItem in FinItemCollection)
            {
                if (finItem.Deleted)

                {
                    continue;
                }
                if (dir)
                {
                    if (finItem.DocumentNumber == tmp - 1)
                    {
                        SelectedWire.DocumentNumber = finItem.DocumentNumber;
                        finItem.DocumentNumber = finItem.DocumentNumber + 1;
                        break;
                    }
                }
                else if (finItem.DocumentNumber == tmp + 1)
                {
                    // Moving down mirrors moving up: the selected wire takes the next number and
                    // the neighbour drops by one.
                    SelectedWire.DocumentNumber = finItem.DocumentNumber;
                    finItem.DocumentNumber = finItem.DocumentNumber - 1;
                    break;
                }

            }
            // The view sorts by DocumentNumber, so Refresh is needed to show the swapped order.
            FinItemCollection.Refresh();

        }

        /// <summary>
        /// "delete" needs a selected wire, "up" and "down" defer to canMove, "add" is always
        /// allowed, and any other or null parameter disables the command.
        /// </summary>
        private bool CanWire(object par)
        {
            if (par != null)
            {
                string param = par.ToString();
                switch (param)
                {
                    case "delete": { return !(SelectedWire == null); }
                    case "up": { return canMove(true); }
                    case "down": { return canMove(false); }
                    case "add": { return true; }
                }
            }
            return false;
        }
        /// <summary>
        /// Проверка на возсожность перемещения проводки вершх/вниз
        /// </summary>
        private bool canMove(bool dir)
        {
            // Up is allowed when any visible wire has a smaller DocumentNumber than the selected
            // one, and down when any has a larger one. With wires numbered 1, 2, 3, the wire
            // numbered 1 can only move down and the wire numbered 3 can only move up.
            bool result = false;
            if (SelectedWire != null)
            {
                foreach (RFinancingItem finItem in FinItemCollection)
                {
                    if (dir)
                    {
                        if (finItem.DocumentNumber < SelectedWire.DocumentNumber)
                        {
                            result = true;
                            break;
                        }
                    }
                    else
                    {
                        if (finItem.DocumentNumber > SelectedWire.DocumentNumber)
                        {
                            result = true;
                            break;
                        }
                    }
                }

            }
            return result;
        }
        #endregion

        #endregion


        #region Команады для тестирования
        private ICommand _testConditionCommand;
        public ICommand TestConditionCommand
        {
            get
            {
                if (_testConditionCommand == null)
                {
                    _testConditionCommand = new RDelegateCommand(
                    p => OnTestConditionCommand(p),
                    p => CanTestConditionCommand(p)
                    );
                }
                return _testConditionCommand;
            }
        }

        /// <summary>
        /// Parameter strings are case-sensitive and mixed: "Add", "Load", "Save", "SaveAs" and
        /// "Test" are capitalised, while "next" and "back" are lowercase. Any other string does
        /// nothing.
        /// </summary>
        protected virtual void OnTestConditionCommand(object p)
        {
            if (p == null)
            {
                return;
            }
            string param = p.ToString();
            switch (param)
            {
                case "Add":
                    TestCollection.AddEmpty();
                    // The empty case appended by AddEmpty is assumed to be last, so selecting
                    // index Count - 1 moves the selection to it.
                    SelectedTest = TestCollection[TestCollection.Count - 1];
                    break;
                case "next": Next(); break;
                case "back": Back(); break;
                case "Load": LoadTest(); break;
                case "Save": SaveTest(); break;
                case "SaveAs": SaveTestAs(); break;
                case "Test": Test(); break;
            }
        }

        /// <summary>
        /// "Save" is enabled only once a file name is known, which LoadTest or a successful
        /// SaveTestAs sets; "Test" needs a selected case, and navigation defers to CanBack and
        /// CanNext.
        /// </summary>
        private bool CanTestConditionCommand(object p)
        {
            if (p != null)
            {
                string param = p.ToString();
                switch (param)
                {
                    case "Add":
                    case "SaveAs":
                    case "Load":
                        return true;
                    case "Test":
                        return SelectedTest != null;
                    case "Save":
                        return !string.IsNullOrEmpty(CurrentTestName);
                    case "next":
                        return CanNext();
                    case "back":
                        return CanBack();
                }
            }
            return false;
        }

        /// <summary>
        /// Back is possible only when the selected case sits at index 1 or later; a selection
        /// missing from the collection gives IndexOf -1 and disables it.
        /// </summary>
        private bool CanBack()
        {
            if (this.TestCollection.Count > 0)
            {
                int index = this.TestCollection.IndexOf(SelectedTest);
                if (index > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Next is possible while an item exists after the selected one. If the selection is not in
        /// the collection, IndexOf returns -1, so any non-empty collection enables Next, and Next
        /// then selects index 0.
        /// </summary>
        private bool CanNext()
        {
            if (this.TestCollection.Count > 0)
            {
                int index = this.TestCollection.IndexOf(SelectedTest);
                if (TestCollection.Count > (index + 1))
                {
                    return true;
                }
            }
            return false;
        }

        private void Back()
        {
            if (this.TestCollection.Count > 0)
            {
                int index = this.TestCollection.IndexOf(SelectedTest);
                if (index > 0)
                {
                    SelectedTest = this.TestCollection[index - 1];
                }
            }
        }

        private void Next()
        {
            if (this.TestCollection.Count > 0)
            {
                int index = this.TestCollection.IndexOf(SelectedTest);
                if (TestCollection.Count > (index + 1))
                {
                    SelectedTest = TestCollection[index + 1];
                }
            }
        }
        /// <summary>
        /// Collects the condition tree's variables for the PL/SQL script language and serialises
        /// the selected case's values for them. If the out string lists any variables, it reports
        /// them and stops. Otherwise it runs the query with the condition and serialised values as
        /// parameters and shows the first column of each returned row in a message box.
        /// </summary>
        private void Test()
        {
            LanguagesOfScript mustScript = LanguagesOfScript.PlSql;
            //Запрос к бд 
            string cond = @"select  a_test_2.TestCondition(:testCond,:testVars) from dual";
            string condRetVal = "0";
            //Переменные из дерева условий
            ICollection<IVariableDescription> usingVars = (this.OperationDocument.ConditionTree as RConditionTree).GetUsingVariables(mustScript);

            //Условие для серверной проверки
            string testCond = ":xx=6 and :xxx='xy'  ";
            string testVars;
            //сериализуем коллекцию тест кейсов для передачи на сервер
            string r = SelectedTest.Serialaze(usingVars, out testVars, mustScript);


            // A non-empty testVars lists the variables the selected case has not filled, so
            // nothing is sent to the server in that case.
            if (!string.IsNullOrEmpty(testVars))
            {
                MessageBox.Show("Не заполнены переменные \n" + testVars);
                return;
            }

            // The provider comes from the shared pool and is disposed by the using block. Only
            // errors from executing and reading the query are caught and shown; the run stops
            // there.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand(cond);
                command.Parameters.Add("testCond", testCond);
                command.Parameters.Add("testVars", r);
                try
                {

                    using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        while (reader.Read())
                        {
                            // Each row read overwrites condRetVal and shows it, so several rows
                            // produce several message boxes, one per row.
                            condRetVal = reader[0].ToString();
                            MessageBox.Show(condRetVal.ToString());
                        }
                    }
                }
                catch (Exception exp)
                {
                    REnvironment.Current.ShowExceptionMessage(exp);
                }
            }
        }        

        #endregion

        #region Команды для тестирования

        private string _testName;
        /// <summary>
        /// Имя файла текущего теста
        /// </summary>
        public string CurrentTestName
        {
            get
            {
                return _testName;
            }
            private set
            {
                _testName = value;
                RaisePropertyChanged(() => CurrentTestName);
            }
        }

        /// <summary>
        /// Загрузка тест кейсов
        /// </summary>
        private void LoadTest()
        {
            // Reads the chosen file as code page 1251 text and loads it into a new collection.
            // Assigning through the TestCollection setter moves the event subscription and selects
            // the first loaded case, and the file name is remembered for a later plain Save.
            if (OpenFileDialog.ShowDialog() == true)
            {
                string text = File.ReadAllText(OpenFileDialog.FileName, Encoding.GetEncoding(1251));
                RTestCaseCollection test = new RTestCaseCollection(OperationDocument.AvailableVariables);
                test.Load(text);
                TestCollection = test;
                CurrentTestName = OpenFileDialog.FileName;
            }
        }

        /// <summary>
        /// Сохранение тест кейса
        /// </summary>
        private void SaveTest()
        {
            //Сериализуем всю коллекцию 
            string text = TestCollection.Serialaze();

            // Writes the whole serialised collection over the remembered file with code page 1251,
            // the encoding LoadTest reads with; any write error is shown to the user.
            try
            {
                File.WriteAllText(CurrentTestName,
                    text, Encoding.GetEncoding(1251));
            }
            catch (Exception exp)
            {
                REnvironment.Current.ShowExceptionMessage(exp);
            }
        }

        /// <summary>
        /// Сохранение как
        /// </summary>
        private void SaveTestAs()
        {
            // Asks for a file and writes the serialised collection to it with code page 1251;
            // CurrentTestName is updated only after the write succeeds, so a failed write keeps
            // the previous name.
            if (SaveFileDialog.ShowDialog() == true)
            {
                //Сериализуем всю коллекцию кейсов
                string text = TestCollection.Serialaze();
                try
                {
                    File.WriteAllText(SaveFileDialog.FileName,
                        text, Encoding.GetEncoding(1251));
                    CurrentTestName = SaveFileDialog.FileName;
                }
                catch (Exception exp)
                {
                    REnvironment.Current.ShowExceptionMessage(exp);
                }
            }
        }

        #endregion


        /// <summary>
        /// Валидно докумнт или нет
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled only when a document exists, it passes OldValidate, and it reports
            // NeedToSave; an unchanged valid document keeps OK disabled.
            if (OperationDocument != null)
            {
                bool result = OperationDocument.OldValidate();
                if (result)
                {
                    return OperationDocument.NeedToSave;
                }
            }
            return false;
        }
        /// <summary>
        /// Сохранение документа
        /// </summary>
        protected override void OnOkCommand()
        {
            // The save runs in one transaction on a pooled provider: it commits on success, and on
            // any exception it shows the error and then rolls back.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(null);

                    ((RBaseObject)OperationDocument).Save(provider);
                    provider.Commit();
                }
                catch (Exception exp)
                {
                    REnvironment.Current.ShowExceptionMessage(@"Ошибка сохранения типового операционного документа", exp);
                    provider.Rollback();
                }
            }
        }

        /// <summary>
        /// Закрытие
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Closing ends the hosting activity when one is attached; otherwise it does nothing.
            if (this.Activity != null)
            {
                this.Activity.Terminate();
            }
        }


        /// <summary>
        /// Equality by the Template value alone, with the hash taken from the same value so that
        /// Distinct groups equal templates together.
        /// </summary>
        private class AssignmentTemplateComparer : IEqualityComparer<RAssignmentTemplate>
        {
            public bool Equals(RAssignmentTemplate x, RAssignmentTemplate y)
            {
                return x.Template == y.Template;
            }
            public int GetHashCode(RAssignmentTemplate obj)
            {
                return obj.Template.GetHashCode();
            }

        }
        /// <summary>
        /// фильтр показа по признаку Deleted
        /// </summary>       
        private bool FilterShowNotDeleted(object obj)
        {
            // Shared filter for SummCollection and FinItemCollection: objects flagged Deleted are
            // hidden, and everything else is shown.
            RObject bb = obj as RObject;
           
            if (bb.Deleted)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
