/*
 * Represents one typical operation document and the parts a condition tree uses to choose
 * postings. The document owns three child collections: accounts, sums and financing items. A
 * report named by AnalyticalSignReportName supplies base variables, which are merged with the
 * sums, the accounts and the permanent signs into the variable lists handed to that tree. Derived
 * values are cached in fields and rebuilt on demand: setting the report name clears the report and
 * variable caches, and a change in the financing items marks AvailableObjects for rebuilding.
 * Loading comes from a database record or from XML. Saving writes the children first, then the
 * tree with the document's ID, then the document row carrying the tree's ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Collections.Specialized;

using QUARATOR.Business.Core;
using QUARATOR.Business.DBObject;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Financial.Columns;
using QUARATOR.Money;
using QUARATOR.SaveProvider;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.Operation;
using System.Linq;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Доменное описание ТОД (типового операционного документа)
    /// </summary>
    [RBusinessFactoryCacheableAttribute(KeepForever = true)]
    [RSavedClassProperty("", "Name")]
    public class RTypicalOperationDocument : RBaseTypicalOperationDocument, IConditionBuilderDataProvider
    {
        #region Private members

        /// <summary>
        /// Shared placeholder returned by Empty. It is built on first access with ID 0 and the name
        /// "&lt;Нет&gt;", and then reused.
        /// </summary>
        private static ITypicalOperationDocument m_Empty = null;
		private string _printReportName;
        
        
        private string _DocCode;
        

        /// <summary>
        /// Cached report for AnalyticalSignReport. It is filled separately from _report, so both
        /// can hold a report fetched for the same name.
        /// </summary>
        private CydaLixReport _analyticalSignReport = null;
        private String _analyticalSignReportName = null;

        private CydaLixReport _report = null;
        /// <summary>
        /// These three caches form a chain: the base variables come from Report, the merged
        /// collection from the base variables, and the observable list from the merged collection.
        /// The report-name setter nulls all three.
        /// </summary>
        private RVariableDescriptionCollection _baseVariableCollection = null;
        private RVariableDescriptionCollection _availableVariableCollection = null;
        private ICollection<IVariableDescription> _availableVariables = null;

       
        /// <summary>
        /// Rebuilt in place by AvailableObjects whenever _wireCollectionChanged is set, so holders
        /// of this instance see the new content.
        /// </summary>
        private ObservableCollection<IBDObjectReference> _availableObjects = null;

        private QUARATOR.Financial.OperationDocuments.RFinancingItemCollection _finItemCollection;
        /// <summary>
        /// Set by the FinItemCollection change handler and cleared after AvailableObjects refills.
        /// </summary>
        private Boolean _wireCollectionChanged = false;
        private QUARATOR.Financial.OperationDocuments.RFinAccountCollection _accountCollection;

        private QUARATOR.Financial.OperationDocuments.RFinSummCollection _summCollection;

        private IAssignmentCollection _assignmentCollection;

        /// <summary>
        /// Zero means no stored tree. In that case the setter records an error and ConditionTree
        /// builds a new tree.
        /// </summary>
        private decimal _treeId;
        private RConditionTree _conditionTree;

        /// <summary>
        /// Filled once from AvailableVariableCollection on first read, then kept.
        /// </summary>
        List<IVariableDescription> _availableObjectIDCollection = null;

        private List<IObject> _cachSymbolCollection = null;
        #endregion
        
        #region Methods
        /// <summary>
        /// Runs only for editable instances. Each of the three checks adds or removes its own error
        /// key under "Name", so several errors can stand at once. For example, an empty name
        /// removes "Length" (0 ≤ 60), adds "Empty", and is then checked for uniqueness against
        /// CutOperDoctList, passing the document's own ID.
        /// </summary>
        private void TestName()
        {
            if (!this.ForEdit)
            {
                return;
            }
            // 1. Длина
            if (Name.Length > 60)
            {
                AddError("Name", "Length", true, "Имя не может быть длинее 60 символов");
            }
            else
            {
                RemoveError("Name", "Length");
            }
            // 2. Пустое
            if (string.IsNullOrEmpty(Name))
            {
                AddError("Name", "Empty", true, "Имя не может быть не заполненным");
            }
            else
            {
                RemoveError("Name", "Empty");
            }
            // 3. Уникальность
            if (CutOperDoctList.ExistName(Name, this.ID))
            {
                AddError("Name", "unique", true, "Не уникальное имя типового операционного документа");
            }
            else
            {
                RemoveError("Name", "unique");
            }
        }

        #endregion
        
        #region Properties
        /// <summary>
        /// Название печатной формы
        /// </summary>
        #region Собственое свойство PrintReportName
        /// <summary>
		/// Собственное свойство PrintReportName
		/// </summary>
		[RSavedProperty("", "PrintReportName")]
        public String PrintReportName
        {
            get
            {
                // CheckLoad runs before the field is read, as in the other saved properties.
                CheckLoad();
                return _printReportName;
            }
			// Raises both the property's own notification and "Changed".
			set
            {
                _printReportName = value;
				NotifyPropertyChanged("PrintReportName");
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion
		#region Собственое свойство DocCode
        /// <summary>
		/// Собственное свойство DocCode
		/// </summary>
        public string DocCode
        {
            get
            {
                CheckLoad();
                return _DocCode;
            }
			// Unlike PrintReportName, this setter raises only "DocCode" and not "Changed".
			// VirtLoad fills it from column T61FHCD.
			set
            {
                _DocCode = value;
				NotifyPropertyChanged("DocCode");

                
            }
        }
        #endregion

        

        /// <summary>
        /// Имя датасета
        /// </summary>
        internal CydaLixReport AnalyticalSignReport 
        {
            // Fetches the report only when nothing is cached, the name is not blank, and the
            // indexer value for "AnalyticalSignReport" is empty. A fetch failure is not thrown: it
            // is stored as an error with the exception message, and null is returned.
            get
            {
                if (_analyticalSignReport == null && !String.IsNullOrWhiteSpace(AnalyticalSignReportName))
                {
                    // This if has no braces, so it governs the whole try/catch below.
                    if (String.IsNullOrEmpty(this["AnalyticalSignReport"]))
                        try
                        {
                            _analyticalSignReport = CydaLixReport.GetReport(AnalyticalSignReportName);
                            RemoveError("AnalyticalSignReport", "Error");
                        }
                        catch (Exception e)
                        {
                            AddError("AnalyticalSignReport", "Error", false, e.Message);
                        }
                }
                return _analyticalSignReport;
            }
        }

        /// <summary>
        /// Имя датасета
        /// </summary>
        #region Собственое свойство AnalyticalSignReportName
        /// <summary>
		/// Собственное свойство AnalyticalSignReportName
		/// </summary>
		[RSavedPropertyAttribute("", "AnalyticalSignReportName")]
        public string AnalyticalSignReportName
        {
            get
            {
                CheckLoad();
                return _analyticalSignReportName;
            }
			set
            {
                // VirtLoad assigns through this setter, so loading a non-null report name also
                // runs the cache reset below.
                _analyticalSignReportName = value;
				NotifyPropertyChanged("AnalyticalSignReportName");

                // Changing the report name invalidates everything built from it: the cached
                // report, its error and the merged variable list. The cached reports, base
                // variables and variable lists are all cleared.
                RemoveError("AnalyticalSignReport", "Error");
                _analyticalSignReport = null;
                _report = null;
                _baseVariableCollection = null;
                _availableVariables = null;
                NotifyPropertyChanged("AnalyticalSignReport");
                _availableVariableCollection = null;
                NotifyPropertyChanged("AvailableVariableCollectionCollection");
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion
        #region Свойство Report

        /// <summary>
        /// Класс, который отвечает за кэширование и получение данных, на основе запросов,
        /// </summary>
        internal CydaLixReport Report
        {
            // Fetches the same report as AnalyticalSignReport but keeps it in its own field. Here
            // an exception from GetReport reaches the caller, for example through
            // BaseVariableCollection.
            get
            {
                if (_report == null && !String.IsNullOrWhiteSpace(AnalyticalSignReportName))
                {
                    _report = CydaLixReport.GetReport(AnalyticalSignReportName);
                }
                return _report;
            }
        }
        #endregion
        
        #region Свойство BaseVariableCollection


        /// <summary>
        /// Колекция переменных, главного запроса
        /// </summary>
        public RVariableDescriptionCollection BaseVariableCollection
        {
            get
            {
                // Stays null while no report name is set. Everything built from it
                // (AvailableVariableCollection, AvailableVariables, AvailableObjectIdCollection)
                // is then null too.
                if (_baseVariableCollection == null && Report != null)
                {
                    _baseVariableCollection = new RVariableDescriptionCollection(Report);
                }
                return _baseVariableCollection;
            }
        }
        #endregion
        // Описания переменных, доступных для использования в дереве проводки
        #region Свойство availableVariableCollection
        public RVariableDescriptionCollection AvailableVariableCollection
        {
            get
            {
                // Merge order is base variables, then sums, then accounts, then permanent signs.
                // The result is built once and afterwards changed only by the sum collection
                // handler.
                if (_availableVariableCollection == null && BaseVariableCollection != null)
                {
                    _availableVariableCollection = new RVariableDescriptionCollection();
                    _availableVariableCollection.AddRange(BaseVariableCollection);
                    // Суммы
                    _availableVariableCollection.AddRange(SummCollection);
                    // Лицевые счета
                    _availableVariableCollection.AddRange(AccountCollection);
                    // постоянные признаки

                    _availableVariableCollection.AddRange(PermanentSignList.PermanentList);
                }
                return _availableVariableCollection;
            }
        }
        #endregion
        #region Свойство availableVariables
        public ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // Copies the merged collection into an ObservableCollection. New sums are later
                // added to both lists by _summCollection_CollectionChanged.
                if (_availableVariables == null && AvailableVariableCollection != null)
                {
                    _availableVariables = new ObservableCollection<IVariableDescription>();
                    foreach (var fAvailableVariableCollection in AvailableVariableCollection)
                    {
                        _availableVariables.Add(fAvailableVariableCollection);

                    }

                }
                return _availableVariables;
            }
        }
        #endregion
        #region Свойство availableObjects
        public ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                // FinItemCollection creates itself on read and so is never null here. The test
                // therefore reduces to "not built yet, or the financing items changed". Clear and
                // refill reuse the same instance, which the condition tree was given in
                // ConditionTree.
                if ((_availableObjects == null && FinItemCollection != null) || _wireCollectionChanged)
                {
                    if (_availableObjects == null)
                    {
                        _availableObjects = new ObservableCollection<IBDObjectReference>();
                    }
                    _availableObjects.Clear();
                    foreach (var fWire in FinItemCollection)
                    {
                        _availableObjects.Add(fWire);

                    }
                    _wireCollectionChanged = false;
                }
                return _availableObjects;
            }
        }
        #endregion

        
        #region Собственое свойство FinItemCollection
        /// <summary>
        /// Собственное свойство FinItemCollection
        /// </summary>
        public QUARATOR.Financial.OperationDocuments.RFinancingItemCollection FinItemCollection
        {
            get
            {
                // The change handler is attached only here, once, when the collection is created
                // with this document as owner.
                if (_finItemCollection == null)
                {
                    _finItemCollection = new QUARATOR.Financial.OperationDocuments.RFinancingItemCollection(this);
                    _finItemCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(WireCollection_CollectionChanged);
                }
                return _finItemCollection;
            }
        }
        #endregion

        /// <summary>
        /// Only marks the flag; the rebuild waits until AvailableObjects is next read.
        /// </summary>
        private void WireCollection_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            _wireCollectionChanged = true;
        }


        /// <summary>
        /// Коллекция лицевых счетов ТОД.
        /// </summary>
        #region Собственое свойство AccountCollection
        /// <summary>
		/// Собственное свойство AccountCollection
		/// </summary>
		public QUARATOR.Financial.OperationDocuments.RFinAccountCollection AccountCollection
        {
            get
            {
                if (_accountCollection == null)
                {
                    // Created with this document as owner and filled by its own constructor.
                    // SetNodes clears and refills it from XML.
                    _accountCollection = new QUARATOR.Financial.OperationDocuments.RFinAccountCollection(this);
                }
                return _accountCollection;
            }
        }
        #endregion
        /// <summary>
        /// Коллекция сумм ТОД.
        /// </summary>
        #region Собственое свойство SummCollection
        /// <summary>
		/// Собственное свойство SummCollection
		/// </summary>
		public QUARATOR.Financial.OperationDocuments.RFinSummCollection SummCollection
        {
            get
            {
                if (_summCollection == null)
                {
                    _summCollection = new QUARATOR.Financial.OperationDocuments.RFinSummCollection(this);
                    // Change tracking is attached only if the document is editable when the
                    // collection is first created. That covers the collection itself and each sum
                    // already in it.
                    if (ForEdit)
                    {
                        _summCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(_summCollection_CollectionChanged);
                        foreach (var fRFinSum in _summCollection)
                        {
                            fRFinSum.PropertyChanged += new PropertyChangedEventHandler(summ_PropertyChanged);
                        }
                    }
                }
                return _summCollection;
            }
        }

        void summ_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
            }
            else if (e.PropertyName == "Comment")
            {
            }
        }
        /// <summary>
        /// Each added sum becomes a new variable holding the sum's name, its comment and the domain
        /// from RDomainPull.GetDomain(24L). The variable goes into both variable lists, but only
        /// once the merged collection exists. Removed sums are taken out of
        /// AvailableVariableCollection. Finally, every sum's formula and currency trees are told to
        /// reset their available variables so that they see the change.
        /// </summary>
        void _summCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var fChangedItem in e.NewItems)
                {
                    var fChangedSumm = fChangedItem as QUARATOR.Financial.OperationDocuments.RFinSumm;
                    var newvariable = new RVariableDescription(fChangedSumm.Name, fChangedSumm.Comment, RDomainPull.GetDomain(24L));
                    if (AvailableVariableCollection != null)
                    {
                        AvailableVariableCollection.Add(newvariable);
                        AvailableVariables.Add(newvariable);
                    }


                }
            }
            if (e.OldItems != null)
            {
                foreach (var fChangedItem in e.OldItems)
                {
                    var fChangedSumm = fChangedItem as QUARATOR.Financial.OperationDocuments.RFinSumm;
                    if (fChangedSumm != null && AvailableVariableCollection != null)
                    {
                        AvailableVariableCollection.Remove(fChangedSumm);
                    }
                }
            }
            // Runs on every change, including when items were only added.
            foreach (QUARATOR.Financial.OperationDocuments.RFinSumm fRFinSum in SummCollection)
            {
                (fRFinSum.FormulTree.ConditionTree as RConditionTree).ResetAvailableVariables();
                (fRFinSum.CurrencyTree.ConditionTree as RConditionTree).ResetAvailableVariables();
            }

        }
        #endregion
        #region Свойство AssignmentCollection
        /// <summary>
        /// Коллекция параметров ТОПОД сгруппированных по исполнениям операций.
        /// </summary>
        public IAssignmentCollection AssignmentCollection
        {
            get
            {
                // Loaded with the document's ID at first access and cached. A new document's ID is
                // 0 until VirtSave assigns one.
                if (_assignmentCollection == null)
                {
                    _assignmentCollection = new RAssignmentCollection();
                    _assignmentCollection.Load(ID);
                }
                return _assignmentCollection;
            }
        }
        #endregion

        #region Свойство TreeId
        /// <summary>
        /// Собственное свойство TreeId
        /// </summary>
        [RSavedProperty("", "TreeId")]
        public decimal TreeId
        {
            get
            {
                return _treeId;
            }

            // A zero value adds the "0" error. Any other value removes all errors under "TreeId".
            // VirtLoad calls this setter only when T61Tree is not null, and VirtSave calls it with
            // the saved tree's ID.
            set
            {
                _treeId = value;
                if (_treeId == 0)
                {
                    AddError("TreeId", "0", true, "Не установлено дерево выбора проводок!");
                }
                else
                {
                    RemoveError("TreeId");
                }
                NotifyPropertyChanged("TreeId");
                NotifyPropertyChanged("Changed");
            }
        }
        #endregion

        #region Свойство conditionTree
        /// <summary>
        /// Copies the document's name, a fixed comment, its ID and its TypeID onto the tree. It is
        /// called each time ConditionTree creates the tree.
        /// </summary>
        private void madeTree()
        {
            _conditionTree.Name = Name;
            _conditionTree.Comment = "Выбор проводки в схеме разложения";
            _conditionTree.SourceID = this.ID;
            _conditionTree.SourceType = this.TypeID;
        }

        

        public IConditionTree ConditionTree
        {
            get
            {
                // The tree is built from TreeId, with "TreeId == 0" passed alongside it, plus
                // AvailableVariables, AvailableObjects and the object-count bounds. A tree read
                // from XML by LoadFromXmlNode is already set, so none of this construction runs
                // for it.
                if (_conditionTree == null)
                {
                    _conditionTree = new QUARATOR.Financial.OperationDocuments.RFinItemTree(this, null, TreeId, TreeId == 0, AvailableVariables, MaxObjectCount, MinObjectCount);
                    _conditionTree.AvailableObjects = AvailableObjects;
                    _conditionTree.ForEdit = true;
                    // If a stored tree fails to load, the error is shown and the tree is switched
                    // to New with ID 0. For example, TreeId 57 with a broken stored tree gives a
                    // new tree, and after VirtSave TreeId takes that tree's new ID.
                    if (!_conditionTree.New)
                    {
                        try
                        {
                            _conditionTree.Load();
                        }
                        catch (System.Exception e)
                        {
                            REnvironment.Current.ShowExceptionMessage(e);
                            _conditionTree.New = true;
                            _conditionTree.ID = 0;
                        }
                    }
                    madeTree();
                    NotifyPropertyChanged("ConditionTree");
                }
                return _conditionTree;
            }
        }

        #endregion
        #region Свойство MaxObjectCount
        /// <summary>
        /// Always null. It is passed to the tree as the maximum object count.
        /// </summary>
        public int? MaxObjectCount
        {
            get
            {
               
                    return null;
            }
        }
        #endregion
        #region Свойство MinObjectCount
        /// <summary>
        /// Always 0. It is passed to the tree as the minimum object count.
        /// </summary>
        public int MinObjectCount
        {
            get
            {
                return 0;
            }
        }
        #endregion
        #region Свойство availableFunctions
        /// <summary>
        /// Returns the shared list from RBaseFunction, so it is the same for every document.
        /// </summary>
        public ICollection<IFunctionDescription> AvailableFunctions
        {
            get
            {
                return RBaseFunction.AllFunctionList;
            }
        }
        #endregion

        public List<IVariableDescription> AvailableObjectIdCollection 
        {
            get
            {
                // Built once from the merged variables. It keeps those whose domain is comparable
                // with RDomainPull.GetDomain(20L) and whose domain ID is not 1. It is null while
                // there is no report.
                if (AvailableVariableCollection != null && _availableObjectIDCollection == null)
                {
                    _availableObjectIDCollection = new List<IVariableDescription>();
                    foreach (var variableItem in AvailableVariableCollection)
                    {
                        if (variableItem.Domain.IsComparableWith(RDomainPull.GetDomain(20L)) &&
                            variableItem.Domain.ID!=1)
                        {
                            _availableObjectIDCollection.Add(variableItem);
                        }
                    }
                }
                return _availableObjectIDCollection;
            }
        }

        /// <summary>
        /// Кэшироание при построении дерева анализатора
        /// </summary>
        private List<IObject> CachSymbolCollectionForTree
        {
            get
            {
                if (_cachSymbolCollection == null)
                {
                    _cachSymbolCollection = new List<IObject>();
                }
                return _cachSymbolCollection;
            }
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Goes through a new RTypicalOperationDocumentManager. For ID 0 that manager returns its
        /// Empty object, and otherwise it asks RBusinessObjectFactory for the object.
        /// </summary>
        public static ITypicalOperationDocument GetTypicalOperationDocument(decimal nIDTP)
        {
            ITypicalOperationDocument retval =
                new RTypicalOperationDocumentManager().GetTypicalOperationDocument(nIDTP);
            return retval;
        }
        #endregion

        #region Constructors and Destructors
        
        /// <summary>
        /// Инициализация объекта
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        public RTypicalOperationDocument(decimal id) : base(id)
        {
            
        }
        /// <summary>
        /// Only this constructor subscribes to the document's own PropertyChanged, so only
        /// instances built through it recheck the name on every Name change. The loaded flag is
        /// stored in _IsLoad.
        /// </summary>
        internal RTypicalOperationDocument(decimal id, String name, bool loaded)
            : base(id, name)
        {
            TypeID = 703;
            _IsLoad = loaded;
            PropertyChanged += new PropertyChangedEventHandler(RTypicalOperationDocument_PropertyChanged);
        }

        void RTypicalOperationDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                TestName();
            }
        }

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public RTypicalOperationDocument()
        {
        }
        /// <summary>
        /// Sets the same type number through SetTypeID that the internal constructor assigns to
        /// TypeID.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID((RObjectStandardTypes)(decimal)703);
        }

        public static ITypicalOperationDocument Empty 
        {
            get
            {
                // Built through the internal constructor with ID 0 and loaded set to true.
                return m_Empty ?? (m_Empty = new RTypicalOperationDocument(0,"<Нет>",true));
            }
        }
        #endregion
        #region Override
        public override bool NeedToSave
        {
            get
            {
                bool conditionTreeChanged = false;
                // Reading ConditionTree builds and, if it is stored, loads the tree on the first
                // check. All five flags are read into locals before being combined, so each part
                // is always evaluated.
                conditionTreeChanged = ConditionTree.NeedToSave;
                bool accountCollectionChanged = AccountCollection.Changed;
                bool summChanged = SummCollection.Changed;
                bool finItemChanged = FinItemCollection.Changed;
                return (base.NeedToSave || conditionTreeChanged || accountCollectionChanged || summChanged || finItemChanged);
            }
        }
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Deleted is set before the same adapter used by VirtSave is executed.
            Deleted = true;
            SaveRTypicalOperationDocumentAdapter adapter = new SaveRTypicalOperationDocumentAdapter(this);
            adapter.Execute(pConnection);
        }

        #region VirtLoad
        /// <summary>
        /// Считывает данные об объекте из базы данных
        /// </summary>
        /// <param name="reader">Открытое подключение к базе данных</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            base.VirtLoad(reader);
            object analyticalSignReport = reader["t61arep"];
            // Each column is applied only when it is not DBNull, so a null column keeps the
            // current value. AnalyticalSignReportName and TreeId go through their setters, with
            // the cache reset and validation those setters perform.
            if (analyticalSignReport != DBNull.Value)
            {
                AnalyticalSignReportName = Convert.ToString(analyticalSignReport);
            }
            object printReport = reader["T61DCFC"];
            if (printReport != DBNull.Value)
            {
                PrintReportName = Convert.ToString(printReport);
            }
            object cashFlgas = reader["t61cash"];
            if (cashFlgas != DBNull.Value)
            {
                // Enum.TryParse writes straight into _cashFlags. On an unparsable value it sets
                // _cashFlags to default(RCashFlags) instead of throwing.
                Enum.TryParse<RCashFlags>(cashFlgas.ToString(), out _cashFlags);
            }
            object defSsv = reader["t61kssv"];
            if (defSsv != DBNull.Value)
            {
                DefaultCashSymbol = Convert.ToString(defSsv);
            }

            object treeID = reader["T61Tree"];
            if (treeID != DBNull.Value)
            {
                TreeId = Convert.ToDecimal(treeID);
            }
			
			object docCode = reader["T61FHCD"];
            if (docCode != DBNull.Value)
            {
                DocCode = Convert.ToString(docCode);
            }
            // Only editable instances are passed to SavedPropColl.SetDinProp.
            if (this.ForEdit)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        
        #endregion

        #region VirtSave
        /// <summary>
        /// Сохраняет текущие данные класса в базе данных
        /// </summary>
        /// <param name="pConnection">Открытое подключение к базе данных</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // A new document first takes its ID from CutOperDoctList, so the children and the tree
            // are saved after that ID is known. The order is accounts, sums, financing items, the
            // tree, and then the document row.
            if (New)
            {
                ID = CutOperDoctList.GetNextId();
            }
            // условия подчиненных сущностей                      
            AccountCollection.Save(pConnection);
            SummCollection.Save(pConnection);
            FinItemCollection.Save(pConnection);
            (ConditionTree as RConditionTree).SourceID = ID;
            // SourceID is set again just before saving because madeTree may have copied the ID
            // while it was still 0. TreeId then takes the saved tree's ID, so the adapter writes
            // it with the document row.
            ConditionTree.Save(pConnection);
            TreeId = ConditionTree.ID;

            // сохр. собственно класса
            SaveRTypicalOperationDocumentAdapter adapter = new SaveRTypicalOperationDocumentAdapter(this);
            adapter.Execute(pConnection);
        }
        #endregion
        #region Xml
        public override void LoadFromXmlNode(XmlNode root)
        {
            base.LoadFromXmlNode(root);
            // Only the document's own tree, a child of root, is read; the trees of its accounts
            // lie deeper. Financing items must already be loaded, because the references are
            // taken from the current FinItemCollection.
            XmlNode NodeCondition = root.SelectSingleNode("ConditionTree");
            if (NodeCondition != null)
            {
                // The tree receives a separate snapshot of the current financing items, not the
                // live AvailableObjects list.
                ICollection<IBDObjectReference> refCollection = new Collection<IBDObjectReference>();
                //Заполняем коллекцию Ссылок на объекты 
                foreach (var fFItem in FinItemCollection)
                {
                    refCollection.Add(fFItem);
                }
                // Assigning the field directly skips the ConditionTree getter, so madeTree,
                // loading and the AvailableObjects link are not applied to this tree.
                _conditionTree = new QUARATOR.Financial.OperationDocuments.RFinItemTree(NodeCondition, true, refCollection);

            }

        }
        

        #region Load from xml node
        protected override void SetSpecialAttribute(string name, string typeName, string value)
        {
            // The type name is tested before the attribute name. An attribute of type RCashFlags
            // is therefore parsed as flags whatever it is called, and Enum.Parse throws on an
            // unknown value.
            if (typeName == "RCashFlags")
            {
                CashFlags = (RCashFlags)Enum.Parse(typeof(RCashFlags), value);
            }
            else if (name == "NumberTemplate")
            {
                NumberTemplate = new RTemplate(value);
            }
            else
            {
                // Any attribute the base class passes here that is neither RCashFlags-typed nor
                // NumberTemplate stops the XML load with an exception.
                throw new System.Exception(string.Format("Встретился незнакомый атрибут  {0} тип {1}с ", name, typeName));
            }
        }

        /// <summary>
        /// Each recognised node clears its collection and rebuilds it from the child nodes, with
        /// this document as owner of every item. Other node names are ignored. Adding to
        /// FinItemCollection sets _wireCollectionChanged, and adding to SummCollection runs its
        /// handler if that handler was attached.
        /// </summary>
        protected override void SetNodes(XmlNode Node)
        {
            if (Node.Name == "AccountCollection")
            {
                AccountCollection.Clear();
                foreach (XmlNode childNode in Node.ChildNodes)
                {
                    QUARATOR.Financial.OperationDocuments.RFinAccount account = new QUARATOR.Financial.OperationDocuments.RFinAccount(this);
                    account.LoadFromXmlNode(childNode);
                    AccountCollection.Add(account);
                }
            }
            else if (Node.Name == "SummCollection")
            {
                SummCollection.Clear();
                foreach (XmlNode childNode in Node.ChildNodes)
                {
                    QUARATOR.Financial.OperationDocuments.RFinSumm summ = new QUARATOR.Financial.OperationDocuments.RFinSumm(this);
                    summ.LoadFromXmlNode(childNode);
                    SummCollection.Add(summ);
                }
            }
            else if (Node.Name == "FItemCollection")
            {
                FinItemCollection.Clear();
                foreach (XmlNode childNode in Node.ChildNodes)
                {
                    QUARATOR.Financial.OperationDocuments.RFinancingItem fItem = new QUARATOR.Financial.OperationDocuments.RFinancingItem(this);
                    fItem.LoadFromXmlNode(childNode);
                    FinItemCollection.Add(fItem);                    
                }
            }
        }
        #endregion

        #region ToXml
        public static string ToXml(decimal ID, IRSaveProvider pConnection = null)
        {
            String cmdText;
            Object parID;
            String retval = String.Empty;
            // The XML is produced in the database by financialshema.OperationDocXML, with the ID
            // bound as :ID.
            cmdText = @"select financialshema.OperationDocXML(:ID) as xml from dual";
            parID = ID;
            Boolean needRelease = false;

            // A provider is borrowed from the pool only when none is passed in, and only such a
            // borrowed provider is released in the finally block.
            if (pConnection == null)
            {
                pConnection = REnvironment.Current.SaveProviderPool.GetProvider();
                needRelease = true;
            }
            RBaseCommand command = new RBaseCommand(cmdText);
            command.Parameters.Add("ID", parID);
            // A provider taken from the pool here is released even if the query or read throws.
            try
            {
                using (IDataReader dr = pConnection.ExecuteReader(command.SQL, command.Parameters))
                {
                    // Only the first column of the first row is returned. A query with no row is
                    // reported as a missing document.
                    if (dr.Read())
                    {
                        retval = Convert.ToString(dr[0]);
                    }
                    else
                    {
                        throw new System.Exception("Не найден операционный документ  c id=" + ID);
                    }
                }
            }
            finally
            {
                if (needRelease)
                {
                    REnvironment.Current.SaveProviderPool.ReleaseProvider(pConnection);
                }
            }
            return retval;
        }

        /// <summary>
        /// Показать ТОД в формате xml
        /// </summary>
        /// <returns></returns>
        public string ToXml()
        {
            // No provider is passed, so the static overload borrows one from the pool and releases
            // it.
            String retval = String.Empty;
            retval = RTypicalOperationDocument.ToXml(ID);

            return retval;
        }
        #endregion
        #endregion
        #region Валидация

        /// <summary>
        /// Financing items and accounts are validated first, then the document's own name through
        /// TestName.
        /// </summary>
        public override void ValidateProp()
        {
            foreach (var finitem in FinItemCollection)
            {
                finitem.ValidateProp();
            }
            foreach (var acHold in AccountCollection)
            {
                acHold.ValidateProp();
            }

            TestName();
        }
        #endregion
        #endregion        
       
    }
}
