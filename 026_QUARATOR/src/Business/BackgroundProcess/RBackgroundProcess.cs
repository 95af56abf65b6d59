/*
 * Represents one background process record as a business object whose saved properties are
 * declared by attributes. The class attributes name the load procedure and map Name, ID and
 * ApplicationStateID. Each public getter calls CheckLoad before returning its field. Setters are
 * private and raise a change notification for their property. The decimal Flags value is mirrored
 * into a flags enum, and IsSqlTraceEnabled and IsDoneInCount read their bits from that enum.
 * GetServerBPCount is a static helper that runs a service adapter on a pooled save provider and
 * returns the count it outputs.
 */
namespace QUARATOR.Business.BackgroundProcess
{
    [QUARATOR.Common.RSavedClassProperty("d03prtp", "", "Name")]
    [QUARATOR.Common.RSavedClassProperty("p_nSTID", "", "ID", LoadOraType=QUARATOR.Common.DbParameterType.Decimal, LoadDirection=System.Data.ParameterDirection.Input)]
    [QUARATOR.Common.RSavedClassProperty("d03stat", "", "ApplicationStateID")]
    [QUARATOR.Common.RLoadProcedure("JOBUTILS.BackgroundWorker_GetCRS", AutoAddErrorParam=false)]
    public class RBackgroundProcess : QUARATOR.Common.RBusinessObject
    {
        public RBackgroundProcess() : 
                base(false)
        {
        }
        public RBackgroundProcess(decimal p_nID) : 
                base(p_nID)
        {
        }
        private System.Nullable<decimal> nOperationID;
        private System.Nullable<System.DateTime> dtStart;
        private System.Nullable<System.DateTime> dtEnd;
        private string sErrorCodes;
        private string sErrorParameters;
        private string sLog;
        private System.Nullable<decimal> nSessionID;
        private System.Nullable<decimal> nSessionSerialNumber;
        private string sProcedureArgument;
        /// <summary>
        /// Not nullable, unlike most fields here. Its setter keeps enumPropertiesFlags in step with
        /// it, so a zero value means no flag bits are set.
        /// </summary>
        private decimal nFlags;
        /// <summary>
        /// Decoded copy of nFlags. The two boolean flag properties read and change only this field.
        /// </summary>
        private QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags enumPropertiesFlags;
        private string sLogin;
        private string sCompName;
        private System.Nullable<decimal> nDone;
        private string sProcedureName;
        private System.Nullable<System.DateTime> dtLastLogAppend;
        private System.Nullable<decimal> nJobID;
        private System.Nullable<decimal> nUserID;
        
        /// <summary>
        /// Asks the pool for a provider, runs the adapter on it and returns the adapter's output
        /// count. The count is nullable and is passed back unchanged.
        /// </summary>
        public static System.Nullable<decimal> GetServerBPCount()
        {
            // A new adapter is created per call, so no output value carries over between calls.
            QUARATOR.Business.BackgroundProcess.Service.GetServerBPCountAdapter adapter = new QUARATOR.Business.BackgroundProcess.Service.GetServerBPCountAdapter();
            // The using block disposes the provider even when Execute throws.
            using (QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider()) {
                // Locking on the provider instance serializes this execution with any other code
                // that locks the same instance.
                lock (provider) {
                    ((QUARATOR.Common.RBaseExecServiceAdapter)(adapter)).Execute(provider);
                }
            }
            // Read after the provider is released. The adapter holds its own copy of the output.
            return adapter.ServerBPCount;
        }
        
        /// <summary>
        /// Runs the base initialization first and then fixes the type to the BackgroundProcess
        /// standard type.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(QUARATOR.Core.RObjectStandardTypes.BackgroundProcess);
        }
        
        /// <summary>
        /// The same pattern holds for every saved property below. The getter calls CheckLoad before
        /// returning the backing field, and the private setter stores the value and raises
        /// NotifyPropertyChanged with a lambda naming the property.
        /// </summary>
        [QUARATOR.Common.RSavedProperty("d03opid", "")]
        public System.Nullable<decimal> OperationID
        {
            get
            {
                this.CheckLoad();
                return this.nOperationID;
            }
            private set
            {
                this.nOperationID = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.OperationID);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03dbeg", "")]
        public System.Nullable<System.DateTime> StartDate
        {
            get
            {
                this.CheckLoad();
                return this.dtStart;
            }
            private set
            {
                this.dtStart = value;
                this.NotifyPropertyChanged<System.Nullable<System.DateTime>>(() => this.StartDate);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03dend", "")]
        public System.Nullable<System.DateTime> EndDate
        {
            get
            {
                this.CheckLoad();
                return this.dtEnd;
            }
            private set
            {
                this.dtEnd = value;
                this.NotifyPropertyChanged<System.Nullable<System.DateTime>>(() => this.EndDate);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03errs", "")]
        public string ErrorCodes
        {
            get
            {
                this.CheckLoad();
                return this.sErrorCodes;
            }
            private set
            {
                this.sErrorCodes = value;
                this.NotifyPropertyChanged<string>(() => this.ErrorCodes);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03errp", "")]
        public string ErrorParameters
        {
            get
            {
                this.CheckLoad();
                return this.sErrorParameters;
            }
            private set
            {
                this.sErrorParameters = value;
                this.NotifyPropertyChanged<string>(() => this.ErrorParameters);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03prot", "")]
        public string Log
        {
            get
            {
                this.CheckLoad();
                return this.sLog;
            }
            private set
            {
                this.sLog = value;
                this.NotifyPropertyChanged<string>(() => this.Log);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03ssid", "")]
        public System.Nullable<decimal> SessionID
        {
            get
            {
                this.CheckLoad();
                return this.nSessionID;
            }
            private set
            {
                this.nSessionID = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.SessionID);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03srnm", "")]
        public System.Nullable<decimal> SessionSerialNumber
        {
            get
            {
                this.CheckLoad();
                return this.nSessionSerialNumber;
            }
            private set
            {
                this.nSessionSerialNumber = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.SessionSerialNumber);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03parm", "")]
        public string ProcedureArgument
        {
            get
            {
                this.CheckLoad();
                return this.sProcedureArgument;
            }
            private set
            {
                this.sProcedureArgument = value;
                this.NotifyPropertyChanged<string>(() => this.ProcedureArgument);
            }
        }
        
        /// <summary>
        /// Private, yet it carries RSavedProperty like the public ones. The setter truncates the
        /// decimal to uint and casts that to the flags enum, so 5 gives numeric bits 1 and 4. A
        /// negative value or one above uint.MaxValue makes the decimal-to-uint cast throw
        /// OverflowException.
        /// </summary>
        [QUARATOR.Common.RSavedProperty("d03flag", "")]
        private decimal Flags
        {
            get
            {
                this.CheckLoad();
                return this.nFlags;
            }
            set
            {
                this.nFlags = value;
                this.enumPropertiesFlags = ((QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags)(((uint)(this.nFlags))));
                // Both boolean properties derive from the enum just set, so they are notified
                // along with Flags.
                this.NotifyPropertyChanged<decimal>(() => this.Flags);
                this.NotifyPropertyChanged<bool>(() => this.IsSqlTraceEnabled);
                this.NotifyPropertyChanged<bool>(() => this.IsDoneInCount);
            }
        }
        
        /// <summary>
        /// Reads the SqlTrace bit from enumPropertiesFlags without calling CheckLoad. It reflects
        /// whatever the last Flags or flag assignment left there, and before any assignment the
        /// field holds zero.
        /// </summary>
        public bool IsSqlTraceEnabled
        {
            get
            {
                return QUARATOR.Core.BitUtility.BitGet(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.SqlTrace);
            }
            // Sets or clears the SqlTrace bit in enumPropertiesFlags through BitUtility. It then
            // raises change events for this property and for Flags.
            private set
            {
                if (value) {
                    this.enumPropertiesFlags = QUARATOR.Core.BitUtility.BitSet(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.SqlTrace);
                }
                else {
                    this.enumPropertiesFlags = QUARATOR.Core.BitUtility.BitClear(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.SqlTrace);
                }
                this.RaisePropertyChanged<bool>(() => this.IsSqlTraceEnabled);
                this.RaisePropertyChanged<decimal>(() => this.Flags);
            }
        }
        
        /// <summary>
        /// Uses the same bit handling as IsSqlTraceEnabled, applied to the DoneInCount bit.
        /// </summary>
        public bool IsDoneInCount
        {
            get
            {
                return QUARATOR.Core.BitUtility.BitGet(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.DoneInCount);
            }
            private set
            {
                if (value) {
                    this.enumPropertiesFlags = QUARATOR.Core.BitUtility.BitSet(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.DoneInCount);
                }
                else {
                    this.enumPropertiesFlags = QUARATOR.Core.BitUtility.BitClear(this.enumPropertiesFlags, QUARATOR.Business.BackgroundProcess.RBackgroundProcessPropertiesFlags.DoneInCount);
                }
                this.NotifyPropertyChanged<bool>(() => this.IsDoneInCount);
                this.NotifyPropertyChanged<decimal>(() => this.Flags);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03logn", "")]
        public string UserLogin
        {
            get
            {
                this.CheckLoad();
                return this.sLogin;
            }
            private set
            {
                this.sLogin = value;
                this.NotifyPropertyChanged<string>(() => this.UserLogin);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03comp", "")]
        public string ComputerName
        {
            get
            {
                this.CheckLoad();
                return this.sCompName;
            }
            private set
            {
                this.sCompName = value;
                this.NotifyPropertyChanged<string>(() => this.ComputerName);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03done", "")]
        public System.Nullable<decimal> Done
        {
            get
            {
                this.CheckLoad();
                return this.nDone;
            }
            private set
            {
                this.nDone = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.Done);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03stmt", "")]
        public string ProcedureName
        {
            get
            {
                this.CheckLoad();
                return this.sProcedureName;
            }
            private set
            {
                this.sProcedureName = value;
                this.NotifyPropertyChanged<string>(() => this.ProcedureName);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03pdat", "")]
        public System.Nullable<System.DateTime> LastLogAppendDate
        {
            get
            {
                this.CheckLoad();
                return this.dtLastLogAppend;
            }
            private set
            {
                this.dtLastLogAppend = value;
                this.NotifyPropertyChanged<System.Nullable<System.DateTime>>(() => this.LastLogAppendDate);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("d03jbid", "")]
        public System.Nullable<decimal> JobID
        {
            get
            {
                this.CheckLoad();
                return this.nJobID;
            }
            private set
            {
                this.nJobID = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.JobID);
            }
        }
        
        [QUARATOR.Common.RSavedProperty("t25emid", "")]
        public System.Nullable<decimal> UserID
        {
            get
            {
                this.CheckLoad();
                return this.nUserID;
            }
            private set
            {
                this.nUserID = value;
                this.NotifyPropertyChanged<System.Nullable<decimal>>(() => this.UserID);
            }
        }
    }
}
