/*
 * Stores, for a rate-type id and a base/second currency id pair, a unit count of the second
 * currency and three formula strings. The object is loaded, saved and deleted through the COURSE
 * procedures named on the class. It is also serialized as the XML element CurrencyPair, whose
 * child elements VirtLoadFromXML reads back by name. Currency and rate-type objects are looked up
 * in RBusinessObjectFactory by id. SimpleEquals compares the stored values, and VirtMerge copies
 * them in a full merge.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Exchange;
using QUARATOR.BusinessFactory;
using QUARATOR.BusinessFactory.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.CorrespondentDocFlowExchange;
using QUARATOR.Core.StdProvider;
// ReSharper disable CheckNamespace

namespace QUARATOR.Business.Money
{
    [RLoadProcedure("COURSE.GetExchRCurrencyPair", ThisOnly = true)]
    [RSavedProcedure("COURSE.SaveERCurrencyPair", ThisOnly = true)]
    [XmlRoot(ElementName = "CurrencyPair")]
    [XmlType("RExchangeRateCurrencyPair")]
    [RDeleteProcedure("COURSE.DeleteERCurrencyPair", ThisOnly = true)]
    public class RExchangeRateCurrencyPair : RBaseObject
    {
        /// <summary>
        /// Resolved through StdGet in CurrencyPair, and only once it is already non-null.
        /// </summary>
        private RCurrencyPair m_CurrencyPair;
        
        /// <summary>
        /// Overwritten on every read of ExchangeRate by a fresh factory lookup.
        /// </summary>
        private RExchangeRate m_ExchangeRate;

        /// <summary>
        /// The three formula fields start as empty strings from Initialize and are kept only as
        /// text; nothing in this class evaluates them.
        /// </summary>
        private String m_FormulCurrRate;

        private String m_FormulFromBaseCurrRate;

        private String m_FormulToBaseCurrRate;

        /// <summary>
        /// Defaults to 1; unlike in RCurrencyCourseOnDate, changing it here rescales nothing.
        /// </summary>
        private Decimal m_CountOfIdSecondCurrency;

        private Decimal m_IdBaseCurrency;

        private Decimal m_IdSecondCurrency;

        private Decimal m_IdExchangeRate;

        /// <summary>
        /// Поле объекта: Базовая валюта
        /// </summary>
        private RCurrency m_BaseCurrency;

        /// <summary>
        /// Поле объекта: Вторая валюта
        /// </summary>
        private RCurrency m_SecondCurrency;

        /// <summary>
        /// The ids stay zero; Initialize sets empty formulas and a count of 1.
        /// </summary>
        public RExchangeRateCurrencyPair()
        {
            Initialize();
        }

        public RExchangeRateCurrencyPair(Decimal rtyp, Decimal bcur, Decimal curc)
        {
            // The ids are assigned before Initialize, which does not undo them, because this
            // override assigns only the formulas and the count.
            m_IdBaseCurrency = bcur;
            m_IdSecondCurrency = curc;
            m_IdExchangeRate = rtyp;
            Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_FormulCurrRate = String.Empty;
            m_FormulFromBaseCurrRate = String.Empty;
            m_FormulToBaseCurrRate = String.Empty;
            m_CountOfIdSecondCurrency = 1;
        }

        /// <summary>
        /// Id базовой валюты
        /// </summary>
        [RSavedProperty("p_nT46BCUR", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("T46BCUR", "p_nBCUR", DeleteName = "p_nBCUR")]
        [XmlElement("IdBaseCurrency", Order = 1)]
        public Decimal IdBaseCurrency
        {
            // The getter calls CheckLoad first. The XmlElement Order values 1 to 7 fix the
            // sequence of elements that VirtLoadFromXML later reads back by name.
            get { CheckLoad(); return m_IdBaseCurrency; }
            set { m_IdBaseCurrency = value; }
        }

        /// <summary>
        /// Id второй валюты
        /// </summary>
        [RSavedProperty("p_nT46CURC", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("T46CURC", "p_nCURC", DeleteName = "p_nCURC")]
        [XmlElement("IdSecondCurrency", Order = 2)]
        public Decimal IdSecondCurrency
        {
            get { CheckLoad(); return m_IdSecondCurrency; }
            set { m_IdSecondCurrency = value; }
        }

        /// <summary>
        /// Id курса
        /// </summary>
        [RSavedProperty("p_nT46RTYP", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        [RSavedProperty("T46RTYP", "p_nRTYP", DeleteName = "p_nRTYP")]
        [XmlElement("IdExchangeRate", Order = 3)]
        public Decimal IdExchangeRate
        {
            get { CheckLoad(); return m_IdExchangeRate; }
            set { m_IdExchangeRate = value; }
        }

        /// <summary>
        /// Количество единиц вторых валют. Обычно равняется 1 однако может быть равно 10, 100 и т.д.
        /// </summary>
        [RSavedProperty("T46RCNT", "p_nRCNT")]
        [XmlElement("CountOfIdSecondCurrency", Order = 4)]
        public Decimal CountOfIdSecondCurrency
        {
            get { CheckLoad(); return m_CountOfIdSecondCurrency; }
            set { m_CountOfIdSecondCurrency = value; }
        }

        /// <summary>
        /// формула для расчета курса
        /// </summary>
        [RSavedProperty("T46FCUR", "p_nFCUR")]
        [XmlElement("FormulCurrRate", Order = 5)]
        public String FormulCurrRate
        {
            get { CheckLoad(); return m_FormulCurrRate; }
            set { m_FormulCurrRate = value; }
        }

        /// <summary>
        /// формула для рассчета курса из базовой в основую валюту
        /// </summary>
        [RSavedProperty("T46FFBR", "p_nFFBR")]
        [XmlElement("FormulFromBaseCurrRate", Order = 6)]
        public String FormulFromBaseCurrRate
        {
            get { CheckLoad(); return m_FormulFromBaseCurrRate; }
            set { m_FormulFromBaseCurrRate = value; }
        }

        /// <summary>
        /// формула для рассчета курса из основной в базову валюту
        /// </summary>
        [RSavedProperty("T46FTBR", "p_nFTBR")]
        [XmlElement("FormulToBaseCurrRate", Order = 7)]
        public String FormulToBaseCurrRate
        {
            get { CheckLoad(); return m_FormulToBaseCurrRate; }
            set { m_FormulToBaseCurrRate = value; }
        }

        /// <summary>
        /// Excluded from XML because the same value is already serialized as
        /// CountOfIdSecondCurrency.
        /// </summary>
        [XmlIgnore]
        public CurrencyFactor FactorCountOfIdSecondCurrency
        {
            get
            {
                // The int cast drops any fraction of the count before the enum conversion; the
                // setter writes the enum's integer value back as the count.
                return (CurrencyFactor) (int) CountOfIdSecondCurrency;
            }
            set
            {
                CountOfIdSecondCurrency = (int) value;
            }
        }

        /// <summary>
        /// Базовая валюта
        /// </summary>
        [XmlIgnore]
        public RCurrency BaseCurrency
        {
            get
            {
                // Lazily cached; a null lookup result is retried on the next read.
                return m_BaseCurrency = m_BaseCurrency ??
                     (RBusinessObjectFactory.Current.GetObject(IdBaseCurrency, typeof(RCurrency)) as RCurrency);
            }
            set
            {
                m_BaseCurrency = value;
                // Assigning null clears the cache but keeps the id, so the next read reloads by
                // that id.
                if (value != null) m_IdBaseCurrency = value.ID;
            }
        }

        /// <summary>
        /// Вторая валюта
        /// </summary>
        [XmlIgnore]
        public RCurrency SecondCurrency
        {
            get
            {
                // Same lazy lookup as BaseCurrency, keyed by IdSecondCurrency.
                return m_SecondCurrency = m_SecondCurrency ??
                     (RBusinessObjectFactory.Current.GetObject(IdSecondCurrency, typeof(RCurrency)) as RCurrency);
            }
            set
            {
                m_SecondCurrency = value;
                if (value != null) m_IdSecondCurrency = value.ID;
            }
        }

        [RSavedProperty("T46BCUR", "", "IdBaseCurrency", LoadDirection = System.Data.ParameterDirection.Output)]
        [RSavedProperty("T46CURC", "", "IdSecondCurrency", LoadDirection = System.Data.ParameterDirection.Output)]
        [XmlIgnore]
        public RCurrencyPair CurrencyPair
        {
            get
            {
                // The getter only resolves an existing object through StdGet; a null field is
                // returned without loading.
                if (m_CurrencyPair != null)
                {
                    CheckLoad();
                    m_CurrencyPair = (RCurrencyPair)StdGet(m_CurrencyPair, "CurrencyPair");
                }
                return m_CurrencyPair;
            }
            set { m_CurrencyPair = value; }
        }

        /// <summary>
        /// Курсы валют
        /// </summary>
        [XmlIgnore]
        public RExchangeRate ExchangeRate
        {
            get
            {
                // Looked up by IdExchangeRate on every read, so an object assigned through the
                // setter is replaced by the factory result, and only the id it wrote persists.
                m_ExchangeRate = RBusinessObjectFactory.Current.GetObject(IdExchangeRate, typeof(RExchangeRate)) as RExchangeRate;

                return m_ExchangeRate;
            }
            set
            {
                m_ExchangeRate = value;
                if (m_ExchangeRate != null) m_IdExchangeRate = value.ID;
            }
        }

        /// <summary>
        /// Compares both currency ids, the count and the three formulas but not IdExchangeRate, so
        /// pairs under different rate types can compare equal. A null obj gives false, and a
        /// non-null obj must be an RExchangeRateCurrencyPair because src is dereferenced without a
        /// null check.
        /// </summary>
        public override bool SimpleEquals(Object obj)
        {
            var eq = true;
            if (obj != null)
            {
                var src = obj as RExchangeRateCurrencyPair;
                if (IdBaseCurrency != src.IdBaseCurrency || IdSecondCurrency != src.IdSecondCurrency ||
                    CountOfIdSecondCurrency != src.CountOfIdSecondCurrency ||
                    FormulCurrRate != src.FormulCurrRate || FormulFromBaseCurrRate != src.FormulFromBaseCurrRate ||
                    FormulToBaseCurrRate != src.FormulToBaseCurrRate)
                    eq = false;
            }
            else
            {
                eq = false;
            }
            return eq;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // Each child element is optional, and a missing one leaves the current value, so this
            // call layers the XML onto whatever the object already holds. Convert.ToDecimal parses
            // the text with the current culture.
            var subNode = node.SelectSingleNode("IdBaseCurrency");
            if (subNode != null)
            {
                IdBaseCurrency = Convert.ToDecimal(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("IdSecondCurrency");
            if (subNode != null)
            {
                IdSecondCurrency = Convert.ToDecimal(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("IdExchangeRate");
            if (subNode != null)
            {
                IdExchangeRate = Convert.ToDecimal(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("CountOfIdSecondCurrency");
            if (subNode != null)
            {
                CountOfIdSecondCurrency = Convert.ToDecimal(subNode.InnerText);
            }
            subNode = node.SelectSingleNode("FormulCurrRate");
            if (subNode != null)
            {
                // Formula text is copied verbatim, so an empty element yields an empty string
                // rather than leaving the old formula.
                FormulCurrRate = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("FormulFromBaseCurrRate");
            if (subNode != null)
            {
                FormulFromBaseCurrRate = subNode.InnerText;
            }
            subNode = node.SelectSingleNode("FormulToBaseCurrRate");
            if (subNode != null)
            {
                FormulToBaseCurrRate = subNode.InnerText;
            }
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            var realSource = source as RExchangeRateCurrencyPair;
            // Only a full merge from another RExchangeRateCurrencyPair copies anything; other
            // modes or source types leave this object unchanged. All seven values are copied,
            // including IdExchangeRate, which SimpleEquals ignores.
            if (mode == MergeMode.FullMerge && realSource != null)
            {
                IdBaseCurrency = realSource.IdBaseCurrency;
                IdSecondCurrency = realSource.IdSecondCurrency;
                IdExchangeRate = realSource.IdExchangeRate;
                CountOfIdSecondCurrency = realSource.CountOfIdSecondCurrency;
                FormulCurrRate = realSource.FormulCurrRate;
                FormulFromBaseCurrRate = realSource.FormulFromBaseCurrRate;
                FormulToBaseCurrRate = realSource.FormulToBaseCurrRate;
            }
        }
    }
}
