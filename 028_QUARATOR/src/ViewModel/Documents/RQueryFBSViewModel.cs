/*
 * Backs the edit form for a query about accounts in a financing structure. It loads or creates one
 * RQueryFBS object, exposes lookup lists for the form's selectors, and keeps two observable lists,
 * one of identity documents and one of accounts, in step with the query's own collections. The
 * lists and the query are built lazily on first read. After that, collection and item event
 * handlers update the lists, so deleting a row is a soft delete: a delete command sets Deleted and
 * the item handler removes the row. Add and delete commands work only in new or edit mode, and
 * saving is handed to the query object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Business.Client;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.PaymentEngine;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using System.Xml;
using System.Text;
using System.Collections.ObjectModel;

namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// Модель просмотра элемента "Запрос о наличии счетов в финансирующей структуре"
    /// </summary>
    public class RQueryFBSViewModel : RBaseEditablePhaseViewModel
    {
        #region Поля
        /// <summary>
        /// Command fields are created on first read of their properties and then reused, so the
        /// toolbar items and any bindings share one command instance each.
        /// </summary>
        private ICommand objAddAccountCommand;
        private ICommand objDelAccountCommand;
        private ICommand objAddIdentDocCommand;
        private ICommand objDelIdentDocCommand;
        private Boolean bIsEnabled;
        /// <summary>
        /// Built once by OSPSelectorParameters and kept for every later launch of the selector
        /// operation.
        /// </summary>
        private RNamedNullableValueListBase objOSPSelectorParameters;
        /// <summary>
        /// Stays null until QueryFBS is first read with an edit mode the getter handles; every
        /// other member that touches the query goes through that getter.
        /// </summary>
        private RQueryFBS objQueryFBS;
        private IDictionary<RAvailableFBSQueryTypes, string> objAvailableFBSQueryTypes;
        private List<IStandardCollectionItem> objAvailableSourceTypes;
        private IDictionary<RFBSDebtorTypes, string> objFBSDebtorTypes;
        /// <summary>
        /// Cached indented form of QueryFBS.Answer; see Answer for when it is rebuilt.
        /// </summary>
        private string sAnswer;
        private List<RFBSIdentDocType> objFBSIdentDocTypes;
        private RIdentDocFBS objSelectedIdentDoc;
        private RAccountFBS objSelectedAccount;
        private ObservableCollection<Object> objFBSIdentDocsToolbarItems;
        private ObservableCollection<Object> objFBSAccountsToolbarItems;
        /// <summary>
        /// Mirrors of the query's document and account collections that hold only rows not marked
        /// Deleted; the CollectionChanged and item PropertyChanged handlers keep them current.
        /// </summary>
        private ObservableCollection<RIdentDocFBS> objIdentDocList;
        private ObservableCollection<RAccountFBS> objAccountList;

        #endregion

        #region Команды

        /// <summary>
        /// Команда нажатия на кнопку добавления счета
        /// </summary>
        public ICommand AddAccountCommand
        {
            get
            {
                // Lazy creation: the command binds the click handler to its CanClick predicate,
                // which checks the edit mode.
                if (objAddAccountCommand == null)
                {
                    objAddAccountCommand = new RDelegateCommand(
                        AddAccountCommand_Click,
                        AddAccountCommand_CanClick);
                }
                return objAddAccountCommand;
            }
        }

        /// <summary>
        /// Команда нажатия на кнопку удаления счета
        /// </summary>
        public ICommand DelAccountCommand
        {
            get
            {
                if (objDelAccountCommand == null)
                {
                    objDelAccountCommand = new RDelegateCommand(
                        DelAccountCommand_Click,
                        DelAccountCommand_CanClick);
                }
                return objDelAccountCommand;
            }
        }

        /// <summary>
        /// Команда нажатия на кнопку добавления документа
        /// </summary>
        public ICommand AddIdentDocCommand
        {
            get
            {
                if (objAddIdentDocCommand == null)
                {
                    objAddIdentDocCommand = new RDelegateCommand(
                        AddIdentDocCommand_Click,
                        AddIdentDocCommand_CanClick);
                }
                return objAddIdentDocCommand;
            }
        }

        /// <summary>
        /// Команда нажатия на кнопку удаления документа
        /// </summary>
        public ICommand DelIdentDocCommand
        {
            get
            {
                if (objDelIdentDocCommand == null)
                {
                    objDelIdentDocCommand = new RDelegateCommand(
                        DelIdentDocCommand_Click,
                        DelIdentDocCommand_CanClick);
                }
                return objDelIdentDocCommand;
            }
        }

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="activity">Активность</param>
        public RQueryFBSViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;

            // Goes through the property setter, so the change notification is raised during
            // construction.
            IsEnabled = true;
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Признак доступа к элементам формы
        /// </summary>
        public Boolean IsEnabled { get { return bIsEnabled; } set { bIsEnabled = value; RaisePropertyChanged(() => IsEnabled); } }

        /// <summary>
        /// Типовая операция "Выбиралка объектов"
        /// </summary>
        public ITypicalOperation OSPSelector
        {
            get
            {
                // Fetched from the environment on every read and not cached, so each binding gets
                // whatever the manager returns at that moment.
                return REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OSP_RECORD_LIST);
            }
        }

        /// <summary>
        /// Параметры запуска типовой операции выбора идентификаторов системных справороников
        /// </summary>
        public RNamedNullableValueListBase OSPSelectorParameters
        {
            get
            {
                // The list is built only once; later changes to these values would need a new
                // instance or a reset of the field.
                if (objOSPSelectorParameters == null)
                {
                    StringBuilder sbStringBuilder = new StringBuilder();
                    objOSPSelectorParameters = new RNamedNullableValueList();

                    // First launch parameter, fixed to the number 0.
                    RNamedNullableValue objNamedNullableValue = new RNamedNullableValue("СтатусЗаписи", new NumberWrapper(0));
                    objOSPSelectorParameters.Add(objNamedNullableValue);

                    objNamedNullableValue = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1)); /// 1 - выбирать объект справочника, 2 - отображать дерево объектов.
                    objOSPSelectorParameters.Add(objNamedNullableValue);
                }
                return objOSPSelectorParameters;
            }
        }

        /// <summary>
        /// Запрос ФБС
        /// </summary>
        new public RQueryFBS QueryFBS
        {
            get
            {
                // A null field means the query has not been loaded yet. If EditMode matches none
                // of the branches below, the field stays null and the next read tries again.
                if (objQueryFBS == null)
                {
                    if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.ViewObject)
                    {
                        // Existing query: it is loaded by the primary object ID of the first
                        // operation document in the script state, so that list must hold at least
                        // one entry here.
                        objQueryFBS = new RQueryFBS(ScriptState.OperationDocuments[0].PrimaryObjectID);
                    }
                    else if (EditMode == ViewModelEditMode.NewObject)
                    {
                        // New query: it is filled with defaults for subtype, start time, author,
                        // source type and debtor type before the form binds to it.
                        objQueryFBS = new RQueryFBS();
                        objQueryFBS.New = true;
                        objQueryFBS.SubType = RAvailableFBSQueryTypes.SpecialQuerySpecialBrokerOrLizingCompany;
                        objQueryFBS.StartDate = DateTime.Now;
                        objQueryFBS.CreationUser = ScriptState.User;

                        // The default source type is applied only when exactly one entry has ID 0;
                        // with none or with several, SourceType keeps whatever the constructor
                        // set.
                        List<IStandardCollectionItem> objEntryList = AvailableSourceTypes.Where(entry => entry.ID == 0).ToList();
                        if (objEntryList.Count() == 1)
                        {
                            objQueryFBS.SourceType = objEntryList[0];
                        }
                        objQueryFBS.DebtorType = RFBSDebtorTypes.Для_системы_ЮЛ;
                    }
                    if (objQueryFBS != null)
                    {
                        // Subscribed once, at creation, so the full-name recalculation in
                        // QueryFBS_PropertyChanged runs for the object made here.
                        objQueryFBS.PropertyChanged += QueryFBS_PropertyChanged;
                    }
                }
                return objQueryFBS;
            }
            private set
            {
                objQueryFBS = value;
                // Raises the notification through NotifyPropertyChanged, unlike the other setters
                // in this class, which use RaisePropertyChanged.
                NotifyPropertyChanged(() => QueryFBS);
            }
        }

        /// <summary>
        /// Допустимые типы запросов
        /// </summary>
        public IDictionary<RAvailableFBSQueryTypes, string> AvailableFBSQueryTypes
        {
            get
            {
                if (objAvailableFBSQueryTypes == null)
                {
                    // Turns every value of the enum into a dictionary entry and then removes None,
                    // so the form offers only real query types. The dictionary is built once and
                    // cached.
                    objAvailableFBSQueryTypes = EnumUtility.GetDictionary<RAvailableFBSQueryTypes>();
                    objAvailableFBSQueryTypes.Remove(RAvailableFBSQueryTypes.None);
                }
                return objAvailableFBSQueryTypes;
            }
        }

        /// <summary>
        /// Доступные коды участников операции
        /// </summary>
        public List<IStandardCollectionItem> AvailableSourceTypes
        {
            get
            {
                if (objAvailableSourceTypes == null)
                {
                    // Read once from the shared standard collection, sorted by Name for display,
                    // and copied to a list. The new-query branch of QueryFBS also searches this
                    // list for the default source type.
                    objAvailableSourceTypes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.FBS_QuerySourceType).OrderBy(entry => entry.Name).ToList();
                }
                return objAvailableSourceTypes;
            }
        }

        /// <summary>
        /// Доступные коды типов субъекта
        /// </summary>
        public IDictionary<RFBSDebtorTypes, string> FBSDebtorTypes
        {
            get
            {
                if (objFBSDebtorTypes == null)
                {
                    // Built from the enum minus None and minus one more member, so the form offers
                    // neither of them.
                    objFBSDebtorTypes = EnumUtility.GetDictionary<RFBSDebtorTypes>();
                    objFBSDebtorTypes.Remove(RFBSDebtorTypes.None);
                    objFBSDebtorTypes.Remove(RFBSDebtorTypes.Для_Банка_России);
                }
                return objFBSDebtorTypes;
            }
        }

        /// <summary>
        /// Статус запроса
        /// </summary>
        public IState QueryState
        {
            get
            {
                // Resolved on each read by looking up the query's current state ID in the metadata
                // object's application states. It therefore needs QueryFBS, its MetadataObject and
                // its State to be non-null.
                return QueryFBS.MetadataObject.ApplicationStates.FindByID(QueryFBS.State.ID);
            }
            // Assignments, for example from a two-way binding, are accepted and ignored; the value
            // always comes from the query.
            set
            { }
        }

        /// <summary>
        /// Клиент
        /// </summary>
        public INatural Client
        {
            get
            {
                // Returns null when no client is set or its ID is not positive. The as-cast also
                // yields null when the client is not an INatural.
                if (QueryFBS.Client != null && QueryFBS.Client.ID > 0)
                {
                    return QueryFBS.Client as INatural;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Результат выполнения запроса ФБС
        /// </summary>
        public string Answer
        {
            get
            {
                // Formats only when the query has an answer and no formatted text is cached yet.
                // Once cached, later changes to QueryFBS.Answer are not shown.
                if (!string.IsNullOrEmpty(QueryFBS.Answer) && string.IsNullOrEmpty(sAnswer))
                {
                    XmlDocument objXmlDoc = new XmlDocument();
                    XmlWriterSettings objXmlWriterSettings = new XmlWriterSettings();
                    StringBuilder objStringBuilder = new StringBuilder();

                    // With no resolver, the parser does not fetch external entities or DTDs named
                    // in the answer text.
                    objXmlDoc.XmlResolver = null;
                    // LoadXml throws XmlException if the answer is not well-formed XML; the
                    // exception leaves this getter.
                    objXmlDoc.LoadXml(QueryFBS.Answer);

                    // Indent makes the writer put each element on its own indented line, so the
                    // saved answer reads as a tree in the form.
                    objXmlWriterSettings.Indent = true;
                    using (XmlWriter objXmlWriter = XmlWriter.Create(objStringBuilder, objXmlWriterSettings))
                    {
                        objXmlDoc.Save(objXmlWriter);
                    }

                    // The XmlWriter must be disposed, which flushes it, before the builder is
                    // read; that is why this line comes after the using block.
                    sAnswer = objStringBuilder.ToString();
                }
                return sAnswer;
            }
        }

        /// <summary>
        /// Маска для ввода ИНН
        /// </summary>
        public string InnMask { get { return RBaseClient.MaskForEnterINN; } }

        /// <summary>
        /// Маска для ввода СНИЛС
        /// </summary>
        public string SnilsMask
        {
            get
            {
                // Looks up a fixed document type ID in the client identity-document collection on
                // every read and takes its input mask. If the type is absent, an empty mask is
                // returned.
                RClientIdentDocType objClientIdentDocType = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find(14);
                if (objClientIdentDocType != null)
                {
                    return objClientIdentDocType.NumberInputMask;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Типы документов из запроса ФБС
        /// </summary>
        public List<RFBSIdentDocType> FBSIdentDocTypes
        {
            get
            {
                if (objFBSIdentDocTypes == null)
                {
                    // Sorted by FBS_NAME once and cached for the document-type selector.
                    objFBSIdentDocTypes = RIdentDocFBS.FBSIdentDocTypeList.OrderBy(entry => entry.FBS_NAME).ToList();
                }
                return objFBSIdentDocTypes;
            }
        }

        /// <summary>
        /// Выбранный документ
        /// </summary>
        public RIdentDocFBS SelectedIdentDoc
        {
            get
            {
                return objSelectedIdentDoc;
            }
            set
            {
                objSelectedIdentDoc = value;
                // Besides notifying the view, a change of selection is what
                // DelIdentDocCommand_CanClick depends on.
                RaisePropertyChanged(() => SelectedIdentDoc);
            }
        }

        /// <summary>
        /// Выбранный счет
        /// </summary>
        public RAccountFBS SelectedAccount
        {
            get
            {
                return objSelectedAccount;
            }
            set
            {
                objSelectedAccount = value;
                // The selection decides whether DelAccountCommand_CanClick returns true.
                RaisePropertyChanged(() => SelectedAccount);
            }
        }

        /// <summary>
        /// Панель инструментов работы с документами
        /// </summary>
        public ObservableCollection<Object> FBSIdentDocsToolbarItems
        {
            get
            {
                if (objFBSIdentDocsToolbarItems == null)
                {
                    // Built once. The first item adds and the second deletes, and each is wired to
                    // the matching identity-document command.
                    objFBSIdentDocsToolbarItems = new ObservableCollection<Object>
                    {
                        new RViewModelMenuItem
                            {
                                Icon = Images.Plus32X32BitmapImage,
                                Header = "Добавить",
                                ToolTip = "Добавить",
                                ItemCommand = AddIdentDocCommand
                            },
                        new RViewModelMenuItem
                            {
                                Icon = Images.Delete32X32BitmapImage,
                                Header = "Удалить",
                                ToolTip = "Удалить",
                                ItemCommand = DelIdentDocCommand
                            }
                    };
                }
                return objFBSIdentDocsToolbarItems;
            }
        }

        /// <summary>
        /// Панель инструментов работы со счетами
        /// </summary>
        public ObservableCollection<Object> FBSAccountsToolbarItems
        {
            get
            {
                if (objFBSAccountsToolbarItems == null)
                {
                    // Same layout as the document toolbar, wired to the account commands instead.
                    objFBSAccountsToolbarItems = new ObservableCollection<Object>
                    {
                        new RViewModelMenuItem
                            {
                                Icon = Images.Plus32X32BitmapImage,
                                Header = "Добавить",
                                ToolTip = "Добавить",
                                ItemCommand = AddAccountCommand
                            },
                        new RViewModelMenuItem
                            {
                                Icon = Images.Delete32X32BitmapImage,
                                Header = "Удалить",
                                ToolTip = "Удалить",
                                ItemCommand = DelAccountCommand
                            }
                    };
                }
                return objFBSAccountsToolbarItems;
            }
        }

        /// <summary>
        /// Список документов
        /// </summary>
        public ObservableCollection<RIdentDocFBS> IdentDocList
        {
            get
            {
                if (objIdentDocList == null)
                {
                    // The initial snapshot holds only rows not marked Deleted, sorted by document
                    // type name. Rows added later by the handlers are appended at the end and are
                    // not re-sorted.
                    objIdentDocList = new ObservableCollection<RIdentDocFBS>(QueryFBS.IdentDocListFBS.Where(entry => !entry.Deleted).OrderBy(entry => entry.IdentDocType.FBS_NAME).ToList());
                    // Subscribed after the snapshot is taken, so later additions and removals in
                    // the query's collection reach the mirror.
                    QueryFBS.IdentDocListFBS.CollectionChanged += IdentDocListFBS_CollectionChanged;

                    // Every item is subscribed, deleted ones included, so clearing Deleted on a
                    // row brings it back into the list.
                    foreach (RIdentDocFBS objIdentDociter in QueryFBS.IdentDocListFBS)
                    {
                        objIdentDociter.PropertyChanged += IdentDocListFBSItem_PropertyChanged;
                    }
                }
                return objIdentDocList;
            }
        }

        /// <summary>
        /// Список с результирующими счетами 
        /// </summary>
        public ObservableCollection<RAccountFBS> AccountList
        {
            get
            {
                if (objAccountList == null)
                {
                    // Same mirroring as IdentDocList, but ordered by ACCN; rows appended later
                    // land at the end.
                    objAccountList = new ObservableCollection<RAccountFBS>(QueryFBS.AccountListFBS.Where(entry => !entry.Deleted).OrderBy(entry => entry.ACCN).ToList());
                    QueryFBS.AccountListFBS.CollectionChanged += AccountListFBS_CollectionChanged;

                    foreach (RAccountFBS objAcciter in QueryFBS.AccountListFBS)
                    {
                        objAcciter.PropertyChanged += AccountListFBSItem_PropertyChanged;
                    }
                }
                return objAccountList;
            }
        }
        #endregion

        #region Методы

        /// <summary>
        /// Обработчик события - изменения списка счетов
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void AccountListFBS_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Added rows go into the mirror and get the item handler only when they are not marked
            // Deleted. A row that arrives already deleted is neither shown nor subscribed.
            if (e.NewItems != null)
            {
                foreach (RAccountFBS objAccountListFBSitem in e.NewItems)
                {
                    if (!objAccountListFBSitem.Deleted)
                    {
                        AccountList.Add(objAccountListFBSitem);
                        objAccountListFBSitem.PropertyChanged += AccountListFBSItem_PropertyChanged;
                    }
                }
            }
            // Removed rows leave the mirror and are unsubscribed, so the view model stops reacting
            // to objects the query no longer holds.
            if (e.OldItems != null)
            {
                foreach (RAccountFBS objAccountListFBSitem in e.OldItems)
                {
                    AccountList.Remove(objAccountListFBSitem);
                    objAccountListFBSitem.PropertyChanged -= AccountListFBSItem_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Обработчик события - изменения счета
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void AccountListFBSItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of Deleted matters here. True removes the row from the mirror and
            // false appends it again, which is how a soft delete or undelete reaches the grid.
            if (e.PropertyName == "Deleted")
            {
                RAccountFBS objAccountListFBSitem = sender as RAccountFBS;
                if (objAccountListFBSitem != null)
                {
                    if (objAccountListFBSitem.Deleted)
                    {
                        AccountList.Remove(objAccountListFBSitem);
                    }
                    else
                    {
                        AccountList.Add(objAccountListFBSitem);
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события - изменения списка документов
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void IdentDocListFBS_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Same handling as AccountListFBS_CollectionChanged, applied to identity documents and
            // IdentDocList.
            if (e.NewItems != null)
            {
                foreach (RIdentDocFBS objIdentDocFBSitem in e.NewItems)
                {
                    if (!objIdentDocFBSitem.Deleted)
                    {
                        IdentDocList.Add(objIdentDocFBSitem);
                        objIdentDocFBSitem.PropertyChanged += IdentDocListFBSItem_PropertyChanged;
                    }
                }
            }
            if (e.OldItems != null)
            {
                foreach (RIdentDocFBS objIdentDocFBSitem in e.OldItems)
                {
                    IdentDocList.Remove(objIdentDocFBSitem);
                    objIdentDocFBSitem.PropertyChanged -= IdentDocListFBSItem_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Обработчик события - изменения документа
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void IdentDocListFBSItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same soft-delete handling as AccountListFBSItem_PropertyChanged, applied to identity
            // documents.
            if (e.PropertyName == "Deleted")
            {
                RIdentDocFBS objIdentDocFBSitem = sender as RIdentDocFBS;
                if (objIdentDocFBSitem != null)
                {
                    if (objIdentDocFBSitem.Deleted)
                    {
                        IdentDocList.Remove(objIdentDocFBSitem);
                    }
                    else
                    {
                        IdentDocList.Add(objIdentDocFBSitem);
                    }
                }
            }
        }

        /// <summary>
        /// Доступность добавления документа
        /// </summary>
        /// <returns>True - доступен на добавление, false - нет</returns>
        private Boolean AddIdentDocCommand_CanClick()
        {
            // Adding is allowed only while the base class reports a new or an edited object; in
            // view mode the toolbar button is disabled.
            if (IsNewObject || IsEditObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Доступность добавления счета
        /// </summary>
        /// <returns>True - доступен на добавление, false - нет</returns>
        private Boolean AddAccountCommand_CanClick()
        {
            if (IsNewObject || IsEditObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Нажали на кнопку добавления документа
        /// </summary>
        private void AddIdentDocCommand_Click()
        {
            // The row is added to the query's own collection, not to the mirror. The
            // CollectionChanged handler then shows it, but only if IdentDocList has already been
            // built.
            QueryFBS.IdentDocListFBS.Add(new RIdentDocFBS(QueryFBS, true));
        }

        /// <summary>
        /// Нажали на кнопку добавления счета
        /// </summary>
        private void AddAccountCommand_Click()
        {
            // Same route as document rows: the query's account collection raises CollectionChanged
            // and AccountListFBS_CollectionChanged adds the row to AccountList.
            QueryFBS.AccountListFBS.Add(new RAccountFBS(QueryFBS, true));
        }

        /// <summary>
        /// Доступность удаления документа
        /// </summary>
        /// <returns>True - доступен на удаление, false - нет</returns>
        private Boolean DelIdentDocCommand_CanClick()
        {
            // Deleting also needs a selected row. The null check here is what protects
            // DelIdentDocCommand_Click, which reads SelectedIdentDoc without checking it.
            if (IsNewObject || IsEditObject)
            {
                if (SelectedIdentDoc != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Доступность удаления счета
        /// </summary>
        /// <returns>True - доступен на удаление, false - нет</returns>
        private Boolean DelAccountCommand_CanClick()
        {
            if (IsNewObject || IsEditObject)
            {
                if (SelectedAccount != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Нажали на кнопку удаления документа
        /// </summary>
        private void DelIdentDocCommand_Click()
        {
            // A soft delete: the document stays in the query's collection with Deleted set, and
            // IdentDocListFBSItem_PropertyChanged removes it from the visible list.
            SelectedIdentDoc.Deleted = true;
        }

        /// <summary>
        /// Нажали на кнопку удаления счета
        /// </summary>
        private void DelAccountCommand_Click()
        {
            // A soft delete: the account stays in QueryFBS.AccountListFBS, and
            // AccountListFBSItem_PropertyChanged removes it from AccountList.
            SelectedAccount.Deleted = true;
        }

        /// <summary>
        /// Обработчик события - изменения в объеке запроса ФБС
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Параметры события</param>
        private void QueryFBS_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the three name parts trigger recalculation. A change to FullName itself does
            // not match, so setting it below does not enter this branch again.
            if (e.PropertyName == "FirstName" || e.PropertyName == "Patronymic" || e.PropertyName == "Surname")
            {
                if (QueryFBS.New)
                {
                    // Rebuilt as surname, first name and patronymic joined by single spaces, and
                    // only for a new query. For example, S, F and a null patronymic give "S F "
                    // with a trailing space, because null concatenates as empty.
                    QueryFBS.FullName = QueryFBS.Surname + " " + QueryFBS.FirstName + " " + QueryFBS.Patronymic;
                }
            }
        }

        /// <summary>
        /// Виртуальный метод фиксации данных
        /// </summary>
        /// <param name="provider">Объект для сохранения документа</param>
        /// <param name="okCommandParam">Параметр события нажатия ОК</param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // All persistence is left to the query object, including its document and account
            // rows; the view model adds nothing of its own.
            QueryFBS.Save(provider);
        }

        /// <summary>
        /// Виртуальный метод проверки возможности сохранения
        /// </summary>
        /// <returns>True если возможно сохранение, иначе false</returns>
        protected override Boolean OnCanOkCommand()
        {
            // OK is enabled only when the form is not read-only and the query reports unsaved
            // changes.
            return !IsReadOnlyMode && QueryFBS.NeedToSave;
        }
        #endregion
    }
}
