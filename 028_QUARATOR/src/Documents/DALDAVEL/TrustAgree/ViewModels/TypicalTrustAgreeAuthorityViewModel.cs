/*
 * Backs the editing form for one RTypicalTrustAgreeAuthority in insert, copy, update, read and
 * delete modes, taking the mode from the owning TypicalTrustAgreeAuthorityActivity. The authority
 * is loaded lazily on the first read of TypicalAuthority. The view model subscribes to its
 * PropertyChanged, so changes to the category or typical operation refresh the dependent
 * visibility flags and command states. The form also exposes lookup collections, typical-operation
 * selectors with their parameter lists, and a restriction mode with an editable list of
 * restriction objects. On OK, VirtOnSave saves or deletes the object through the provider it
 * receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Helpers;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.TrustAgree;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Helpers.Reflection;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.References;

using QUARATOR.Documents.DALDAVEL.Legal.ViewModels;
using QUARATOR.Documents.DALDAVEL.Legal.Views;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Activities;
using QUARATOR.Documents.DALDAVEL.TrustAgree.TypicalOperation;

using QUARATOR.Documents.DALDAVEL.TrustAgree.TypicalOperations.RTrustAgreeAuthorityСategoryEditorOperation.Views;
using QUARATOR.Documents.DALDAVEL.TrustAgree.TypicalOperations.RReportRestrictionObjEditorOperation.Views;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Utility;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    public class TypicalTrustAgreeAuthorityViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructor

        public TypicalTrustAgreeAuthorityViewModel(IActivity activity)
            : base(activity)
        {
            _caption = "Типовое полномочие.";

            _okButtonCaption = "Сохранить";
            // The cast throws if the activity is of another type. _activity must be set before
            // anything reads TypicalAuthority, because loading takes both the mode and the source
            // object through it.
            _activity = (TypicalTrustAgreeAuthorityActivity)activity;
            // IsReadOnly, IsShowOKButton, IsCreate and the caption all derive from this value.
            this.EditMode = _activity.WorkingMode;

            UseStandardUserConfirmFramework = true;

            ConfirmQuestionOnOk = true;
            // This is the default confirmation title; _initCaption replaces it in every mode
            // except Read.
            QuestionTitleOnOk = "Сохранить Типовое полномочие?";

            // Must run after EditMode is set. In Read, Delete and Update it reads
            // TypicalAuthority.Category.Name, so the object is loaded here, inside the
            // constructor. Insert and Copy do not touch the object, so loading waits until it is
            // first read.
            _initCaption();
        }
        #endregion

        #region Свойства формы
        private TypicalTrustAgreeAuthorityActivity _activity;
        private string _caption;
        private string _okButtonCaption;

        protected override void Initialize()
        {
            base.Initialize();
        }

        #region Отображение формы
        /// <summary>
        /// Формирует и возвращает заголовок формы
        /// </summary>
        public string Caption
        {
            get
            {
                return _caption;
            }
        }

        /// <summary>
        /// Устанавливает заголовок формы
        /// </summary>
        private void _initCaption()
        {
            // In Update mode, category "A" and name "B" give "Редактирование Типового полномочия:
            // A, 'B'.". Insert and Copy build their caption without the object. Only Delete
            // changes the OK button text, to "Удалить".
            switch (EditMode)
            {
                case ViewModelEditMode.Insert:
                case ViewModelEditMode.Copiing:
                    QuestionTitleOnOk = "Создать новое Типовое полномочие?";
                    _caption = "Создание нового Типового полномочия.";
                    break;
                case ViewModelEditMode.Delete:
                    QuestionTitleOnOk = "Удалить Типовое полномочие?";
                    _caption = string.Format("Удаление Типового полномочия: {0}, '{1}'.",
                        TypicalAuthority.Category.Name, TypicalAuthority.Name);
                    _okButtonCaption = "Удалить";
                    break;
                case ViewModelEditMode.Read:
                    _caption =
                        string.Format("Просмотр Типового полномочия: {0}, '{1}'.",
                        TypicalAuthority.Category.Name, TypicalAuthority.Name);
                    break;
                case ViewModelEditMode.Update:
                    QuestionTitleOnOk = "Сохранить Типовое полномочие?";
                    _caption =
                        string.Format("Редактирование Типового полномочия: {0}, '{1}'.",
                        TypicalAuthority.Category.Name, TypicalAuthority.Name);
                    break;
            }
            // Caption and OkButtonCaption have no setters, so the view learns of the new values
            // only through these notifications.
            NotifyPropertyChanged(() => Caption);
            NotifyPropertyChanged(() => OkButtonCaption);
        }

        public string OkButtonCaption
        {
            get 
            {
                return _okButtonCaption;
            }
        }

        /// <summary>
        /// Клиенту выводить изменения данного атрибута не надо.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                // Read from the global environment on every access. OnOkCommand uses it to decide
                // whether a new authority may be marked as standard.
                return REnvironment.Current.IsDebug;
            }
        }


        public bool IsReadOnly
        {
            get
            {
                // Delete counts as read-only: the fields are locked while the OK button still
                // performs the deletion.
                return (EditMode == ViewModelEditMode.Read || EditMode == ViewModelEditMode.Delete);
            }
        }

        public bool IsShowOKButton
        {
            get
            {
                // OK is hidden only in Read mode; in Delete mode it stays visible as "Удалить".
                return (EditMode != ViewModelEditMode.Read);
            }
        }

        public bool IsCreate
        {
            get
            {
                return (EditMode == ViewModelEditMode.Insert || EditMode == ViewModelEditMode.Copiing);
            }
        }

        /// <summary>
        /// Category IDs 1 and 2 get their own tab titles; any other category, or no authority,
        /// keeps "Объекты". The view is told of changes by TypicalAuthority_OnPropertyChanged when
        /// CategoryId changes.
        /// </summary>
        public string CaptionObjectTab
        {
            get 
            {
                string result = "Объекты";
                if (TypicalAuthority != null)
                {
                    switch (TypicalAuthority.CategoryId)
                    {
                        case 1: result = "Банковские продукты"; break;
                        case 2: result = "Договора"; break;
                    };
                }
                return result;
            }
        }

        /// <summary>
        /// True only for category IDs 3 and 4. The two flags below split this case into a read-only
        /// text box or an editable selector, so at most one of them is true.
        /// </summary>
        public bool IsVisibleTypicalOperdoc
        {
            get 
            {
                return (TypicalAuthority != null && 
                    (TypicalAuthority.CategoryId == 3 || TypicalAuthority.CategoryId == 4));
            }
        }

        public bool IsVisibleTextBoxTypicalOperdoc
        {
            get 
            {
                return IsVisibleTypicalOperdoc && IsReadOnly;
            }
        }

        public bool IsVisibleObjSelectorTypicalOperdoc
        {
            get
            {
                return IsVisibleTypicalOperdoc && !IsReadOnly;
            }
        }

        public bool IsVisibleExtParam
        {
            get 
            {
                // Extra parameters show only for category ID 4, which is one of the two cases
                // where the operdoc block is visible.
                return (TypicalAuthority != null && TypicalAuthority.CategoryId == 4);
            }
        }
        #endregion


        #endregion

        #region Модель
        private RTypicalTrustAgreeAuthority _typicalAuthority;

        /// <summary>
        /// Возвращает редактируемый объект Типового полномочия
        /// </summary>
        public RTypicalTrustAgreeAuthority TypicalAuthority
        {
            get
            {
                // The first read builds or loads the object and subscribes to it through
                // _changeTypicalAuthority with no previous value. No change notification is raised
                // for this first fill.
                if (_typicalAuthority == null)
                {
                    _typicalAuthority = _initTypicalAuthority();
                    _typicalAuthority = _changeTypicalAuthority(null, _typicalAuthority);
                }
                return _typicalAuthority;
            }
            set
            {
                // Assigning the same instance does nothing. Otherwise the handler moves from the
                // old object to the new one before the view is notified.
                if (_typicalAuthority != value)
                {
                    _typicalAuthority = _changeTypicalAuthority(_typicalAuthority, value);
                    NotifyPropertyChanged(() => TypicalAuthority);
                }
            }
        }

        /// <summary>
        /// Инициализирует объект Типового полномочия.
        /// </summary>
        private RTypicalTrustAgreeAuthority _initTypicalAuthority()
        {
            RTypicalTrustAgreeAuthority result = null;

            // Insert builds a fresh unsaved object in the Create state. Every other mode loads the
            // stored object whose ID is the PrimaryObjectID of the first operation document in the
            // script state.
            if (_activity.WorkingMode == ViewModelEditMode.Insert)
            {
                result = new RTypicalTrustAgreeAuthority();
                result.New = true;
                result.ApplicationState = RTypicalTrustAgreeAuthorityState.Create;
                result.AlterDate = DateTime.Now;
            }
            else
            {
                // Requires a first operation document that implements IDraftOperationDocument.
                // Both the index and the cast run before the try block, so their failures are not
                // turned into the load error below.
                Decimal id = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                try 
                {
                    result = RBusinessObjectFactory.Current.GetObject<RTypicalTrustAgreeAuthority>(id);
                    result.Load();
                }
                catch (Exception)
                {
                    ScriptState.AddError("TEXT", String.Format("Ошибка загрузки Типового полномочия. ИД = {0}!", id));
                    // On a load failure the activity is terminated and the error is rethrown, so
                    // the copy step below never sees a null result.
                    _activity.Terminate();
                    throw;
                }

                // Copy mode clones the loaded object and marks the clone New, with ID 0 and a
                // fresh AlterDate. This keeps the form from working on the loaded record itself.
                if (_activity.WorkingMode == ViewModelEditMode.Copiing)
                {
                    result = result.Clone() as RTypicalTrustAgreeAuthority;
                    result.New = true;
                    result.ID = 0M;
                    result.AlterDate = DateTime.Now;
                }
            }

            return result;
        }

        /// <summary>
        /// Меняет значение объекта Типового полномочия требуемым образом
        /// </summary>
        /// <param name="oldValue"> Предыдущее значение </param>
        /// <param name="newValue"> Новое значение </param>
        private RTypicalTrustAgreeAuthority _changeTypicalAuthority(RTypicalTrustAgreeAuthority oldValue, RTypicalTrustAgreeAuthority newValue)
        {
            RTypicalTrustAgreeAuthority result = newValue;
            // Keeps one subscription at a time: the old object stops reporting to
            // TypicalAuthority_OnPropertyChanged and the new one starts. Edits on a replaced
            // object then no longer reach this form. Either argument may be null.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= new PropertyChangedEventHandler(TypicalAuthority_OnPropertyChanged);
            }
            if (result != null)
            {
                result.PropertyChanged += new PropertyChangedEventHandler(TypicalAuthority_OnPropertyChanged);
            }
            return result;
        }

        /// <summary>
        /// Слушает все события об изменении свойств Типового полномочия
        /// </summary>
        private void TypicalAuthority_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The handler reads the current TypicalAuthority rather than sender. Given the
            // subscription rules above, these are the same object.
            switch (args.PropertyName)
            {
                case "OPTP":
                case "TypicalOperation":
                    // When an operation is chosen (OPTP above 0) and IDTP is still 0, the
                    // operation's own document is copied into TypicalOperDoc. Once IDTP is
                    // non-zero, the existing TypicalOperDoc is left as is.
                    if (TypicalAuthority != null &&
                        TypicalAuthority.OPTP > 0 &&
                        TypicalAuthority.TypicalOperation != null &&
                        TypicalAuthority.IDTP == 0 &&
                        TypicalAuthority.TypicalOperation.TypicalOperationDocument != null)
                    {
                        TypicalAuthority.TypicalOperDoc =
                            TypicalAuthority.TypicalOperation.TypicalOperationDocument;
                    }
                    // Makes WPF re-query the CanExecute of commands, since a new operation can
                    // change whether OK is allowed.
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                    break;
                default:
                    // A category change alters the tab caption and every visibility flag derived
                    // from CategoryId, so each one is announced again.
                    if (args.PropertyName == "CategoryId")
                    {
                        NotifyPropertyChanged(() => CaptionObjectTab);
                        NotifyPropertyChanged(() => IsVisibleTypicalOperdoc);
                        NotifyPropertyChanged(() => IsVisibleTextBoxTypicalOperdoc);
                        NotifyPropertyChanged(() => IsVisibleObjSelectorTypicalOperdoc);
                        NotifyPropertyChanged(() => IsVisibleExtParam);
                            
                    }

                    break;
            }
        }

        public bool IsNone_TypeRestriction
        {
            get
            {
                return (TypicalAuthority != null && TypicalAuthority.TypeRestriction == EObjRestrictionType.None);
            }
            set
            {
                if (TypicalAuthority != null)
                {
                    if (value == true)
                    {
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.None;
                    }
                    else
                    {
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.None;
                    }
                }
                // The three restriction flags act as a radio group: each setter notifies all
                // three, so the other options refresh with it.
                NotifyPropertyChanged(() => IsNone_TypeRestriction);
                NotifyPropertyChanged(() => IsList_TypeRestriction);
                NotifyPropertyChanged(() => IsReport_TypeRestriction);
            }
        }

        public bool IsList_TypeRestriction
        {
            get
            {
                return (TypicalAuthority != null && TypicalAuthority.TypeRestriction == EObjRestrictionType.List);
            }
            set
            {
                if (TypicalAuthority != null)
                {
                    if (value == true)
                    {
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.List;
                    }
                    else
                    {
                        // Clearing the List option falls back to None rather than keeping the
                        // previous restriction type.
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.None;
                    }
                }
                NotifyPropertyChanged(() => IsNone_TypeRestriction);
                NotifyPropertyChanged(() => IsList_TypeRestriction);
                NotifyPropertyChanged(() => IsReport_TypeRestriction);
            }
        }

        public bool IsReport_TypeRestriction
        {
            get
            {
                return (TypicalAuthority != null && TypicalAuthority.TypeRestriction == EObjRestrictionType.Report);
            }
            set
            {
                if (TypicalAuthority != null)
                {
                    if (value == true)
                    {
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.Report;
                    }
                    else
                    {
                        TypicalAuthority.TypeRestriction = EObjRestrictionType.None;
                    }
                }
                NotifyPropertyChanged(() => IsNone_TypeRestriction);
                NotifyPropertyChanged(() => IsList_TypeRestriction);
                NotifyPropertyChanged(() => IsReport_TypeRestriction);
            }
        }

        private RRestrictionObject _selRestrictionObj;
        public RRestrictionObject SelRestrictionObj
        {
            get
            {
                // Outside List mode the selection is dropped. In List mode with nothing selected,
                // the first restriction object is picked, so a non-empty list read through this
                // getter always yields a selection.
                if (TypicalAuthority == null || !IsList_TypeRestriction)
                {
                    _selRestrictionObj = null;
                }
                else if (_selRestrictionObj == null &&
                    TypicalAuthority.RestrictionObjectList != null &&
                    TypicalAuthority.RestrictionObjectList.Count > 0)
                {
                    _selRestrictionObj = TypicalAuthority.RestrictionObjectList[0];
                }
                return _selRestrictionObj;
            }
            set
            {
                // Stored without checking that the object belongs to the list;
                // ObjRestriction_DelRowCanExecute checks membership before a delete.
                _selRestrictionObj = value;
                NotifyPropertyChanged(() => SelRestrictionObj);
            }
        }
        #endregion


        #region  Перечисления формы

        /// <summary>
        /// Перечисление var 'Категория'
        /// </summary>
        public RStandardCollection CategoryList
        {
            get
            {
                // Fetched from RStandardCollectionPull on each read rather than kept in a field.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TrustAgreeAuthorityСategory);
            }
        }

        /// <summary>
        /// Перечисление var 'Состояние'
        /// </summary>
        public IStateCollection StateList
        {
            get
            {
                IStateCollection result = null;
                // Null until an authority exists; otherwise the application states declared by the
                // object's metadata.
                if (TypicalAuthority != null)
                {
                    result = TypicalAuthority.MetadataObject.ApplicationStates;
                }
                return result;
            }
        }

        /// <summary>
        /// Перечисление var 'Тип получателя'
        /// </summary>
        public RStandardCollection RecipientTypesCollection
        {
            get
            {
                // Builds a new collection on each read. A synthetic "Любой" entry with ID 0 comes
                // first, then only the items with IDs 1, 2 and 4 from the standard list, in their
                // source order.
                RStandardCollection result = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RecipientTypes);
                RStandardCollection resRecipientTypes = new RStandardCollection();
                resRecipientTypes.Add(new RStandardCollectionItem(0, "All", "", "Любой"));
                foreach (IStandardCollectionItem item in result)
                {
                    if ((item.ID == 1) || (item.ID == 2) || (item.ID == 4))
                    {
                        resRecipientTypes.Add(item);
                    }
                }
                return resRecipientTypes;
            }
        }

        #region Дополнительные параметры
        /// <summary>
        /// Operation fields are filled on first lookup and reused. Each matching parameter field is
        /// overwritten with a fresh list every time its property is read.
        /// </summary>
        private ITypicalOperation _getTypicalOperation;
        private RNamedNullableValueListBase _getTypicalOperationParameters;
        private ITypicalOperation _getClientTypicalOperation;
        private RNamedNullableValueListBase _getClientTypicalOperationParameters;
        private ITypicalOperation _getLegalTypicalOperation;
        private RNamedNullableValueListBase _getLegalTypicalOperationParameters;
        private ITypicalOperation _bankSelector;
        private ITypicalOperation _getTypicalOperDoc;
        private RNamedNullableValueListBase _getTypicalOperDocParameters;
        private ITypicalOperation _getRestrictionReportTypicalOperation;
        private RNamedNullableValueListBase _getRestrictionReportTypicalOperationParameters;
        private ITypicalOperation _getMetadataTypicalOperation;
        private RNamedNullableValueListBase _getMetadataTypicalOperationParameters;


        /// <summary>
        /// Перечисление var 'Главная операция выбора типовой операции'
        /// </summary>
        public ITypicalOperation GetTypicalOperation
        {
            get
            {
                if (_getTypicalOperation == null)
                {
                    _getTypicalOperation = RTypicalOperation.GetOperation(
                        TypicalOperationSystemName.RGetTypicalOperationARMAdmin);
                }
                return _getTypicalOperation;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора типовой операции'
        /// </summary>
        public RNamedNullableValueListBase GetTypicalOperationParameters
        {
            get
            {
                // A new list is built on each read, so no caller receives a list another caller
                // has already changed. It carries a SelectObject value of 1.
                _getTypicalOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue pVal = new RNamedNullableValue("SelectObject", new NumberWrapper(1));
                _getTypicalOperationParameters.Add(pVal);
                return _getTypicalOperationParameters;
            }
        }

        /// <summary>
        /// Перечисление var 'Главная операция выбора клиента'
        /// </summary>
        public ITypicalOperation GetClientTypicalOperation
        {
            get
            {
                if (_getClientTypicalOperation == null)
                {
                    _getClientTypicalOperation = RTypicalOperation.GetOperation(
                        TypicalOperationSystemName.RGetFLOperation);
                }
                return _getClientTypicalOperation;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора клиента'
        /// </summary>
        public RNamedNullableValueListBase GetClientTypicalOperationParameters
        {
            get
            {
                // Returns an empty list: the client selector gets no parameters.
                _getClientTypicalOperationParameters = new RNamedNullableValueList();
                return _getClientTypicalOperationParameters;
            }
        }

        /// <summary>
        /// Перечисление var 'Операция выбора юр.лица'
        /// </summary>
        public ITypicalOperation GetLegalTypicalOperation
        {
            get
            {
                if (_getLegalTypicalOperation == null)
                {
                    _getLegalTypicalOperation = RTypicalOperation.GetOperation(
                        TypicalOperationSystemName.RGetULOperation);
                }
                return _getLegalTypicalOperation;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора Юр.лица'
        /// </summary>
        public RNamedNullableValueListBase GetLegalTypicalOperationParameters
        {
            get
            {
                _getLegalTypicalOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue pVal = new RNamedNullableValue
                ("ВыбиратьОбъект", new NumberWrapper(1));
                _getLegalTypicalOperationParameters.Add(pVal);
                return _getLegalTypicalOperationParameters;
            }
        }

        /// <summary>
        /// Перечисление var 'Операция выбора банков'
        /// </summary>
        public ITypicalOperation BankSelector
        {
            get
            {
                // Resolved once through GetTypicalOperationByTypicalOperationSystemName and kept
                // in _bankSelector.
                return _bankSelector
                    ?? (_bankSelector =
                        GetTypicalOperationByTypicalOperationSystemName(
                        TypicalOperationSystemName.RBankSelectorARMOperationTAS));
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Операции выбора банков'
        /// </summary>
        public INamedNullableValueList BankSelectorParam
        {
            get
            {
                // Unlike the other parameter properties, this one keeps no field; it returns a new
                // one-item list on each read.
                RNamedNullableValueListBase pVal = new RNamedNullableValueList();
                RNamedNullableValue nullableValue = new RNamedNullableValue("T70SCDA", new StringWrapper("1"));
                pVal.Add(nullableValue);
                return pVal;
            }
        }

        /// <summary>
        /// Перечисление var 'Главная операция выбора типовой операцяи'
        /// </summary>
        public ITypicalOperation GetTypicalOperDoc
        {
            get
            {
                if (_getTypicalOperDoc == null)
                {
                    // Looked up by a numeric ID rather than by a system name, unlike the other
                    // selectors; reused after the first read.
                    _getTypicalOperDoc = RTypicalOperation.GetOperation(1398L);
                }
                return _getTypicalOperDoc;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора типовой операции'
        /// </summary>
        public RNamedNullableValueListBase GetTypicalOperDocParameters
        {
            get
            {
                _getTypicalOperDocParameters = new RNamedNullableValueList();
                RNamedNullableValue pVal = new RNamedNullableValue("SelectObject", new NumberWrapper(1));
                _getTypicalOperDocParameters.Add(pVal);
                return _getTypicalOperDocParameters;
            }
        }

        /// <summary>
        /// Перечисление var 'Главная операция выбора типовой операции для отчета'
        /// </summary>
        public ITypicalOperation GetRestrictionReportTypicalOperation
        {
            get
            {
                if (_getRestrictionReportTypicalOperation == null)
                {
                    _getRestrictionReportTypicalOperation = RTypicalOperation.GetOperation(
                        TypicalOperationSystemName.RSelectAccountingReport);
                }
                return _getRestrictionReportTypicalOperation;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора типовой операции для отчета'
        /// </summary>
        public RNamedNullableValueListBase GetRestrictionReportTypicalOperationParameters
        {
            get
            {
                _getRestrictionReportTypicalOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue pVal = new RNamedNullableValue("SelectObject", new NumberWrapper(1));
                _getRestrictionReportTypicalOperationParameters.Add(pVal);
                return _getRestrictionReportTypicalOperationParameters;
            }
        }

        /// <summary>
        /// Перечисление var 'Главная операция выбора Отчетов Учетного метадоквналога'
        /// </summary>
        public ITypicalOperation GetMetadataTypicalOperation
        {
            get
            {
                if (_getMetadataTypicalOperation == null)
                {
                    _getMetadataTypicalOperation = RTypicalOperation.GetOperation(
                        TypicalOperationSystemName.RSelectMetadataReport);
                }
                return _getMetadataTypicalOperation;
            }
        }

        /// <summary>
        /// Перечисление var 'Параметры Главной операции выбора Отчетов Учетного метадоквналога'
        /// </summary>
        public RNamedNullableValueListBase GetMetadataTypicalOperationParameters
        {
            get
            {
                _getMetadataTypicalOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue pVal = new RNamedNullableValue("Отчет", new StringWrapper("tblMetadataTypes"));
                _getMetadataTypicalOperationParameters.Add(pVal);
                return _getMetadataTypicalOperationParameters;
            }
        }

        /// <summary>
        /// The deal type chosen through GetMetadataTypicalOperation: the operation gives the type's ID,
        /// and a type declaration comes from the type pull, not from the object factory.
        /// </summary>
        public QUARATOR.Business.Core.IObject SelectedTypeObject
        {
            get { return TypicalAuthority.TypeObject; }
            set
            {
                // A null selection clears TypeObject. Neither accessor checks TypicalAuthority for
                // null; they rely on its lazy getter.
                TypicalAuthority.TypeObject = value == null ? null : QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(value.ID);
                NotifyPropertyChanged(() => SelectedTypeObject);
            }
        }

        #endregion

        #endregion

        #region Impliment OnSave, OnOk

        protected override void OnCloseCommand()
        {
            // Errors collected while editing are discarded before the base close logic runs.
            ErrorCollection.Clear();
            base.OnCloseCommand();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The base save runs first. Then the same provider receives either the delete or the
            // save of the authority, chosen by EditMode.
            base.VirtOnSave(provider, okCommandParam);
            if (EditMode == ViewModelEditMode.Delete)
            {
                TypicalAuthority.Delete(provider);
            }
            else
            {
                TypicalAuthority.Save(provider);
            }
        }

        protected override bool OnCanOkCommand()
        {
            bool NeedToSave = false;
            bool ValidateResult = false;
            // As far as this check goes, Delete is always allowed. Other modes need unsaved
            // changes (NeedToSave) and a validation result that contains only warnings. With no
            // authority both flags stay false and OK is disabled.
            if (TypicalAuthority != null)
            {
                if (EditMode == ViewModelEditMode.Delete)
                {
                    NeedToSave = true;
                    ValidateResult = true;
                }
                else
                {
                    NeedToSave = TypicalAuthority.NeedToSave;
                    ValidateResult = TypicalAuthority.Validate().ContainsOnlyWarnings;
                }
            }
            // Both local conditions and the base check must hold. For example, an edited object
            // whose validation reports an error keeps OK disabled.
            return base.OnCanOkCommand() && (NeedToSave && ValidateResult);
        }

        protected override void OnOkCommand()
        {
            // IsStandard is set only for new objects. In a debug environment the user answers a
            // Yes/No question; elsewhere it is forced to false. Existing objects keep their stored
            // value.
            if (TypicalAuthority.New)
            {
                if (IsDebug == true)
                {
                    var result = ShowMessageWindow("Сохранить Типовое полномочие как стандартно поставляемое?", "Вопрос",
                        MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                    TypicalAuthority.IsStandard = result == MessageBoxServiceResult.Yes;
                }
                else
                {
                    TypicalAuthority.IsStandard = false;
                }
            }
            // Base OK handling runs only after IsStandard has been settled.
            base.OnOkCommand();
        }
        #endregion

        #region Работа со списком объектов
        #region Команда ObjRestriction_AddRow

        private ICommand _ObjRestriction_AddRow;
        public ICommand ObjRestriction_AddRow
        {
            get
            {
                // Created on first read and reused afterwards.
                return _ObjRestriction_AddRow ?? (_ObjRestriction_AddRow = new RDelegateCommand(() => ObjRestriction_AddRowExecute(), () => ObjRestriction_AddRowCanExecute()));
            }
        }

        /// <summary>
        /// Проверка условий доступности выполнения команды ObjRestriction_AddRow()
        /// </summary>
        /// <returns> Возвращает true, если команда может быть выполнена, иначе false. </returns>
        bool ObjRestriction_AddRowCanExecute()
        {
            bool result = false;
            // Adding is allowed only in List restriction mode, and only when the authority has a
            // list to add to.
            result = TypicalAuthority != null && IsList_TypeRestriction && TypicalAuthority.RestrictionObjectList != null;
            return result;
        }

        /// <summary>
        /// Логика выполнения команды ObjRestriction_AddRow
        /// </summary>
        object ObjRestriction_AddRowExecute()
        {
            // The new row starts from zero arguments. Categories 1 and 2 then preset TypeID to 170
            // and 101; other categories leave TypeID as constructed.
            RRestrictionObject item = new RRestrictionObject(0L, 0L, 0);
            switch (TypicalAuthority.CategoryId)
            {
                case 1: item.TypeID = 170L; break;
                case 2: item.TypeID = 101L; break;
            }
            TypicalAuthority.RestrictionObjectList.Add(item);
            // The new row is selected right away through the setter, which raises
            // SelRestrictionObj's change notification.
            SelRestrictionObj = item;
            return item;
        }

        #endregion

        #region Команда ObjRestriction_DelRow

        private ICommand _ObjRestriction_DelRow;
        public ICommand ObjRestriction_DelRow
        {
            get
            {
                return _ObjRestriction_DelRow ?? (_ObjRestriction_DelRow = new RDelegateCommand(() => ObjRestriction_DelRowExecute(), () => ObjRestriction_DelRowCanExecute()));
            }
        }

        /// <summary>
        /// Проверка условий доступности выполнения команды ObjRestriction_DelRow()
        /// </summary>
        /// <returns> Возвращает true, если команда может быть выполнена, иначе false. </returns>
        bool ObjRestriction_DelRowCanExecute()
        {
            bool result = false;
            // Deletion needs a selected object that is still in the list. A selection left over
            // after the list changed keeps the command disabled.
            result =
                TypicalAuthority != null && IsList_TypeRestriction &&
                TypicalAuthority.RestrictionObjectList != null && SelRestrictionObj != null &&
                TypicalAuthority.RestrictionObjectList.Contains(SelRestrictionObj);
            return result;
        }

        /// <summary>
        /// Логика выполнения команды ObjRestriction_DelRow
        /// </summary>
        object ObjRestriction_DelRowExecute()
        {
            // The index is taken before removal so a neighbour can be picked afterwards. Removing
            // index 2 from three rows leaves two, and 2 >= 2 selects the new last row at index 1.
            // Removing index 0 selects the row that moved into index 0.
            int Index = TypicalAuthority.RestrictionObjectList.IndexOf(SelRestrictionObj);
            TypicalAuthority.RestrictionObjectList.Remove(SelRestrictionObj);
            if (TypicalAuthority.RestrictionObjectList.Count > 0)
            {
                int newIndex = 0;
                if (Index >= TypicalAuthority.RestrictionObjectList.Count)
                {
                    newIndex = TypicalAuthority.RestrictionObjectList.Count - 1;
                }
                else
                {
                    newIndex = Index;
                }
                SelRestrictionObj = TypicalAuthority.RestrictionObjectList[newIndex];
            }
            else
            {
                // Emptying the list clears the selection; the getter would also return null for an
                // empty list.
                SelRestrictionObj = null;
            }
            return SelRestrictionObj;
        }
		#endregion
        #endregion
    }
}
