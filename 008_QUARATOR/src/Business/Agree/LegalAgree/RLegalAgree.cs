using System;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Kept for compatibility; adds a legal-entity Owner to the common base.
    /// </summary>
    [Obsolete]
    public class RLegalAgree : RLegalAgreeBase
    {
        public RLegalAgree() : base()
        {

        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgree
        /// </summary>
        /// <param name="isNew">признак нового объекта</param>
        public RLegalAgree(bool isNew)
            : base(isNew)
        {
            
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgree
        /// </summary>
        /// <param name="ID">идентификатор загружаемого объекта</param>
        public RLegalAgree(decimal ID) : 
            base(ID)
        {
        }

        /// <summary>
        /// Инициализация нового экземпляра класса RLegalAgree
        /// </summary>
        /// <param name="ID">идентификатор загружаемого объекта</param>
        /// <param name="type_ID">Тип загружаемого договора</param>
        public RLegalAgree(decimal ID, long type_ID)
            : base(ID, type_ID)
        {
        }


        private ILegal objLegal;
        public ILegal Owner
        {
            get
            {
                // CheckLoad comes first so the owner is read from storage before objLegal is
                // returned.
                CheckLoad();
                return objLegal;
            }
            set
            {
                objLegal = value;
                NotifyPropertyChanged("Owner");
            }
        }
        
        protected internal override decimal OwnerID
        {
            get
            {
                // Throws if Owner is null, so an owner has to be set or loaded before OwnerID is
                // read.
                return Owner.ID;
            }
            set
            {
                // Owner is replaced with a legal entity fetched by ID; if the fetched object is
                // not an ILegal, Owner becomes null.
                Owner = RBusinessObjectFactory.Current.GetObject(value, typeof(ILegal)) as ILegal;
            }
        }
    }
}
