/*
 * Credit line agreement that extends the base credit agreement with a collection of tranche graphs
 * saved after the agreement itself.
 */
using QUARATOR.Core;
using QUARATOR.Agree;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.BankProduct.Services;
using QUARATOR.Agree.Services;

using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct;

namespace QUARATOR.Business.Agree
{
    public class RCreditLineAgree : RCreditAgreeBase
    {
        /// <summary>
        /// Конструктор класса КОНТРАКТ О ПРЕДОСТАВЛЕНИИ КРЕДИТНОЙ ЛИНИИ
        /// </summary>
        /// <param name="isNew">Признак того, что договор новый</param>
        public RCreditLineAgree(bool isNew = true)
            :base(isNew)
        {
            // Sets the same type ID that the client credit agreement uses.
            SetTypeID(RObjectStandardTypes.ClientCreditAgree);
        }

        /// <summary>
        /// Конструктор класса КОНТРАКТ О ПРЕДОСТАВЛЕНИИ КРЕДИТНОЙ ЛИНИИ по его уникальному идентификатору в БД
        /// </summary>
        public RCreditLineAgree(decimal iD):base(iD)
        {

        }

        private RTranshGraphForCreditLineAgreeCollection col_transhGraphics;
        /// <summary>
        /// Коллекция графиков траншей
        /// </summary>
        public RTranshGraphForCreditLineAgreeCollection TranshGraphics
        {
            get
            {
                // The graphs are loaded from the database once the agreement has a positive ID.
                // Otherwise an empty collection is created and kept, so graphs added before the
                // first save stay in it.
                if (col_transhGraphics == null)
                {
                    if (this.ID > 0)
                    {
                        col_transhGraphics = new RTranshGraphForCreditLineAgreeCollection(this.ID);
                        col_transhGraphics.Load();
                    }
                    else
                        col_transhGraphics = new RTranshGraphForCreditLineAgreeCollection();
                }
                return col_transhGraphics;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The base save runs first so that a new agreement has its ID. Each graph then gets
            // that ID as BaseAgreeID before the collection is saved.
            base.VirtSave(pConnection);
            foreach (RTranshGraphForCreditLineAgree item in this.TranshGraphics)
            {
                item.BaseAgreeID = this.ID;
            }
            TranshGraphics.Save(pConnection);
        }
    }
}
