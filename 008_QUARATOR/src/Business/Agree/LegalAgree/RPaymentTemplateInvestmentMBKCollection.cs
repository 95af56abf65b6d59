/*
 * Reads the payment templates of one agreement and one legal person through the read procedure in
 * the attribute, with rows keyed by N54HPID. The three constructor values are exposed as private
 * properties bound to the procedure parameters p_n30agid, p_n30clid and p_mode. When init mode is
 * on, every template built from a row is flagged New.
 */
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.CreditContract;
using QUARATOR.Business.PaymentTemplate.Core;
using QUARATOR.Common;
using QUARATOR.Common.Reflection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Core;
using QUARATOR.WorkFlow;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.CommerceType;
using QUARATOR.Financial;
using QUARATOR.Money;
using QUARATOR.Business.Commercial;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Коллекция шаблонов ИС
    /// </summary>
    [RReadCollection("CAPITAL.GetTemplatesByMBKAgree", AutoAddErrorParam = false, Method = RReadMethod.Reader, ColID = "N54HPID")]
    public class RPaymentTemplateInvestmentMBKCollection : RObjectCollection<IRetailPaymentTemplate>
    {
        #region Конструкторы

        /// <summary>
        /// Set only in the constructor and exposed through get-only properties, so the procedure
        /// parameters stay fixed for the collection's lifetime.
        /// </summary>
        private decimal _agreeId;
        private decimal _legalPersonId;
        private bool _initMode;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="agreeId">ИД договора</param>
        /// <param name="legalPersonId">ИД юридического лица</param>
        public RPaymentTemplateInvestmentMBKCollection(decimal agreeId, decimal legalPersonId, bool initMode = false) : base()
        {
            _agreeId = agreeId;
            _legalPersonId = legalPersonId;
            // Defaults to false, in which case templates keep whatever state the base creation
            // gives them.
            _initMode = initMode;
        }

        /// <summary>
        /// Создание объекта
        /// </summary>
        /// <param name="reader">DataReader</param>
        /// <returns>Созданный объект</returns>
        protected override IRetailPaymentTemplate CreateObject(IDataRecord reader)
        {
            // The base builds the object from the row first. Only then is New forced to true in
            // init mode, overriding the state the base set.
            var newTemplate = base.CreateObject(reader);
            if (this.InitMode)
            {
                newTemplate.New = true;
            }
            return newTemplate;
        }

        #endregion

        #region Параметры

        /// <summary>
        /// ИД договора 
        /// </summary>
        [RServiceProperty("p_n30agid")]
        private decimal AgreeId
        {
            get
            {
                return _agreeId;
            }
        }

        /// <summary>
        /// ИД виртуального юнита юридического лица
        /// </summary>
        [RServiceProperty("p_n30clid")]
        private decimal LegalPersonID
        {
            get
            {
                return _legalPersonId;
            }
        }

        /// <summary>
        /// Инициализировать шаблоны
        /// </summary>
        [RServiceProperty("p_mode")]
        private bool InitMode
        {
            // The same flag is sent to the procedure as p_mode and also decides how CreateObject
            // marks each row.
            get
            {
                return _initMode;
            }
        }

        #endregion
    }
}
