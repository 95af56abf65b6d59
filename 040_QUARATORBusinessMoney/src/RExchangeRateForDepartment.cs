/*
 * Links one exchange rate to one department by their two IDs, saved, loaded and deleted through
 * its own stored procedures, with both IDs passed to delete and load. In XML it appears as a
 * Department element holding IdExchangeRate and IdDepartment, the element name RExchangeRate
 * writes for its Departments items and reads back. The related rate and department objects are
 * fetched through RBusinessObjectFactory from the IDs.
 */
using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Managers;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.ObjectBuilder;
using QUARATOR.Translation;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Money
{
    [RSavedProcedure("COURSE.SaveDepForExchRate", ThisOnly = true)]
    [RDeleteProcedure("COURSE.DeleteDepForExchRate", ThisOnly = true)]
    [RLoadProcedure("COURSE.GetDepForExchRate", ThisOnly = true)]
    [System.Xml.Serialization.XmlType("RExchangeRateForDepartment")]
    [XmlRoot(ElementName = "Department")]
    public class RExchangeRateForDepartment : RBaseObject
    {
        #region members
        private decimal m_IdDepartment;
        private decimal m_IdExchangeRate;
        private RExchangeRate m_ExchangeRate;
        private IDepartment m_Department;
        #endregion

        #region constructors
        public RExchangeRateForDepartment()
        {
        }

        /// <summary>
        /// Takes the department ID first and the rate ID second, the order RExchangeRate.VirtMerge
        /// passes them in.
        /// </summary>
        public RExchangeRateForDepartment(decimal IdDepartment, decimal IdExchangeRate)
        {
            m_IdDepartment = IdDepartment;
            m_IdExchangeRate = IdExchangeRate;
        }
        #endregion

        #region properties
        /// <summary>
        /// The reference to ExchangeRate
        /// </summary>
        [RSavedProperty("T96RTYP", "p_nRTYP", DeleteName = "p_nRTYP")]
        [RSavedProperty("p_nT96RTYP", "", LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.Input)]
        [XmlElement("IdExchangeRate", Order = 1)]
        public decimal IdExchangeRate
        {
            get
            {
                CheckLoad();
                return m_IdExchangeRate;
            }
            set
            {
                m_IdExchangeRate = value;
            }
        }

        
        /// <summary>
        /// Like IdExchangeRate, this ID is both a delete parameter and a load input, so delete and
        /// load both take the department ID along with the rate ID.
        /// </summary>
        [RSavedProperty("T96OWID", "p_nOWID", DeleteName = "p_nOWID")]
        [RSavedProperty("p_nT96OWID", "", LoadOraType = DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.Input)]
        [XmlElement("IdDepartment", Order = 2)]
        public decimal IdDepartment
        {
            get
            {
                CheckLoad();
                return m_IdDepartment;
            }
            set
            {
                m_IdDepartment = value;
            }
        }


        [XmlIgnore]
        public RExchangeRate ExchangeRate
        {
            get
            {
                // Unlike Department, this getter asks the factory on every read, so an object
                // given to the setter is replaced by the factory's result on the next get.
                m_ExchangeRate = RBusinessObjectFactory.Current.GetObject(IdExchangeRate, typeof(RExchangeRate)) as RExchangeRate;
                return m_ExchangeRate;
            }
            set
            {
                m_ExchangeRate = value;
                // Assigning null keeps the previous IdExchangeRate.
                if (m_ExchangeRate != null)
                    IdExchangeRate = value.ID;
            }
        }

        [XmlIgnore]
        public IDepartment Department
        {
            get
            {
                // Cached after the first non-null lookup; a null from the factory is retried on
                // the next read.
                if (m_Department == null)
                {
                    m_Department = RBusinessObjectFactory.Current.GetObject(IdDepartment, typeof(IDepartment)) as IDepartment;
                }
                return m_Department;
            }
            set
            {
                m_Department = value;
                if (m_Department != null)
                    IdDepartment = value.ID;
            }
        }
        #endregion

        #region override methods
        /// <summary>
        /// Reads only the two IDs; a missing element leaves the current value, and the text is
        /// parsed with Convert.ToDecimal.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNode xmlTemp = node.SelectSingleNode("IdExchangeRate");
            if (xmlTemp != null)
            {
                this.IdExchangeRate = Convert.ToDecimal(xmlTemp.InnerText);
            }

            xmlTemp = node.SelectSingleNode("IdDepartment");
            if (xmlTemp != null)
            {
                this.IdDepartment = Convert.ToDecimal(xmlTemp.InnerText);
            }
        }

        protected override void VirtMerge(IBaseObject source, QUARATOR.Business.Core.MergeMode mode)
        {
            RExchangeRateForDepartment other = source as RExchangeRateForDepartment;
            // Only Replace mode with a source of this type copies anything; both IDs come from the
            // source, and RExchangeRate.VirtSave overwrites IdExchangeRate again before saving.
            if (mode == QUARATOR.Business.Core.MergeMode.Replace && other != null)
            {
                this.IdExchangeRate = other.IdExchangeRate;
                this.IdDepartment = other.IdDepartment;
            }
        }
        /// <summary>
        /// For example, links (rate 1, department 4) and (rate 2, department 4) compare equal.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            // Equality compares only IdDepartment; an object of another type is not equal.
            return obj is RExchangeRateForDepartment && IdDepartment == (obj as RExchangeRateForDepartment).IdDepartment;
        }
        #endregion
    }
}
