using System;
using QUARATOR.BankProduct;
using QUARATOR.Common;
using QUARATOR.Common.Attributes;
using QUARATOR.Common.Database;
using QUARATOR.Common.Expression;
using QUARATOR.Common.Logger;
using QUARATOR.Common.Service;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces;
using QUARATOR.Database.Core;
using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Зависимое условие ссудного соглашения
    /// Описывает общую модель выдачи и погашения ссуды, а также периодичность погашения. Наследуется от класса
    /// RBaseAgree. 
    /// </summary>
    [Assembly(Guid = "5E2DCEB0-8587-4b71-91F7-07C3E43C975D", Date = "2014-03-01", Version = "2.0.0.0")]
    public class RDependentCreditAgree : RBaseAgree
    {

        #region Конструкторы

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано 
        /// основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        /// <param name="product">ТВП</param>
        public RDependentCreditAgree(RBaseAgree baseAgree, Product.RProductBase product)
            : base(baseAgree)
        {
            // A new agreement created with a product starts with no begin or end date. The
            // one-argument constructor keeps whatever RBaseAgree assigns.
            DateBeg = null;
            DateEnd = null;
        }

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано 
        /// основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        public RDependentCreditAgree(RBaseAgree baseAgree)
            : base(baseAgree)
        {
        }

        /// <summary>
        /// Конструктор класса, инициализирует объект идентификатором id
        /// </summary>
        /// <param name="id">Идентификатор загружаемого объекта</param>
        public RDependentCreditAgree(Decimal id, Boolean fromBase)
            : base(id, true)
        {
            // fromBase is not read, and true always goes to RBaseAgree, so every derived class
            // loads the same way whatever flag it passes. The identifier is then set again once
            // the base constructor has finished.
            SetID(id);
        }
        #endregion

        /// <summary>
        /// Виртуализация операции изменения объекта
        /// </summary>
        /// <param name="pConnection">поставщик сохранения</param>            
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // предок
            base.VirtSave(pConnection);
        }
    }
}
