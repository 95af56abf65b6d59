/*
 * Models a group check record, which is either a single check or a checkbook, holding its number
 * range, series, employee, current account, operation date and links to an operation and a primary
 * document. Fields are tied by attributes to the CHECKBOOK_RKO load, save and delete procedures,
 * and each stored getter calls CheckLoad first. Whether the record is a checkbook is derived from
 * RightRange: Name and UnitCount both read it, though with different tests. Employee and Account
 * are resolved from their IDs on each read rather than saved as objects.
 */
using System;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Групповой чек
    /// </summary>
    [RSavedClassPropertyAttribute("p_nCHID", "p_nCHID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("n81chst", "p_nCHST", "ApplicationStateID")]
    [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedureAttribute("CHECKBOOK_RKO.Check_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("CHECKBOOK_RKO.Check_Save", CallLoad = false)]
    [RDeleteProcedureAttribute("CHECKBOOK_RKO.Check_Delete", AutoAddErrorParam = true)]
    public class RGroupCheckRKO : RBusinessObject
    {
        /// <summary>
        /// Ссылка на первичный документ RKO (только для чековой книжки)
        /// </summary>
        private decimal? nSeid;
        /// <summary>
        /// Null means no primary document is linked.
        /// </summary>
        [RSavedPropertyAttribute("n81seid", "p_nSEID")]
        public decimal? OperationDocumentId
        {
            get
            {
                this.CheckLoad();
                return this.nSeid;
            }
            set
            {
                this.nSeid = value;
            }
        }

        /// <summary>
        /// Ссылка на родительский групповой чек (только для чека)
        /// </summary>
        private decimal? nParentObjectId;
        [RSavedPropertyAttribute("n81ptid", "p_nPTID")]
        public decimal? ParentObjectId
        {
            get
            {
                this.CheckLoad();
                return this.nParentObjectId;
            }
            set
            {
                this.nParentObjectId = value;
            }
        }

        /// <summary>
        /// Серия(только для чека)
        /// </summary>
        private string nSeries;
        [RSavedPropertyAttribute("n81chsr", "p_nCHSR")]
        public string Series
        {
            get
            {
                this.CheckLoad();
                return this.nSeries;
            }
            set
            {
                this.nSeries = value;
            }
        } 

        /// <summary>
        /// Начало диапазона номеров
        /// </summary>
        private decimal nLeftRange;
        [RSavedPropertyAttribute("n81lrng", "p_nLRNG")]
        public decimal LeftRange
        {
            get
            {
                this.CheckLoad();
                return this.nLeftRange;
            }
            set
            {
                this.nLeftRange = value;
                // Among the range and ID properties, only LeftRange raises a change notification;
                // RightRange, Series and the IDs set silently.
                this.RaisePropertyChanged(() => this.LeftRange);
            }
        }
        /// <summary>
        /// Окончание диапазона номеров
        /// </summary>
        private decimal? nRightRange;
        [RSavedPropertyAttribute("n81rrng", "p_nRRNG")]
        public decimal? RightRange
        {
            get
            {
                this.CheckLoad();
                return this.nRightRange;
            }
            set
            {
                this.nRightRange = value;
            }
        }
        /// <summary>
        /// Количество единиц
        /// </summary>
        public decimal? UnitCount
        {
            get
            {
                // With a positive right bound, the count is inclusive: LeftRange 101 and
                // RightRange 150 give 50. A null RightRange fails the "> 0" test, so the method
                // returns LeftRange itself rather than a count.
                if (this.RightRange > 0 &&
                    this.RightRange != null)
                {
                    return this.RightRange - this.LeftRange + 1;
                }
                else
                {
                    return this.LeftRange;
                }
            }
        }
        /// <summary>
        /// Название
        /// </summary>
        public string Name
        {
            // This tests only for null, while UnitCount tests for a positive value. A RightRange
            // of 0 is therefore named a checkbook, yet UnitCount returns LeftRange.
            get
            { 
                // если правая граница есть - то это чековая книжка
                if (this.RightRange != null)
                {
                    return "Чековая книжка";
                }
                return "Чек";
            }
        }
        

        /// <summary>
        /// Владелец (сотрудник) для которого выдаются чеки/чековая книжка
        /// </summary>
        private decimal nEmployeeId;
        [RSavedPropertyAttribute("n81emid", "p_nEMID")]
        public decimal EmployeeId
        {
            get
            {
                this.CheckLoad();
                return this.nEmployeeId;
            }
            set
            {
                this.nEmployeeId = value;
            }
        }

        /// <summary>
        /// Владелец(сотрудник) для которого выдаются чеки/чековая книжка (только для выдачи)
        /// </summary>
        public IUser Employee
        {
            get
            {
                // Nothing is cached; each read calls RUser.GetUser with the current EmployeeId.
                return RUser.GetUser(this.EmployeeId);
            }
        }

        /// <summary>
        /// Текущий счет
        /// </summary>
        private decimal nAccountId;
        [RSavedPropertyAttribute("n81acnc", "p_nACNC")]
        public decimal AccountId
        {
            get
            {
                this.CheckLoad();
                return this.nAccountId;
            }
            set
            {
                this.nAccountId = value;
            }
        }
        private RAccount objAccount;
        /// <summary>
        /// Текущий счет (только для приема)
        /// </summary>
        public RAccount Account
        {
            get
            {
                // With a non-zero AccountId, every read fetches the account again and overwrites
                // objAccount. With AccountId 0, the getter returns whatever was last stored.
                if (AccountId != 0)
                {
                    objAccount = RAccount.GetAccount(AccountId);
                }
                return objAccount;
            }
            set
            {
                // AccountId is left unchanged, so while AccountId is non-zero the stored object is
                // replaced on the next read.
                objAccount = value;
                this.NotifyPropertyChanged("Account");
            }
        }

        /// <summary>
        /// Дата операции
        /// </summary>
        private DateTime nOperationDate;
        [RSavedPropertyAttribute("n81opdt", "p_nOPDT")]
        public DateTime OperationDate
        {
            get
            {
                this.CheckLoad();
                return this.nOperationDate;
            }
            set
            {
                this.nOperationDate = value;
            }
        }

        private decimal? nFRID;
        /// <summary>
        /// Операция
        /// </summary>
        [RSavedPropertyAttribute("N81FRID", "p_nFRID")]
        public decimal? ReceiveSourceId
        {
            get
            {
                this.CheckLoad();
                return this.nFRID;
            }
            set
            {
                this.nFRID = value;
                this.NotifyPropertyChanged("ReceiveSourceId");
            }
        }
        /// <summary>
        /// Тип операции
        /// </summary>
        private decimal? nSOID;
        [RSavedPropertyAttribute("N81SOID", "p_nSOID")]
        public decimal? SourceTypeId
        {
            get
            {
                this.CheckLoad();
                return this.nSOID;
            }
            set
            {
                this.nSOID = value;
                this.NotifyPropertyChanged("SourceTypeId");
            }
        }

        public RGroupCheckRKO(string pSeries, decimal pLeftRange, decimal pRightRange, decimal pStatus)
            : base(true)
        {
           
        }

        public RGroupCheckRKO()
            : base(false)
        {
        }

        /// <summary>
        /// Passes the caller's flag to the base constructor, whereas the parameterless constructor
        /// always passes false.
        /// </summary>
        public RGroupCheckRKO(bool bNew)
            : base(bNew)
        {
        }

        /// <summary>
        /// The base initialization runs first; then the type ID is fixed to 1157 for every
        /// instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.TypeID = 1157;			
        }
    }
}
