/*
 * Models one link between a tariff-charging basis object and an operation tariff, marked C42 in
 * the attribute comments. It holds nullable ids AGID, MBST, MFGR, IDTP and FETC plus an actuality
 * date. Every getter calls CheckLoad before reading its field, so a lazily loaded instance is
 * filled first. Owner and OperationFee are resolved on first read from the stored ids and cached.
 * Setting Owner writes both ids back. The load, save and delete procedures named in the attributes
 * are all "RFEE.Empty".
 */
namespace QUARATOR.Financial.OperationFee
{
    using System;
    using QUARATOR.Business.Core;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Financial.OperationFee.Services;
    
    /// <summary>
    /// Сопоставление комиссии и основания взимания тарифа по операции - C42
    /// </summary>
    [QUARATOR.Common.RLoadProcedureAttribute("RFEE.Empty", AutoAddErrorParam=false)]
    [QUARATOR.Common.RSavedProcedureAttribute("RFEE.Empty", CallLoad=false)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("", "p_nNew", "New")]
    [QUARATOR.Common.RDeleteProcedureAttribute("RFEE.Empty", AutoAddErrorParam=false)]
    public class RObjectOperationFee : QUARATOR.Common.RBaseObject
    {
        
        /// <summary>
        /// Cache for Owner, filled on first read or by the setter. Once it is non-null, AGID and
        /// MBST are no longer consulted when Owner is read.
        /// </summary>
        private QUARATOR.Business.Core.IObject owner;
        
        private System.Nullable<decimal> nAGID;
        
        /// <summary>
        /// Owner type id kept as long, while the other ids are decimal. It is filled from
        /// owner.TypeID in the Owner setter.
        /// </summary>
        private System.Nullable<long> nMBST;
        
        /// <summary>
        /// Cache for OperationFee. The OperationFee setter only replaces this reference and leaves
        /// MFGR unchanged, so MFGR keeps whatever value was loaded.
        /// </summary>
        private QUARATOR.Financial.OperationFee.ROperationFee operationFee;
        
        private System.Nullable<System.DateTime> actualDate;
        
        private System.Nullable<decimal> nMFGR;
        
        private System.Nullable<decimal> nIDTP;
        
        private System.Nullable<decimal> nFETC;
        
        /// <summary>
        /// Конструктор объекта 
        /// </summary>
        public RObjectOperationFee()
        {
        }
        
        /// <summary>
        /// Конструктор нового объекта 
        /// </summary>
        public RObjectOperationFee(bool isNew) : 
                base(isNew)
        {
        }
        
        /// <summary>
        /// Ссылка на владельца основания тарифа - AGID
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42AGID", "p_nAGID")]
        private System.Nullable<decimal> AGID
        {
            get
            {
                this.CheckLoad();
                return this.nAGID;
            }
            set
            {
                this.nAGID = value;
            }
        }
        
        /// <summary>
        /// Тип владельца основания тарифа - MBST
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42MBST", "p_nMBST")]
        private System.Nullable<long> MBST
        {
            get
            {
                this.CheckLoad();
                return this.nMBST;
            }
            set
            {
                this.nMBST = value;
            }
        }
        
        /// <summary>
        /// Основание тарифа
        /// </summary>
        public QUARATOR.Business.Core.IObject Owner
        {
            get
            {
                this.CheckLoad();
                if ((this.owner == null))
                {
                    // Both ids are needed because the factory looks the object up by id and type
                    // id. If either is missing, Owner stays null and the lookup is tried again on
                    // the next read.
                    if (this.AGID.HasValue)
                    {
                        if (this.MBST.HasValue)
                        {
                            this.owner = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(this.AGID.Value, this.MBST.Value);
                        }
                    }
                }
                return this.owner;
            }
            set
            {
                this.owner = value;
                // The change notification is raised before MBST and AGID are rewritten, so a
                // listener reacting to it still sees the old ids. Assigning null clears both ids.
                this.RaisePropertyChanged(() => this.Owner);
                // An owner with ID 15 and TypeID 3 stores AGID 15 and MBST 3. TypeID goes to the
                // long MBST and ID to the decimal AGID.
                this.MBST = ((this.owner == null) ? ((System.Nullable<long>)(null)) : this.owner.TypeID);
                this.AGID = ((this.owner == null) ? ((System.Nullable<decimal>)(null)) : this.owner.ID);
            }
        }
        
        /// <summary>
        /// ID тарифа - MFGR
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42MFGR", "p_nMFGR")]
        private System.Nullable<decimal> MFGR
        {
            get
            {
                this.CheckLoad();
                return this.nMFGR;
            }
            set
            {
                this.nMFGR = value;
            }
        }
        
        /// <summary>
        /// ID банковской операции - IDTP
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42IDTP", "p_nIDTP")]
        private System.Nullable<decimal> IDTP
        {
            get
            {
                this.CheckLoad();
                return this.nIDTP;
            }
            set
            {
                this.nIDTP = value;
            }
        }
        
        /// <summary>
        /// ID Настроек тарифа операции - FETC
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42FETC", "p_nFETC")]
        private System.Nullable<decimal> FETC
        {
            get
            {
                this.CheckLoad();
                return this.nFETC;
            }
            set
            {
                this.nFETC = value;
            }
        }
        
        /// <summary>
        /// Тариф основания
        /// </summary>
        public QUARATOR.Financial.OperationFee.ROperationFee OperationFee
        {
            get
            {
                this.CheckLoad();
                if ((this.operationFee == null))
                {
                    if (this.MFGR.HasValue)
                    {
                        // Built from MFGR alone. When MFGR is null, OperationFee stays null and
                        // the check repeats on the next read.
                        this.operationFee = new QUARATOR.Financial.OperationFee.ROperationFee(this.MFGR.Value);
                    }
                }
                return this.operationFee;
            }
            set
            {
                this.operationFee = value;
                this.RaisePropertyChanged(() => this.OperationFee);
            }
        }
        
        /// <summary>
        /// Дата актуальности Тарифа
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C42ACTD", "p_dACTD")]
        public System.Nullable<System.DateTime> ActualDate
        {
            get
            {
                this.CheckLoad();
                return this.actualDate;
            }
            set
            {
                this.actualDate = value;
                this.RaisePropertyChanged(() => this.ActualDate);
            }
        }
    }
}
