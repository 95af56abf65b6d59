namespace QUARATOR.Business.Money
{
    #region Using...

    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Serialization;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Common;
    #endregion
    
    /// <summary>
    /// Класс RExchangeRatesCollection описывает коллекцию курсов валют.
    /// </summary>
    [RReadCollection("COURSE.GetExchRates", ColID="T43RTYP", ThisOnly=true)]
    public class RExchangeRatesCollection : RObjectCollection<RExchangeRate>
    {
        #region construction...
        /// <summary>
        /// Default Ctor.
        /// </summary>
        public RExchangeRatesCollection() {}
        #endregion //construction
    }
    
    /// <summary>
    /// Класс RDepartmentExchangeRatesCollection описывает коллекцию курсов валют.
    /// </summary>
    [RReadCollection("COURSE.GetDepartmentExchRates", ColID = "T43RTYP", ThisOnly = true)]
    public class RDepartmentExchangeRatesCollection : RObjectCollection<RExchangeRate>
    {
        decimal m_IdDepartment;        
        #region construction...
        public RDepartmentExchangeRatesCollection() {}        
        public RDepartmentExchangeRatesCollection(decimal id)
        {
            this.m_IdDepartment = id;
        }
        public RDepartmentExchangeRatesCollection(IDepartment department,
            IOperationDocument document, IObject tree)
        {
            // Requires a non-null department. Document and tree may be null and then go to the
            // procedure as zero.
            this.m_IdDepartment = department.ID;
            this.Document = document;
            this.Tree = tree;
        }
        public RDepartmentExchangeRatesCollection(IEnumerable<RExchangeRate> coll)
            : base(coll) { }
        /// <summary>
        /// Sent to COURSE.GetDepartmentExchRates as the input number p_nOWID. It stays zero when
        /// the parameterless constructor is used.
        /// </summary>
        [RServicePropertyAttribute("p_nOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal IdDepartment
        {
            get { return this.m_IdDepartment;}
            set { this.m_IdDepartment = value;}
        }
        [RServicePropertyAttribute("p_nSEID")]
        decimal SEID
        {
            get
            {
                // Sent as p_nSEID. Zero stands for "no document context".
                if (this.Document == null)
                    return new decimal(0);
                return this.Document.ID;
            }
        }
        [RServicePropertyAttribute("p_nCTID")]
        decimal CTID
        {
            get
            {
                // Sent as p_nCTID. Zero stands for "no chart of accounts context".
                if (this.Tree == null)
                    return new decimal(0);
                return this.Tree.ID;
            }
        }
        /// <summary>
        /// операционный документ, в контексте которого осуществляется получение данных о курсе 
        /// </summary>
        [RNonServiceProperty]
        public IOperationDocument Document { get; set; }
        /// <summary>
        /// план счетов, в контексте которого осуществляется получение данных о курсе 
        /// </summary>
        [RNonServiceProperty]
        public IObject Tree { get; set; }
        #endregion //construction

        public RExchangeRate Find(decimal p_nID)
        {
            // Returns null when no rate has this ID. With duplicate IDs the first in collection
            // order is returned.
            return this.FirstOrDefault(p => p.ID == p_nID);
        }
    }
    
    /// <summary>
    /// Класс RExchangeRateDepartmentsCollection описывает коллекцию отделений в курсе валют.
    /// </summary>
    [RReadCollection("COURSE.GetExchangeRateDeps", ThisOnly=true)]
    [XmlRoot(ElementName="Departments")]
    public class RExchangeRateDepartmentsCollection : RBaseObjectCollection<RExchangeRateForDepartment>
    {
        decimal m_IdExchangeRate;
        #region construction...
        public RExchangeRateDepartmentsCollection() {}
        public RExchangeRateDepartmentsCollection(decimal id)
        {
            this.m_IdExchangeRate = id;
        }
        /// <summary>
        /// Sent to COURSE.GetExchangeRateDeps as p_nRTYP. XmlIgnore keeps it out of the serialized
        /// Departments element.
        /// </summary>
        [RServicePropertyAttribute("p_nRTYP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        [XmlIgnore()]
        public decimal IdExchangeRate
        {
            get { return this.m_IdExchangeRate;}
            set { this.m_IdExchangeRate = value;}
        }        
        #endregion //construction
    }

    /// <summary>
    /// Класс RAllCurrencyPairsCollection описывает коллекцию транзакционных объектов для параметра функции Изменение курсов валюты для отделений по всем валютным парам
    /// </summary>
    [RReadCollection("COURSE.GetAllCurrencyPairs", ThisOnly = true)]
    public class RAllCurrencyPairsCollection : RBaseObjectCollection<RCurrencyPair>
    {
        #region construction...
        public RAllCurrencyPairsCollection()
        {
        }
        #endregion //construnction
        /// <summary>
        /// Метод заполняет и возвращает коллекцию CurrencyPair шаблонными данными
        /// </summary>
        /// <param name="SList">Список</param>
        /// <returns>Список с(н)ов</returns>
        public static List<RCurrencyPair> GetRCurrencyPairChangeList(List<RCurrencyPair> SList)
        {
            List<RCurrencyPair> NewList = new List<RCurrencyPair>();
            // Throws when SList is empty. Only the first item's base currency is used, so stored
            // pairs under any other base currency are never compared.
            decimal IdBCurrency = SList[0].BaseCurrency.ID;
            RAllCurrencyPairsCollection CurrencyPair = new RAllCurrencyPairsCollection();
            // Reads every stored currency pair from the database on each call.
            CurrencyPair.Load();
            //Заполняем списалл валютных пар, в которых базовая валюта соответствует первой базовой валюте переданной коллекции
            foreach (RCurrencyPair pair in CurrencyPair)
            {
                if (pair.BaseCurrency.ID == IdBCurrency)
                {
                    NewList.Add(pair);
                }
            }
            //Если в переданной коллекции есть валюты, которых нет в базе или совпадают все значения, то мы соответсвенно задаем параметры New и удаляем из переданной коллекции элемент перебора
            List<RCurrencyPair> SourceList = SList.ToList();
            foreach (RCurrencyPair sourcePair in SourceList)
            {
                // Iterates over a copy so that the Remove below can change SList without breaking
                // the enumeration. An item starts as New and is cleared once any stored pair
                // shares its second currency.
                sourcePair.New = true;
                foreach (RCurrencyPair storedPair in NewList)
                {
                    if (storedPair.SecondCurrency.ID == sourcePair.SecondCurrency.ID)
                    {
                        sourcePair.New = false;
                    }
                    if ((storedPair.SecondCurrency.ID == sourcePair.SecondCurrency.ID)&&(storedPair.CountOfIdSecondCurrency == sourcePair.CountOfIdSecondCurrency))
                    {
                        // An item whose second currency and CountOfIdSecondCurrency both match a
                        // stored pair is unchanged, so it drops out of the result.
                        SList.Remove(sourcePair);
                    }
                }
            }
            //Если в базе валюты которых нет в переданной коллекции, то мы соответствующе задаем параметры Deleted и добавляем в переданную коллекцию элемент перебора
            foreach (RCurrencyPair storedPair in NewList)
            {
                // Flags are set on the freshly loaded objects. A stored pair stays Deleted unless
                // some item of the caller's original list has the same second
                // currency.
                storedPair.Deleted = true;
                foreach (RCurrencyPair sourcePair in SourceList)
                {
                    if (storedPair.SecondCurrency.ID == sourcePair.SecondCurrency.ID)
                    {
                        storedPair.Deleted = false;
                    }
                }
                if (storedPair.Deleted == true)
                {
                    // Deleted pairs are appended, so the result mixes the caller's items with
                    // stored ones.
                    SList.Add(storedPair);
                }
            }
            // The caller's list itself is modified and returned. No new list is built.
            return SList;
        }
    }
}
