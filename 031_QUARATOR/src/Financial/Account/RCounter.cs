/*
 * Represents a counter record whose values are read lazily and written back through
 * stored-procedure adapters. The class attributes load it with SH.GetCounterByID, bind ID to pOBID
 * as input on load and input-output on save, and mark instances as cacheable by the
 * business-object factory. Every property getter calls CheckLoad before returning its backing
 * field, and every setter raises a change notification. VirtSave and VirtDelete both copy the
 * current state into RSaveCounterAdapter, which runs SH.Save_Counter; the delete path differs only
 * in setting Deleted first. SaveCounterAdapter is a second adapter for SH.SaveCounter that copies
 * the same values under p-prefixed parameter names.
 */
using System;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.MetaObject;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.PropertyMetadata;
using QUARATOR.Common;
using QUARATOR.Data;
using QUARATOR.Business;
using QUARATOR.BusinessFactory.Attributes;
using QUARATOR.BusinessFactory.Pool;

namespace QUARATOR.Financial.Account
{
    [RBusinessFactoryCacheable] 
    
    [RSavedClassProperty("pOBID", "ID", LoadOraType = DbParameterType.Integer,
        LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer,
        SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "isNew", "New", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.Input)]
   
    [RLoadProcedure("SH.GetCounterByID", AutoAddErrorParam = false)]
    public class RCounter : RObject
    {
        /// <summary>
        /// Backing fields that are read only through the property getters below. Each getter calls
        /// CheckLoad first, so whatever loading CheckLoad performs happens before any value is
        /// returned.
        /// </summary>
        private string _counterName;
        private string _sequenceID;
        private int _type;
        private string _comment;
        private long _min;
        private long _max;
        private int _increment;
        private int _cyclicity;
        private string _template;
        private string _analyticalsign;
        private int _memberid;
        /// <summary>
        /// SequenceID and CounterName are both mapped to column T54SQNM, but only CounterName also
        /// names a save parameter (pSQNM). Setters here and below assign without calling CheckLoad,
        /// so setting a value does not force a load first.
        /// </summary>
        [RSavedProperty("T54SQNM")]
        [RValidateProperty]
        public string SequenceID
        {
            get
            {
                CheckLoad();
                return _sequenceID;
            }
            set
            {
                _sequenceID = value;
                NotifyPropertyChanged("SequenceID");
            }
        }

        [RSavedProperty("T54SQNM", "pSQNM")]
        [RValidateProperty]
        public string CounterName
        {
            get
            {
                CheckLoad();
                return _counterName;
            }
            set
            {
                _counterName = value;
                NotifyPropertyChanged("CounterName");
            }
        }

        /// <summary>
        /// CounterType is an int here, but RSaveCounterAdapter sends it to SH.Save_Counter as the
        /// decimal ClearEndDay parameter.
        /// </summary>
        [RSavedProperty("T54CLED", "pCLED")]
        [RValidateProperty]
        public int CounterType
        {
            get
            {
                CheckLoad();
                return _type;
            }
            set
            {
                _type = value;
                NotifyPropertyChanged("CounterType");
            }
        }

        [RSavedProperty("T54COMM", "pCOMM")]
        [RValidateProperty]
        public string Comment
        {
            get
            {
                CheckLoad();
                return _comment;
            }
            set
            {
                _comment = value;
                NotifyPropertyChanged("Comment");
            }
        }


        /// <summary>
        /// Min and Max are long values that the save adapter widens to the decimal MinValue and
        /// MaxValue parameters, so no range is lost on the way out.
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("T54MINV", "pMINV")]
        public long Min
        {
            get
            {
                CheckLoad();
                return _min;
            }
            set
            {
                _min = value;
                NotifyPropertyChanged("Min");
            }
        }

        [RSavedProperty("T54MAXV", "pMAXV")]
        [RValidateProperty]
        public long Max
        {
            get
            {
                CheckLoad();
                return _max;
            }
            set
            {
                _max = value;
                NotifyPropertyChanged("Max");
            }
        }

        [RSavedProperty("T54INCR", "pINCR")]
        [RValidateProperty]
        public int Increment
        {
            get
            {
                CheckLoad();
                return _increment;
            }
            set
            {
                _increment = value;
                NotifyPropertyChanged("Increment");
            }
        }

        [RSavedProperty("T54CYCL", "pCYCL")]
        [RValidateProperty]
        public int Cyclicity
        {
            get
            {
                CheckLoad();
                return _cyclicity;
            }
            set
            {
                _cyclicity = value;
                NotifyPropertyChanged("Cyclicity");
            }
        }

        [RValidateProperty]
        [RSavedProperty("T54TMPL", "pTMPL")]
        public string Template
        {
            get
            {
                CheckLoad();
                return _template;
            }
            set
            {
                _template = value;
                NotifyPropertyChanged("Template");
            }
        }

        /// <summary>
        /// Analyticalsign is sent to SH.Save_Counter as AnalyticalCodeMemberID, and Memberid below
        /// is sent as MemberStatusCode.
        /// </summary>
        [RSavedProperty("T54ACMI", "pACMI")]
        [RValidateProperty]
        public string Analyticalsign
        {
            get
            {
                CheckLoad();
                return _analyticalsign;
            }
            set
            {
                _analyticalsign = value;
                NotifyPropertyChanged("Analyticalsign");
            }
        }

        [RSavedProperty("T54MBST", "pMBST")]
        [RValidateProperty]
        public int Memberid
        {
            get
            {
                CheckLoad();
                return _memberid;
            }
            set
            {
                _memberid = value;
                NotifyPropertyChanged("Memberid");
            }
        }
        /// <summary>
        /// Passes every property straight to the base check; this override adds no counter-specific
        /// rule.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            return base.VirtCheckValue(propName, propValue);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Goes through the shared business-object factory, and the class is marked
        /// RBusinessFactoryCacheable, so a repeated id may return the same instance. The as-cast
        /// yields null if the factory returns something other than an RCounter.
        /// </summary>
        public static RCounter GetCounterById(decimal id)
        {
            return RBusinessObjectFactory.Current.GetObject(id, typeof (RCounter)) as RCounter;
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deleted must be set before the adapter is built, because the adapter constructor
            // copies counter.Deleted into its Deleted parameter. Setting it afterwards would send
            // a plain save.
            Deleted = true;
            var adapter = new RSaveCounterAdapter(this);
            adapter.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            var adapter = new RSaveCounterAdapter(this);
            adapter.Execute(provider);

            // The adapter binds ID as an input-output parameter, so after Execute it holds the
            // value the procedure left there. Copying it back gives a newly created counter the
            // identifier the database assigned.
            ID = adapter.ID;
        }
    }

    /// <summary>
    /// Maps counter values to the p-prefixed parameters of SH.SaveCounter, with the error parameter
    /// added automatically. Unlike RSaveCounterAdapter, it carries no SequenceID, New or Deleted
    /// value.
    /// </summary>
    [RServiceName("SH.SaveCounter", AutoAddErrorParam = true)]
    internal class SaveCounterAdapter : RExecServiceAdapter
    {
        [RServiceProperty("pOBID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Integer)]
        public decimal ID { get; set; }

        [RServiceProperty("pSQNM")]
        public string CounterName { get; set; }

        [RServiceProperty("pCLED")]
        public int Type { get; set; }

        [RServiceProperty("pCOMM")]
        public string Comment { get; set; }

        [RServiceProperty("pMINV")]
        public long Min { get; set; }

        [RServiceProperty("pMAXV")]
        public long Max { get; set; }

        [RServiceProperty("pINCR")]
        public int Increment { get; set; }

        [RServiceProperty("pCYCL")]
        public int Cyclicity { get; set; }

        [RServiceProperty("pTMPL")]
        public string Template { get; set; }

        [RServiceProperty("pACMI")]
        public string Analyticalsign { get; set; }

        [RServiceProperty("pMBST")]
        public int Memberid { get; set; }

        public SaveCounterAdapter(RCounter counter)
        {
            // Takes a snapshot of the counter at construction time through its getters, so an
            // unloaded counter is checked for loading here. An adapter that has already been built
            // does not see later changes to the counter.
            ID = counter.ID;
            CounterName = counter.CounterName;
            Type = counter.CounterType;
            Comment = counter.Comment;
            Min = counter.Min;
            Max = counter.Max;
            Increment = counter.Increment;
            Cyclicity = counter.Cyclicity;
            Template = counter.Template;
            Analyticalsign = counter.Analyticalsign;
            Memberid = counter.Memberid;
        }
    }

    /// <summary>
    /// Serves as the single adapter for both save and delete: the procedure receives the New and
    /// Deleted flags alongside the data. Values come only from the constructor snapshot, and ID is
    /// the one input-output parameter.
    /// </summary>
    [RServiceName("SH.Save_Counter", AutoAddErrorParam = true)]
    class RSaveCounterAdapter : RExecServiceAdapter
    {
        [RServiceProperty("ID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType= DbParameterType.Integer)]
        public decimal ID { get; private set; }

        [RServiceProperty("SequenceID")]
        public string SequenceID { get; private set; }

        [RServiceProperty("SequenceName")]
        public string SequenceName { get; private set; }
        
        [RServiceProperty("ClearEndDay")]
        public decimal ClearEndDay { get; private set; }

        [RServiceProperty("Comment")]
        public string Comment { get; private set; }

        [RServiceProperty("MinValue")]
        public decimal MinValue { get; private set; }

        [RServiceProperty("MaxValue")]
        public decimal MaxValue { get; private set; }

        [RServiceProperty("Increment")]
        public decimal Increment { get; private set; }

        [RServiceProperty("Cycle")]
        public decimal Cycle { get; private set; }

        [RServiceProperty("SequenceTemplate")]
        public string SequenceTemplate { get; private set; }

        [RServiceProperty("MemberStatusCode")]
        public decimal MemberStatusCode { get; private set; }

        [RServiceProperty("AnalyticalCodeMemberID")]
        public string AnalyticalCodeMemberID { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        /// <summary>
        /// Reading through the counter's getters triggers CheckLoad on an unloaded counter. Int and
        /// long values widen to decimal without loss; for example, Min = 1 and Max = 999999 go out
        /// as 1m and 999999m.
        /// </summary>
        public RSaveCounterAdapter(RCounter counter)
        {
            ID = counter.ID;
            SequenceID = counter.SequenceID;
            SequenceName = counter.CounterName;
            ClearEndDay = counter.CounterType;
            Comment = counter.Comment;
            MinValue = counter.Min;
            MaxValue = counter.Max;
            Increment = counter.Increment;
            Cycle = counter.Cyclicity;
            SequenceTemplate = counter.Template;
            MemberStatusCode = counter.Memberid;
            AnalyticalCodeMemberID = counter.Analyticalsign;
            New = counter.New;
            Deleted = counter.Deleted;
        }
    }
}
