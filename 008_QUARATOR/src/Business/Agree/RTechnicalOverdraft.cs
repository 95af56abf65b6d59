using System;
using QUARATOR.BankProduct;
using QUARATOR.Common;
using QUARATOR.Common.Database;
using QUARATOR.Common.Expression;
using QUARATOR.Common.Logger;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces;
using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Технический овердрафт
    /// </summary>
    public class RTechnicalOverdraft : RDependentCreditAgree
    {




        #region Конструкторы

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано
        /// основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        /// <param name="product">ТВП</param>
        public RTechnicalOverdraft(RBaseAgree baseAgree, QUARATOR.BankProduct.Product.RProductBase product)
            : base(baseAgree, product)
        {
        }

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано
        /// основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        public RTechnicalOverdraft(RBaseAgree baseAgree)
            : base(baseAgree)
        {
        }

        /// <summary>
        /// Конструктор класса, инициализирует объект идентификатором id
        /// </summary>
        /// <param name="id">Идентификатор загружаемого объекта</param>
        public RTechnicalOverdraft(Decimal id)
            : base(id, false)
        {
            // Sets the identifier again after the base constructor has run with it. The false
            // given to the base is not used there, so loading follows the same path as for an
            // overdraft agreement.
            SetID(id);
        }
        #endregion
    }
}
