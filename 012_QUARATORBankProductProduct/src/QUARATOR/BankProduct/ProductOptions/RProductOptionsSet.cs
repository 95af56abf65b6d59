/*
 * A persisted set of product option corrections, loaded from M40 by ID and saved through the
 * Product.Save_ProductCorrectionSet service. Everything about its options is derived lazily from
 * AgreementCode: Product, then OptionsAttributes from the product's BANKPRODUCT_OPTIONS metadata,
 * then the term and currency attributes, then UsedOptions. UsedOptions is built by crossing every
 * other option attribute with every currency and every value. Options that already have stored M42
 * items go to UsedOptions, and the rest go to AvaiableOptions. Setting AgreementCode drops these
 * caches. Saving writes the header first, then every used option. RProductOptionsItemCollection
 * loads the stored M42 rows for the set and filters them by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using QUARATOR.Collection;
using QUARATOR.Business.Core.BDEProvider;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.BankProduct.ProductOptions
{
    /// <summary>
    /// Pairs column M40STAT with ApplicationStateID, the same column VirtLoad reads into that
    /// property.
    /// </summary>
    [RSavedClassProperty("M40STAT", "ApplicationStateID")]
    public class RProductOptionsSet : RBusinessObject
    {
        #region Member
        private String _correctionSetDescription;
        private Decimal agreementCode = 0;
        /// <summary>
        /// New sets start with this type code until CorrectionSetType is set or loaded from
        /// M40CSTP.
        /// </summary>
        private decimal _correctionSetType = 231;
        /// <summary>
        /// Both dates default to the moment the object is created until they are set or loaded.
        /// </summary>
        private DateTime _initialDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;      
        private List<IAttribute> _optionsAttributes = null;//значения атрибутов, из набора доп инф
        private IAttribute _agreeTermAttr = null;//срок договора
        private IAttribute _agreeCurrencyAttr = null;//валюта договора

        /// <summary>
        /// Loaded from M42 once, on first access, using the set ID current at that time.
        /// </summary>
        private RProductOptionsItemCollection _itemCollection = null;//коллекция доступных атрибутов
        /// <summary>
        /// Filled only as a side effect of building UsedOptions, through SetCollection.
        /// </summary>
        private List<RProductOption> _avaiableOptions = null;//коллекция доступных атрибутов
        private ObservableCollection<RProductOption> _usedOptions = null;//коллекция используемых атрибутов
        private RProductBase _product = null;
        #endregion

        #region Свойства

        [RSavedProperty("", "Name")]
        public String Name
        {
            get
            {
                CheckLoad();
                return base.Name; ;
            }
            set
            {
                base.Name = value;
                NotifyPropertyChanged(() => this.Name);
            }
        }

        [RSavedProperty("", "CorrectionSetDescription")]
        public String CorrectionSetDescription
        {
            get
            {
                CheckLoad();
                return _correctionSetDescription;
            }
            set
            {
                _correctionSetDescription = value;
                NotifyPropertyChanged(() => this.CorrectionSetDescription);
            }
        }

        [RSavedProperty("", "AgreementCode")]
        public decimal AgreementCode
        {
            get
            {
                CheckLoad();
                return agreementCode;
            }
            set
            {
                agreementCode = value;
                NotifyPropertyChanged(() => this.AgreementCode);
                // The product and its options depend on the agreement code, so the cached values
                // are dropped and rebuilt on next read.
                _product = null;
                _optionsAttributes = null;
                _agreeTermAttr = null;
                _agreeCurrencyAttr = null;
                _usedOptions = null;
                _avaiableOptions = null;
                // The M42 item collection is not cleared here, because it is keyed by the set ID
                // and not by the agreement code.
                NotifyPropertyChanged(() => this.Product);
            }
        }

        [RSavedProperty("", "CorrectionSetType")]
        public decimal CorrectionSetType
        {
            get
            {
                CheckLoad();
                return _correctionSetType;
            }
            set
            {
                _correctionSetType = value;
                NotifyPropertyChanged(() => this.CorrectionSetType);
            }
        }

        [RSavedProperty("", "InitialDate")]
        public DateTime InitialDate
        {
            get
            {
                CheckLoad();
                return _initialDate;
            }
            set
            {
                _initialDate = value;
                NotifyPropertyChanged(() => this.InitialDate);
            }
        }
        
        [RSavedProperty("", "EndDate")]
        public DateTime EndDate
        {
            get
            {
                CheckLoad();
                return _endDate;
            }
            set
            {
                _endDate = value;
                NotifyPropertyChanged(() => this.EndDate);
            }
        }

        /// <summary>
        /// Коллекция других атрибутов, например срок действия, валюта договора и т.д.
        /// </summary>
        public List<IAttribute> OptionsAttributes
        {
            get
            {

                // Without a product (AgreementCode not above zero) the list stays null and the
                // lookup is retried on the next read.
                if (_optionsAttributes == null && this.Product != null)
                {
                    // getOptions receives the product's MetaDataID as its agreementCode argument.
                    _optionsAttributes = getOptions(this.Product.MetaDataID);
                }
                return _optionsAttributes;
            }
            set
            {
                _optionsAttributes = value;
            }
        }

        /// <summary>
        /// Creates a structure object in New mode for the given ID and returns the child attributes
        /// of its BANKPRODUCT_OPTIONS attribute. The result is an empty list, not null, when that
        /// attribute is absent.
        /// </summary>
        private List<IAttribute> getOptions(long agreementCode)
        {
            List<IAttribute> _returnAttributeList = new List<IAttribute>();

            RStructureBaseObject _workStructureBase = new RStructureBaseObject(agreementCode, ObjectUsingMode.New);
            _workStructureBase.New = true;

            IAttributeValue _attrValue;
            if (_workStructureBase.TryGetValue(AttributeSystemName.BANKPRODUCT_OPTIONS, out _attrValue))
            {
                foreach (IAttribute _tempAttribute in _attrValue.Attribute.ChildrenAttributes)
                {
                    _returnAttributeList.Add(_tempAttribute);
                }
            }
            return _returnAttributeList;
        }
        /// <summary>
        /// Срок договора
        /// </summary>
        public IAttribute AgreeTermAttr
        {
            get
            {
                if (_agreeTermAttr == null)
                    if (OptionsAttributes != null)
                    {
                        // The attribute is cached only when exactly one has this ShortName. Zero
                        // or several matches leave it null, and the search runs again on the next
                        // read.
                        List<object> lst = OptionsAttributes.Find("ShortName", "AgreeTerm");
                        if (lst.Count == 1)
                            _agreeTermAttr = lst[0] as IAttribute;
                    }
                return _agreeTermAttr;
            }
        }
        /// <summary>
        /// Валюта договора
        /// </summary>
        public IAttribute AgreeCurrencyAttr
        {
            get
            {
                if (_agreeCurrencyAttr == null)
                {
                    // Same exactly-one rule as AgreeTermAttr, applied to the AgreeCurrency short
                    // name.
                    List<object> lst = OptionsAttributes.Find("ShortName", "AgreeCurrency");
                    if (lst.Count == 1)
                        _agreeCurrencyAttr = lst[0] as IAttribute;
                }
                return _agreeCurrencyAttr;
            }
        }
        /// <summary>
        /// коллекция полей выбранных  
        /// </summary>
        internal RProductOptionsItemCollection ItemCollection
        {
            get
            {
                // The first read runs the M42 query for the current ID; a later change of ID does
                // not reload it.
                if (_itemCollection == null)
                {
                    _itemCollection = new RProductOptionsItemCollection(this);
                }
                return _itemCollection;
            }
        }

        public List<RProductOption> AllOptions
        {
            get
            {
                // Returns a new list on each call, with used options first, so changes to it do
                // not affect the set.
                List<RProductOption> list = new List<RProductOption>();
                if (this.UsedOptions != null)
                    list.AddRange(this.UsedOptions);
                if (this.AvaiableOptions != null)
                    list.AddRange(this.AvaiableOptions);
                return list;
            }
        }
        /// <summary>
        /// коллекция доступных атрибутов
        /// </summary>
        public List<RProductOption> AvaiableOptions
        {
            get
            {
                // UsedOptions is read first because building it is what fills _avaiableOptions.
                // The result can still be null when every option had stored items.
                ObservableCollection<RProductOption> tt = UsedOptions;
                if (tt != null)
                    return _avaiableOptions;
                return null;
            }
        }

        /// <summary>
        /// коллекция выбранных атрибутов
        /// </summary>
        public ObservableCollection<RProductOption> UsedOptions
        {
            get
            {
                // Built once; while OptionsAttributes is null (no product yet) it stays null and
                // building is retried.
                if (_usedOptions == null)
                {
                    if (this.OptionsAttributes != null)
                    {
                        _usedOptions = new ObservableCollection<RProductOption>();

                        foreach (IAttribute attr in OptionsAttributes)
                        {

                            // Term, product and currency attributes are the dimensions of each
                            // option, so they never become options themselves.
                            if (attr.ShortName != "AgreeTerm" && attr.ShortName != "BankProduct" && attr.ShortName != "AgreeCurrency")
                            {
                                List<INamedValue> localCyrrencyList = new List<INamedValue>();
                                // With no currency attribute or no currency values, the product's
                                // own currency is the single currency used.
                                if (this.AgreeCurrencyAttr == null || this.AgreeCurrencyAttr.PossibleValues == null)
                                {
                                    localCyrrencyList.Add(new NamedValue(this.Product.Currency.ID, this.Product.Currency.ShortName));
                                }
                                else
                                    localCyrrencyList.AddRange(this.AgreeCurrencyAttr.PossibleValues);

                                foreach (INamedValue curr in localCyrrencyList)
                                {
                                    if (curr.Value != null)
                                    {
                                        // The currency value's text is parsed as Int16, so text
                                        // that is not numeric or lies outside that range throws.
                                        int locCurrValue = Int16.Parse(curr.Value.ToString());

                                        // One option is made per non-null possible value. Boolean
                                        // attributes without a value list get a True and a False
                                        // option, and any other attribute gets one option with the
                                        // value " ". Example: values A and B across two currencies
                                        // give four options.
                                        if (attr.HasPossibleValues)
                                        {
                                            foreach (INamedValue t_val in attr.PossibleValues)
                                            {
                                                if (t_val.Value != null)
                                                {
                                                    RProductOption retOption = new RProductOption(this, attr, locCurrValue, t_val);
                                                    SetCollection(retOption);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (attr.Domain.IsBoolean)
                                            {
                                                RProductOption trueOption = new RProductOption(this, attr, locCurrValue, new NamedValue( "True", "True"));
                                                SetCollection(trueOption);
                                                RProductOption falseOption = new RProductOption(this, attr, locCurrValue, new NamedValue( "False", "False"));
                                                SetCollection(falseOption);
                                            }
                                            else
                                            {
                                                RProductOption locOption = new RProductOption(this, attr, locCurrValue, new NamedValue(" ", " "));
                                                SetCollection(locOption);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return _usedOptions;
            }
        }        

        /// <summary>
        /// Routes an option by whether its constructor found stored items: with items it goes to
        /// UsedOptions, and without them it goes to the available list, which is created on demand.
        /// </summary>
        private void SetCollection(RProductOption option)
        {
            if (option.ItemCollection != null)
            {
                _usedOptions.Add(option);
            }
            else
            {
                if (_avaiableOptions==null)
                    _avaiableOptions = new List<RProductOption>();
                _avaiableOptions.Add(option);
            }
        }
        
		
		/// <summary>
        /// Продукт, в котором используется корректный набор
        /// </summary>
        public RProductBase Product
        {
            get
            {
                // The product is created only for a positive AgreementCode and is then kept until
                // AgreementCode is set again.
                CheckLoad();
                if (_product == null)
                    if (AgreementCode > 0)
                        _product = new RProductBase(AgreementCode);
                return _product;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Создать новый набор скорректированных опций
        /// </summary>
        public RProductOptionsSet(decimal? id)
        {

            // A null id marks a new, unsaved set. Any other id marks an existing one that is read
            // from M40 on load.
            SetTypeID((RObjectStandardTypes)RObjectStandardTypes.ProductOptionsSet);

            if (id != null)
            {
                SetID((decimal)id);
                this.New = false;
            }
            else
            {
                this.New = true;
            }
        }
        #endregion

        #region загрузка

        #region Load
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

            // Loads the single M40 row for this ID; no row raises RObjectNotFoundException.
            RBaseCommand _workCommand = new RBaseCommand(sSQL);
            _workCommand.Parameters.Add("ID", this.ID);
            using (IDataReader reader = pConnection.ExecuteReader(_workCommand.SQL, _workCommand.Parameters))
            {
                if (reader.Read())
                    this.Load(reader);
                else
                    throw new RObjectNotFoundException(0);
            }
        }
        #endregion
        #endregion

        #region удаление
        /// <summary>
        /// Удалить объект 
        /// </summary>
        /// <param name="provider"></param>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion is a save with the Deleted flag set, which the adapter passes on to the
            // service.
            this.Deleted = true;
            this.VirtSave(provider);
        }
        #endregion

        #region сохранение 
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The header is written only when the base object reports changes. The service returns
            // the ID through the InputOutput CorrectionSetId, so the set's ID is in place before
            // the options are saved.
            bool tNeed = base.NeedToSave;
            if (tNeed)
            {
                SaveProductOptionsAdapter command = new SaveProductOptionsAdapter(this, this.ApplicationStateID);
                command.Execute(pConnection);
                this.ID = command.CorrectionSetId;

                this.New = false;
            }
            // Used options are saved even when the header is unchanged; this read builds
            // UsedOptions if it was not built yet.
            if(UsedOptions!=null)
            foreach (RProductOption item in UsedOptions)
            {
                item.Save(pConnection);
            }
        }



        #endregion

        #region Load

        protected override void VirtLoad(IDataRecord row)
        {
            // Each column is copied only when it is not DBNull, so missing values keep their
            // defaults. AgreementCode goes through its setter, which also clears the derived
            // caches.
            object _object = row["M40CSID"];
            if (_object != DBNull.Value)
            {
                this.ID = Convert.ToDecimal(_object);
            }
            _object = row["M40CSNM"];
            if (_object != DBNull.Value)
            {
                this.Name = _object.ToString();
            }
            _object = row["M40CSDC"];
            if (_object != DBNull.Value)
            {
                this.CorrectionSetDescription = _object.ToString();
            }
            _object = row["M40AGRC"];
            if (_object != DBNull.Value)
            {
                this.AgreementCode = Convert.ToDecimal(_object);
            }
            _object = row["M40CSTP"];
            if (_object != DBNull.Value)
            {
                this.CorrectionSetType = Convert.ToDecimal(_object);
            }

            _object = row["M40INDT"];
            if (_object != DBNull.Value)
            {
                this.InitialDate = Convert.ToDateTime(_object);
            }

            _object = row["M40ENDT"];
            if (_object != DBNull.Value)
            {
                this.EndDate = Convert.ToDateTime(_object);
            }
            _object = row["M40STAT"];
            if (_object != DBNull.Value)
            {
                this.ApplicationStateID =Convert.ToInt32(_object);
            }


            this.SavedPropColl.SetDinProp(this);
        }
        #endregion

        /// <summary>
        /// Produces one row per used option, in UsedOptions order, or no rows when there are no
        /// used options.
        /// </summary>
        public List<List<RCellValue>> GetOptionsData()
        {
            List<List<RCellValue>> rowList = new List<List<RCellValue>>();
            if (UsedOptions != null)
            foreach (RProductOption option in UsedOptions)
            {
                rowList.AddRange(option.GetOptionData());
            }
            return rowList;
        }
        /// <summary>
        /// Moves an available option into use. InitOption(null) gives it fresh items for every
        /// term, ignoring any stored ones, and the available list must exist for the Remove call.
        /// </summary>
        public void Add(RProductOption productOption)
        {
            productOption.InitOption(null);
            AvaiableOptions.Remove(productOption);
            UsedOptions.Add(productOption);
        }

        public override bool NeedToSave
        {
            get
            {
                // Besides the header's own changes, the set reports changes when any used option
                // has an unsaved item. The collection is locked while it is scanned, and any
                // exception during the scan is caught so the value found so far is returned.
                bool ret = base.NeedToSave;
                if (!ret)
                {
                    if (UsedOptions != null)
                        lock (UsedOptions)
                        {
                            try
                            {
                                foreach (RProductOption option in this.UsedOptions)
                                    if (option.NeedToSave)
                                    {
                                        ret = true;
                                        break;
                                    }
                            }
                            catch
                            {
                            }
                        }
                }
                return ret;
            }
        }
        #region Приватные переменные
        /// <summary>
        /// The :ID parameter is bound to the set's ID by VirtLoad.
        /// </summary>
        private static String sSQL = "Select * from M40 where m40csid=:ID";
        #endregion

        protected override long VirtGetTypeID()
        {
            return base.VirtGetTypeID();
        }

    }

    [RServiceName("Product.Save_ProductCorrectionSet", AutoAddErrorParam = true)]
    internal class SaveProductOptionsAdapter : RExecServiceAdapter
    {
        #region контроллер
        /// <summary>
        /// Sends the current ID and reads back the value the service returns, which VirtSave stores
        /// as the set's ID.
        /// </summary>
        [RServiceProperty("CorrectionSetId", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal CorrectionSetId { get; private set; }
        [RServiceProperty("CorrectionSetName")]
        public string CorrectionSetName { get; private set; }
        [RServiceProperty("CorrectionSetDescription")]
        public string CorrectionSetDescription { get; private set; }
        [RServiceProperty("AgreementCode")]
        public decimal AgreementCode { get; private set; }
        [RServiceProperty("CorrectionSetType")]
        public decimal CorrectionSetType { get; private set; }

        [RServiceProperty("InitialDate")]
        public DateTime InitialDate { get; private set; }

        [RServiceProperty("EndDate")]
        public DateTime EndDate { get; private set; }

        [RServiceProperty("StateCode")]
        public decimal StateCode { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }
        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        #endregion

        /// <summary>
        /// Takes a snapshot of the set's fields when it is created. StateCode comes from the state
        /// argument, which VirtSave passes as ApplicationStateID.
        /// </summary>
        public SaveProductOptionsAdapter(RProductOptionsSet productOption, int state)
        {
            CorrectionSetId = productOption.ID;
            CorrectionSetName = productOption.Name;
            CorrectionSetDescription = productOption.CorrectionSetDescription;
            AgreementCode = productOption.AgreementCode;
            CorrectionSetType = productOption.CorrectionSetType;
            InitialDate = productOption.InitialDate;
            EndDate = productOption.EndDate;
            StateCode = (decimal)state;
            New = productOption.New;
            Deleted = productOption.Deleted; 


        }
    }

    public class RProductOptionsItemCollection : RBaseViewObjCollection<RProductOptionsItem>
    {
        RProductOptionsSet _parentOption = null;

        public RProductOptionsItemCollection(RProductOptionsSet parentOption)
        {
            _parentOption = parentOption;
            // The constructor loads immediately, so the parent's ID must already be set.
            Load();
        }




        public void Load()
        {

            // Selects every M42 row that belongs to the parent set's ID.
            String sqlCommand = @"Select * from M42 where M42CSID=:ID ";
            RBaseCommand searchCommand = new RBaseCommand(sqlCommand);
            searchCommand.Parameters.Add("ID", _parentOption.ID);
            // The query runs on a provider taken from the environment's pool, not on the caller's
            // provider.
            IRSaveProvider _provider = REnvironment.Current.SaveProviderPool.GetProvider();
            using (IDataReader reader = _provider.ExecuteReader(searchCommand.SQL, searchCommand.Parameters))
            {
                while (reader.Read())
                {
                    RProductOptionsItem _tempOption = new RProductOptionsItem(_parentOption);
                    _tempOption.Load(reader);
                    this.Add(_tempOption);
                }
            }
        }

        /// <summary>
        /// An item matches only when all four keys agree. The currency code is truncated to int
        /// before comparing, and the value is compared as exact text. No match yields an empty
        /// list.
        /// </summary>
        internal List<RProductOptionsItem> FindItems(decimal corrID, string nam, int cur, string val)
        {
            List<RProductOptionsItem> ret = new List<RProductOptionsItem>();
            foreach(RProductOptionsItem item in this)
            {                
             if (item.AttrNam == nam && item.CorrectionSetId == corrID && (int)item.AgreeCurrencyCode == cur && item.AttributeValue == val)
                  ret.Add(item);
            }
            return ret;
        }
    }
}
