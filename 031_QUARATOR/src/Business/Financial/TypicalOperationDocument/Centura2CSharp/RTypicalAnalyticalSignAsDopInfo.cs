/*
 * Models an analytical sign whose content is an additional-info base record, identified by an
 * object type and a category read from the row. Loading keeps those two numbers in private fields
 * and drops any cached record, and the AddInfoBase getter resolves the record on first read.
 * Saving reads MBST and INCD back from the resolved record and sends them through the insert or
 * update routine, together with the name, comment, source and typical document ID.
 */
using System.Data;

using QUARATOR.AddInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    internal class RTypicalAnalyticalSignAsDopInfo : RTypicalAnalyticalSign
    {
        private RAddInfoBaseRecord m_AddInfoBaseRecord;
        private decimal _mbst;
        private decimal _incd;

        #region Constructors

        public RTypicalAnalyticalSignAsDopInfo(RFinancialAccountingSxema typicalOperationDocument)
            : base(typicalOperationDocument)
        {
        }

        #endregion

        #region Public properties

        public RAddInfoBaseRecord AddInfoBase
        {
            get
            {
                CheckLoad();
                // The lookup runs only when nothing is cached and both numbers are positive. If
                // Find yields null, the field stays null and each later read repeats the lookup.
                if (this.m_AddInfoBaseRecord == null && this._mbst > 0 && this._incd > 0)
                {
                    AddInfoB87RecordList BaseCollection = new AddInfoB87RecordList(this._mbst, true);
                    this.m_AddInfoBaseRecord = BaseCollection.Find(this._incd);
                }
                return this.m_AddInfoBaseRecord;
            }
            set
            {
                this.m_AddInfoBaseRecord = value;
                RaisePropertyChanged(() => this.AddInfoBase);
            }
        }

        [RSavedProperty("N07MBST")]
        internal decimal MBST
        {
            get
            {
                // The value comes from the resolved record, not from the number the setter stored.
                // With the field at 5 but no record found, this returns 0, and 0 is what gets
                // saved.
                return System.Convert.ToDecimal(this.AddInfoBase != null ? this.AddInfoBase.ObjectTypeID : 0);
            }
            set
            {
                this._mbst = value;
            }
        }

        [RSavedProperty("N07INCD")]
        private decimal INCD
        {
            get
            {
                return System.Convert.ToDecimal(this.AddInfoBase != null ? this.AddInfoBase.CategoryID : 0);
            }
            set
            {
                this._incd = value;
            }
        }

        [RSavedProperty("N07OTYP")]
        public RAnalyticalSignObjectSource AnalyticalSignObjectSource
        {
            get
            {
                CheckLoad();
                return this.m_AnalyticalSignObjectSource;
            }
            set
            {
                this.m_AnalyticalSignObjectSource = value;
                RaisePropertyChanged(() => this.AnalyticalSignObjectSource);
            }
        }

        #endregion

        #region

        protected override void VirtLoad(IDataRecord reader)
        {
            base.VirtLoad(reader);
            AnalyticalSignObjectSource = (RAnalyticalSignObjectSource)System.Convert.ToInt32(reader["N07OTYP"]);
            // Cleared before the new numbers are stored, so the next read resolves against this
            // row rather than returning a record from earlier data.
            this.AddInfoBase = null;
            this._mbst = System.Convert.ToDecimal(reader["N07MBST"]);
            this._incd = System.Convert.ToDecimal(reader["N07INCD"]);
            if (this.IsEditMode)
                this.SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            base.VirtSave(provider);
            if (this.New || this.Changed || this.IsLoadedFromXml)
            {
                RTypicalUserAnalyticalSignInsertService service = null;
                // A new or renamed sign goes to the insert routine and everything else goes to
                // update. Unlike the expression sign, a sign loaded from XML with its name
                // unchanged uses update. SQL and IDLS are left unset here.
                if (this.New || OldName != this.Name)
                    service = new RTypicalUserAnalyticalSignInsertService();
                else
                    service = new RTypicalUserAnalyticalSignUpdateService();

                service.Code = this.Name;
                service.Name = this.Comment;
                service.OTYP = (int)this.AnalyticalSignObjectSource;
                service.TypicalDocumentID = this.FinancialAccountingSxema.TypicalOperationDocument.ID;
                service.MBST = this.MBST;
                service.INCD = this.INCD;

                service.Execute(provider);
            }
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);
            // Requires the source to implement IName; otherwise the cast yields null and reading
            // Name throws.
            this.Name = (source as IName).Name;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            return base.VirtValidateBeforeSaving(provider);
        }

        private RAnalyticalSignObjectSource m_AnalyticalSignObjectSource;

        #endregion
    }
}
