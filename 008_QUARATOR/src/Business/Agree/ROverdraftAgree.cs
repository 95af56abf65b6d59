using System;
using QUARATOR.BankProduct;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Agree.Validation;
using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Овердрафт
    /// </summary>
    public class ROverdraftAgree : RDependentCreditAgree
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        /// <param name="product">ТВП</param>
        public ROverdraftAgree(RBaseAgree baseAgree, QUARATOR.BankProduct.Product.RProductBase product): base(baseAgree, product)
        {
        }

        /// <summary>
        /// Конструктор создания нового основного ссудного соглашения, но с указанием ТВП, к которому привязано основное ссудное соглашение
        /// </summary>
        /// <param name="baseAgree">Тип доп. соглашения</param>
        public ROverdraftAgree(RBaseAgree baseAgree) : base(baseAgree)
        {
        }

        /// <summary>
        /// Конструктор класса, инициализирует объект идентификатором id
        /// </summary>
        /// <param name="id">Идентификатор загружаемого объекта</param>
        public ROverdraftAgree(Decimal id) : base(id, false)
        {
            // The false passed here is not read by RDependentCreditAgree, which always passes true
            // to RBaseAgree. The identifier is set again after base construction.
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
        /// <summary>
        /// Runs the inherited virtual-table save first, then rewrites the temporary data for this
        /// overdraft.
        /// </summary>
        public override void SaveVirtualTables(IScriptState scriptState)
        {
            base.SaveVirtualTables(scriptState);
            // Cleared before writing so the temporary data ends up holding only the row written
            // below.
            N58ClearVirtualService clear = new N58ClearVirtualService();
            clear.Execute();
            // A new agreement takes its values from the object and the script state: base
            // agreement ID, own ID, current operation date, Overdraft amount and SEID. An existing
            // one uses the stored link's values.
            if (New)
                new N58SaveVirtualService(BaseAgree.ID, null, ID, REnvironment.Current.OperDate, Overdraft, pLink.ProductCode, scriptState.SEID, pLink.BankingAccomodationType, null, string.Empty, null).Execute();
            else
                new N58SaveVirtualService(pLink.BaseAgreeID, null, pLink.ID, pLink.DateEffective, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, string.Empty, null).Execute();
        }
    }
}
