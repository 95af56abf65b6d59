/*
 * Represents one document inside a bank operation and persists it through service objects. A
 * document holds its primary and secondary object ids, types and divisions, the typical document
 * it follows, its creation phase and its last completed phase, all loaded lazily from a single row
 * by id. Named parameters are read on demand through the indexer, cached in Parameters, and
 * written back on every save after the document row itself. CompleteElement and RollbackElement
 * move LastCompletedPhase relative to the operation's current phase and remember the prior value
 * so VirtOnRollback can restore it; IsCompleted compares the two. Older parameter records go
 * through OldParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.BusinessFactory.Selectors;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.BankOperation.Service;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Services;
using System.Data;
using QUARATOR.BankOperation.Errors;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Metadata;

namespace QUARATOR.BankOperation
{
    public class ROperationDocument : RObject, IOperationDocument, IDraftOperationDocument
    {
        /// <summary>
        /// Selects how IsCompleted reads LastCompletedPhase; it is set only from outside and is
        /// neither loaded nor saved here.
        /// </summary>
        private bool m_bRollback;
        long? m_ParentSEID;
        int m_nCreatePhase;
        int m_nLastCompletedPhase;
        /// <summary>
        /// Value of LastCompletedPhase just before the last save, complete or rollback step;
        /// VirtOnRollback copies it back.
        /// </summary>
        int m_nSavedLastCompletedPhase;
        /// <summary>
        /// Operation id read from N02OPID; BankOperation resolves it only when no operation object
        /// was supplied.
        /// </summary>
        long m_OperationID;
        long m_PrimaryObjectID;
        long m_SecondaryObjectID;
        long m_PrimaryObjectBaseTypeID;
        long m_PrimaryObjectTypeID;
        long m_SecondaryObjectBaseTypeID;
        long m_SecondaryObjectTypeID;
        long m_PrimaryObjectDivisionID;
        long m_SecondaryObjectDivisionID;
        long m_nTypicalOperationDocumentID;
        /// <summary>
        /// Constructor for a new document. Storing the operation up front lets the BankOperation
        /// getter return it without CheckLoad, since there is no row yet to load.
        /// </summary>
        public ROperationDocument(IBankOperation bankOperation)
        {
            BankOperation = bankOperation;
        }
        /// <summary>
        /// Wraps an existing id; fields are filled lazily on the first CheckLoad.
        /// </summary>
        public ROperationDocument(decimal id) : base()
        {
            SetID(id);
        }
        public ROperationDocument() : base()
        {

        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        #region IParameter
        /// <summary>
        /// Asks the parameter service for one name of this document and turns the reported type
        /// code into a wrapper: N gives a number, B a boolean, D a date taken from DateValue rather
        /// than the text, and anything else a string. An empty type code means not found, so null
        /// is returned and nothing is cached; the next read of that name queries again.
        /// </summary>
        private INamedNullableValue LoadParameter(string name)
        {	// load single parameter
            INamedNullableValue parameter = null;
            var querySvc = new RGetParamValueService();
            querySvc.OperationDocumentID = ID;
            querySvc.Name = name;
            querySvc.Execute();


            string strType = querySvc.ParameterType;
            string strValue = querySvc.Value;
            if (!string.IsNullOrEmpty(strType))
            {
				// create parameter
                DataTypeWrapper dt = null;
                if (strType == "N")
                {
                    var dtN = new QUARATOR.Core.NumberWrapper(strValue);
                    dt = dtN;
                }
                else if (strType == "B")
                {
                    var dtB = new QUARATOR.Core.BoolWrapper(strValue);
                    dt = dtB;
                }
                else if (strType == "D")
                {
                    var dtD = new QUARATOR.Core.DateWrapper();
                    dtD.Value = querySvc.DateValue;
                    dt = dtD;
                }
                else
                {
                    var dtS = new QUARATOR.Core.StringWrapper(strValue);
                    dt = dtS;
                }
                parameter = new RNamedNullableValue(name, dt);
				// save loaded parameter into parameters
                Parameters.Add(parameter);
				// save info about loaded parameter to be able to perform valid Save
                m_LoadedParameters.Add(parameter);
            }
            return parameter;
        }
        /// <summary>
        /// Cached parameters win, and only a miss triggers LoadParameter. A name unknown to both
        /// the cache and the service yields null rather than throwing.
        /// </summary>
        public IDataWrapper this[string name]
        {
            get
            {
                IDataWrapper parameterValue = null;

                var parameter = Parameters[name];
                if (parameter == null)
                {
                    parameter = LoadParameter(name);
                }

                if (parameter != null)
                {
                    parameterValue = parameter.Value;
                }

                return parameterValue;
            }
            set
            {
                // A null reference throws ArgumentNullException; a wrapper whose IsNull is true is
                // accepted and later left out by FillParametersToN14.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // A name not yet cached is added as a new record without querying the stored
                // value. It is therefore absent from m_LoadedParameters, and the count test in
                // IsParametersChanged notices it.
                var paramRecord = Parameters[name] as RNamedNullableValue;
                if (paramRecord == null)
                {
                    paramRecord = new RNamedNullableValue(name);
                    Parameters.Add(paramRecord as INamedNullableValue);
                }
				// Changed function marks this item as being changed. (for Save method).
                paramRecord.Value = value;
            }

        }
		// Custom colection for RNamedNullableValue with key as Name of INamedNullableValue
        public INamedNullableValueList Parameters
        {
            get
            {
                // Both lists are created together on first access, so any code that reads
                // m_LoadedParameters must touch Parameters first.
                RNamedNullableValueListBase parameters = m_Parameters;
                if (parameters == null)
                {
                    parameters = new RNamedNullableValueList();
                    m_Parameters = parameters;
                    m_LoadedParameters = new RNamedNullableValueList();
                }
                return parameters;

            }
        }
        // store usually operation type data parameters list
        RNamedNullableValueListBase m_Parameters;
        // keeps info about all parameters that has already been loaded to be able to perform valid Save() 
        RNamedNullableValueListBase m_LoadedParameters;


        #endregion






        #region ParametersFor before O520

        /// <summary>
        /// Loaded once for the ID current at first access and cached after that, so later ID
        /// changes do not reload it.
        /// </summary>
        internal RDocumentParametersCollection OldParameters
        {
            get
            {	// non null
                RDocumentParametersCollection parameters = m_OldParameters;
                if (parameters == null)
                {
                    parameters = new RDocumentParametersCollection();
                    parameters.DocumentID = ID;
                    parameters.Load();
                    m_OldParameters = parameters;
                }
                return parameters;
            }
        }


        RDocumentParametersCollection m_OldParameters;
        #endregion
        #region Properties









        /// <summary>
        /// The setter casts decimal to long, dropping any fraction and throwing OverflowException
        /// outside the long range; the other decimal id setters below do the same.
        /// </summary>
        [RSavedProperty("N02FDID")]
        public decimal SourceDocumentID
        {
            get
            {
                CheckLoad();
                return m_SourceDocumentID;
            }
            set
            {
                m_SourceDocumentID = (long)value;
            }
        }
        [RSavedProperty("N02PHID")]
        public int CreatedPhase
        {
            get
            {
                CheckLoad();
                return m_nCreatePhase;
            }
            set
            {
                m_nCreatePhase = value;
            }
        }
        /// <summary>
        /// Private setter: only VirtLoad, CompleteElement, RollbackElement and VirtOnRollback
        /// change it.
        /// </summary>
        [RSavedProperty("N02PHLT")]
        public int LastCompletedPhase
        {
            get
            {
                CheckLoad();
                return m_nLastCompletedPhase;
            }
            private set
            {
                m_nLastCompletedPhase = value;
            }
        }
        [RSavedProperty("N02DCID")]
        public decimal PrimaryObjectID
        {
            get
            {
                CheckLoad();
                return m_PrimaryObjectID;
            }
            set
            {
                m_PrimaryObjectID = (long)value;
            }
        }
        /// <summary>
        /// A base type of 0 means there is no primary object and gives null. Otherwise the factory
        /// is asked on every read, and nothing is cached here.
        /// </summary>
        public IObject PrimaryObject
        {
            get
            {
                IObject primarayObject = null;
                if (PrimaryObjectBaseTypeID != 0L)
                {
                    primarayObject = RBusinessObjectFactory.Current.GetObject(PrimaryObjectID, PrimaryObjectBaseTypeID);
                }
                return primarayObject;

            }
        }
        /// <summary>
        /// Same rule as PrimaryObject, keyed on the secondary base type.
        /// </summary>
        public IObject SecondaryObject
        {
            get
            {
                IObject secondaryObject = null;
                if (SecondaryObjectBaseTypeID != 0L)
                {
                    secondaryObject = RBusinessObjectFactory.Current.GetObject(SecondaryObjectID, SecondaryObjectBaseTypeID);
                }
                return secondaryObject;

            }
        }
        [RSavedProperty("N02SDID")]
        public decimal SecondaryObjectID
        {
            get
            {
                CheckLoad();
                return m_SecondaryObjectID;
            }
            set
            {
                m_SecondaryObjectID = (long)value;
            }
        }
        [RSavedProperty("N02PSID")]
        public decimal? ParentDocumentID
        {
            get
            {
                CheckLoad();
                return m_ParentSEID;
            }
            set
            {
                m_ParentSEID = (long?)value;
            }
        }
        /// <summary>
        /// The real type ids have private setters and are filled only by VirtLoad; VirtSave sends
        /// the base type ids, not these.
        /// </summary>
        [RSavedProperty("N02DCTP_REAL")]
        public long PrimaryObjectTypeID
        {
            get
            {
                CheckLoad();
                return m_PrimaryObjectTypeID;
            }
            private set
            {
                m_PrimaryObjectTypeID = value;
            }
        }
        [RSavedProperty("N02DCTP")]
        public long PrimaryObjectBaseTypeID
        {
            get
            {
                CheckLoad();
                return m_PrimaryObjectBaseTypeID;
            }
            set
            {
                m_PrimaryObjectBaseTypeID = value;
            }
        }
        [RSavedProperty("N02SDTP_REAL")]
        public long SecondaryObjectTypeID
        {
            get
            {
                CheckLoad();
                return m_SecondaryObjectTypeID;
            }
            private set
            {
                m_SecondaryObjectTypeID = value;
            }
        }


        [RSavedProperty("N02SDTP")]
        public long SecondaryObjectBaseTypeID
        {
            get
            {
                CheckLoad();
                return m_SecondaryObjectBaseTypeID;
            }
            set
            {
                m_SecondaryObjectBaseTypeID = value;
            }
        }
        [RSavedProperty("N02DWID")]
        public decimal PrimaryObjectDivisionID
        {
            get
            {
                CheckLoad();
                return m_PrimaryObjectDivisionID;
            }
            set
            {
                m_PrimaryObjectDivisionID = (long)value;
            }
        }
        [RSavedProperty("N02SWID")]
        public decimal SecondaryObjectDivisionID
        {
            get
            {
                CheckLoad();
                return m_SecondaryObjectDivisionID;
            }
            set
            {
                m_SecondaryObjectDivisionID = (long)value;
            }
        }

        [RSavedProperty("N02IDTP")]
        public decimal TypicalOperationDocumentID
        {
            get
            {
                CheckLoad();
                return m_nTypicalOperationDocumentID;
            }
            // Notifies both the id and TypicalOperationDocument, because the latter is looked up
            // from the id on every read.
            set
            {
                m_nTypicalOperationDocumentID = (long)value;
                NotifyPropertyChanged(() => TypicalOperationDocumentID);
                NotifyPropertyChanged(() => TypicalOperationDocument);
            }
        }
        /// <summary>
        /// Fetched anew from the id on each read; an id of 0 is passed on as it is.
        /// </summary>
        public ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                return RTypicalOperationDocument.GetTypicalOperationDocument(TypicalOperationDocumentID);
            }
        }
        #endregion

        #region CompleteDocument, RollBackDocument, IsRollBack, IsCompleted

        /// <summary>
        /// Same as the two-argument overload with no incoming errors.
        /// </summary>
        public void CompleteElement(IRSaveProvider provider)
        {
            CompleteElement(provider, null);
        }

        /// <summary>
        /// The prior phase is stored before LastCompletedPhase moves to the current phase, so
        /// VirtOnRollback can undo the move. Incoming errors are handed to the service, and
        /// whatever the service holds afterwards is appended to this.Errors. Example: with current
        /// phase 3 and LastCompletedPhase 1, the saved value becomes 1 and the new one 3, and
        /// IsCompleted in forward mode is true because 3 ≥ 3.
        /// </summary>
        public void CompleteElement(IRSaveProvider provider, IErrorCollection errors)
        {
            // When errors is null, the Errors getter creates a fresh collection on the next read,
            // so AddRange below always has a target.
            this.Errors = errors;
            // save to oll value
            m_nSavedLastCompletedPhase = LastCompletedPhase;
            LastCompletedPhase = this.BankOperation.CurrentPhaseNumber;

            var obj = new RCompleteOperationDocumentService();
            obj.OperationDocumentID = ID;
            if (errors != null)
            {
                obj.Errors = errors.Errors;
                obj.ErrorParams = errors.ErrorParams;
            }
            obj.CompletePhaseNumber = this.BankOperation.CurrentPhaseNumber;
            obj.Execute(provider);
            var err = new RErrorCollection(obj.Errors, obj.ErrorParams);
            this.Errors.AddRange(err);
        }

        public void RollbackElement(IRSaveProvider provider)
        {
            RollbackElement(provider, null);
        }

        /// <summary>
        /// Sets LastCompletedPhase one below the current phase: current 3 gives 2, which
        /// IsCompleted in rollback mode reads as done because 2 &lt; 3. The prior value is kept for
        /// VirtOnRollback.
        /// </summary>
        public void RollbackElement(IRSaveProvider provider, IErrorCollection errors)
        {
            this.Errors = errors;
            // save to oll value
            m_nSavedLastCompletedPhase = LastCompletedPhase;
            LastCompletedPhase = this.BankOperation.CurrentPhaseNumber - 1;
            var obj = new RRollbackOperationDocumentService();
            obj.OperationDocumentID = ID;
            if (errors != null)
            {
                obj.Errors = errors.Errors;
                obj.ErrorParams = errors.ErrorParams;
            }
            obj.RollbackPhaseNumber = this.BankOperation.CurrentPhaseNumber;
            obj.Execute(provider);
        }
        public bool IsRollback
        {
            get
            {
                return m_bRollback;
            }
            set
            {
                m_bRollback = value;
            }
        }
        /// <summary>
        /// Returns true if element is completed
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                // Rollback mode counts a document as done once its last completed phase has
                // dropped below the current phase; forward mode counts it done once that phase has
                // reached or passed the current one.
                if (IsRollback)
                    return LastCompletedPhase < BankOperation.CurrentPhaseNumber;
                else
                    return LastCompletedPhase >= BankOperation.CurrentPhaseNumber;
            }
        }

        IErrorCollection m_ErrorCollection;
        /// <summary>
        /// Never returns null: a missing collection, including one cleared by assigning null, is
        /// replaced by a new empty one on the next read.
        /// </summary>
        public IErrorCollection Errors
        {
            get
            {
                IErrorCollection errors = m_ErrorCollection;
                if (errors == null)
                {
                    errors = new RErrorCollection();
                    m_ErrorCollection = errors;
                }
                return errors;
            }
            set
            {
                m_ErrorCollection = value;
            }
        }
        /// <summary>
        /// Saved text form of the errors: both members are appended back to back with no separator,
        /// and there is only a getter.
        /// </summary>
        [RSavedProperty("N02ERRS")]
        private String StrErrors
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(this.Errors.Errors);
                sb.Append(this.Errors.ErrorParams);
                return sb.ToString();
            }
        }

        #endregion
        /// <summary>
        /// For a loaded document, CheckLoad fills m_OperationID, the operation is looked up by that
        /// id, and the result is cached. A document built with an operation returns it directly.
        /// </summary>
        public IBankOperation BankOperation
        {
            get
            {
                if (m_BankOperation == null)
                {
                    CheckLoad();
                    m_BankOperation = RBankOperation.GetOperation(m_OperationID);
                }
                return m_BankOperation;
            }
            private set
            {
                m_BankOperation = value;
            }
        }
        IBankOperation m_BankOperation;
        long m_SourceDocumentID;
        RObject m_SourceDocument;
        [RSavedProperty("N02FDID", "p_nFDID", "ID")]
        public RObject SourceDocument
        {
            get
            {
                return m_SourceDocument;
            }
            set
            {
                m_SourceDocument = value;
            }
        }



        /// <summary>
        /// Sealed so derived types keep the parameter check. A document with no changed fields
        /// still saves when a parameter changed or the parameter counts differ.
        /// </summary>
        public sealed override bool NeedToSave
        {
            get
            {
                return base.NeedToSave
                    || IsParametersChanged();
            }
        }

        /// <summary>
        /// Reading Parameters before m_LoadedParameters in the first test also creates
        /// m_LoadedParameters when needed. Example: two parameters loaded through the indexer and a
        /// third set by name give 3 against 2, which counts as a change. With equal counts it falls
        /// back to each parameter's IsChanged.
        /// </summary>
        private bool IsParametersChanged()
        {
            var status = false;

            if (!status && Parameters.Count != m_LoadedParameters.Count)
            {	// parameters has been deleted
                status = true;
            }

            if (!status)
            {
                foreach (var parameter in Parameters)
                {
                    if (parameter.IsChanged)
                    {
                        status = true;
                        break;
                    }
                }
            }
            return status;
        }

        #region Save, Delete, Load
        /// <summary>
        /// Removal is done by the delete service, keyed on ID, through the given provider; the
        /// cached parameter lists are left as they are.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            var obj = new RDeleteOperationDocumentService();
            obj.OperationDocumentID = this.ID;
            obj.Execute(provider);
        }

        /// <summary>
        /// Only the first row is used. An empty result throws ROperationDocumentNotFoundException
        /// with the ID, and the reader is disposed either way.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            var obj = new RLoadOperationDocumentService(this.ID);
            using (IRDataReader reader = obj.GetDataReader(provider))
            {
                if (reader.Read())
                    VirtLoad(reader);
                else
                    throw new ROperationDocumentNotFoundException(ID);
            }
        }

        /// <summary>
        /// Optional columns map DBNull to 0, which PrimaryObject, SecondaryObject and VirtSave
        /// treat as absent; only N02PSID keeps null. Values pass through the public setters, so the
        /// decimal-to-long casts apply here too. DBNull in N02SEID, N02OPID, N02PHID or N02PHLT
        /// makes the Convert call throw.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToInt64(reader["N02SEID"]));                                      //N02SEID
            m_OperationID = Convert.ToInt64(reader["N02OPID"]);                             //N02OPID
            CreatedPhase = Convert.ToInt32(reader["N02PHID"]);                              //N02PHID
            LastCompletedPhase = Convert.ToInt32(reader["N02PHLT"]);                        //N02PHLT
            var objValue = reader["N02IDTP"]; TypicalOperationDocumentID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));    //N02IDTP
            objValue = reader["N02FDID"]; SourceDocumentID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));                 //N02FDID
            objValue = reader["N02DCID"]; PrimaryObjectID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));                  //N02DCID
            objValue = reader["N02DCTP"]; PrimaryObjectBaseTypeID = (objValue == DBNull.Value ? 0 : Convert.ToInt64(objValue));        //N02DCTP
            objValue = reader["N02DCTP_REAL"]; PrimaryObjectTypeID = (objValue == DBNull.Value ? 0 : Convert.ToInt64(objValue));                  //N02DCTP_REAL
            objValue = reader["N02DWID"]; PrimaryObjectDivisionID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));                 //N02DWID
            objValue = reader["N02SDID"]; SecondaryObjectID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));                              //N02SDID
            objValue = reader["N02SDTP"]; SecondaryObjectBaseTypeID = (objValue == DBNull.Value ? 0 : Convert.ToInt64(objValue));      //N02SDTP
            objValue = reader["N02SDTP_REAL"]; SecondaryObjectTypeID = (objValue == DBNull.Value ? 0 : Convert.ToInt64(objValue));                     //N02SDTP_REAL
            objValue = reader["N02SWID"]; SecondaryObjectDivisionID = (objValue == DBNull.Value ? 0 : Convert.ToDecimal(objValue));              //N02SWID
            objValue = reader["N02PSID"]; ParentDocumentID = null; if (objValue != DBNull.Value) ParentDocumentID = (Convert.ToDecimal(objValue));          //N02PSID
            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Turns parameters into parallel arrays of document id, name, type code and text for a
        /// single service call. Numbers become their text with N, booleans 1 or 0 also with N,
        /// dates a 14-digit year-to-second text with D, and strings S. Null values and empty
        /// strings give empty text and are left out, and if none remain no call is made. Example: a
        /// true boolean named X sends X, N and 1.
        /// </summary>
        private void FillParametersToN14(IRSaveProvider provider, long opid, int phid, INamedNullableValueList parameters)
        {	// no parameters
            if (parameters.Count > 0)
            {	// convert parameters to table variables
                var arSEIDs = new List<Int64>(parameters.Count);
                var arNames = new List<String>(parameters.Count);
                var arTypes = new List<String>(parameters.Count);
                var arValues = new List<String>(parameters.Count);

                foreach (var objParameter in parameters)
                {	// get parameter type
                    string value = string.Empty;
                    var strType = string.Empty;
                    if (!(objParameter.Value.IsNull))
                    {
                        if (objParameter.Value.IsNumber)
                        {
                            var objValue = (objParameter.Value as NumberWrapper).Value;
                            value = Convert.ToString(objValue.Value);
                            strType = "N";
                        }
                        else if (objParameter.Value.IsBoolean)
                        {
                            var objValue = (objParameter.Value as BoolWrapper).Value;
                            value = Convert.ToString(objValue.Value ? 1 : 0);
                            strType = "N";
                        }
                        else if (objParameter.Value.IsDate)
                        {
                            var objValue = (objParameter.Value as DateWrapper).Value;
                            value = objValue.Value.ToString("yyyyMMddHHmmss");
                            strType = "D";
                        }
                        else if (objParameter.Value.IsString)
                        {
                            value = (objParameter.Value as StringWrapper).Value;
                            strType = "S";
                        }
                    }

                    // fill items
                    if (!string.IsNullOrEmpty(value))
                    {
                        arSEIDs.Add((long)this.ID);
                        arNames.Add(objParameter.Name);
                        arTypes.Add(strType);
                        arValues.Add(value);
                    }
                }

                if (arSEIDs.Count > 0)
                {

                    // All four lists grow together, so the arrays share one length and index i
                    // describes one parameter.
                    var seids = new long[arSEIDs.Count];
                    var names = new string[arNames.Count];
                    var types = new string[arTypes.Count];
                    var values = new string[arValues.Count];
                    arSEIDs.CopyTo(seids);
                    arNames.CopyTo(names);
                    arTypes.CopyTo(types);
                    arValues.CopyTo(values);
                    var objCommand = new RFillOperationDocumentsN14Service(opid, phid,
                            seids, names, types, values);
                    objCommand.Execute(provider);
                }
            }
        }

        /// <summary>
        /// Parameters are filed under the operation's ID and this document's creation phase, not
        /// the current phase.
        /// </summary>
        private void SaveParameters(IRSaveProvider provider)
        {
            FillParametersToN14(provider,
                (long)this.BankOperation.ID,
                CreatedPhase,
                Parameters);
        }

        /// <summary>
        /// Writes the document row first and the parameters last, because FillParametersToN14
        /// stamps each parameter with this.ID, and a new document only gets its ID from the create
        /// service. Parameters are written on every save, even when the row itself is unchanged.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // save to oll value
            m_nSavedLastCompletedPhase = LastCompletedPhase;

            if (this.New)
            {
                // For a new document, zero ids and types go out as null, so PrimaryObjectID 0
                // becomes null. The creation phase comes from the operation's current phase. The
                // service's id, source document, typical document and any returned division ids
                // are copied back.
                var obj = new RCreateOperationDocumentService();
                obj.OperationID = this.BankOperation.ID;
                obj.ParentDocumentID = this.ParentDocumentID;
                obj.PrimaryObjectDivisionID = (this.PrimaryObjectDivisionID == 0) ? null : new decimal?(this.PrimaryObjectDivisionID);
                obj.PrimaryObjectID = (this.PrimaryObjectID == 0) ? null : new decimal?(this.PrimaryObjectID);
                obj.PrimaryObjectTypeID = (this.PrimaryObjectBaseTypeID == 0) ? null : new decimal?((decimal)this.PrimaryObjectBaseTypeID);
                obj.SecondaryObjectDivisionID = (this.SecondaryObjectDivisionID == 0) ? null : new decimal?(this.SecondaryObjectDivisionID);
                obj.SecondaryObjectID = (this.SecondaryObjectID == 0) ? null : new decimal?(this.SecondaryObjectID);
                obj.SecondaryObjectTypeID = (this.SecondaryObjectBaseTypeID == 0) ? null : new decimal?((decimal)this.SecondaryObjectBaseTypeID);
                obj.SourceDocumentID = this.SourceDocumentID;
                obj.TypicalOperationDocumentID = this.TypicalOperationDocumentID;
                obj.CreatedPhaseNumber = this.BankOperation.CurrentPhaseNumber;
                obj.Execute(provider);
                this.ID = obj.OperationDocumentID;
                this.SourceDocumentID = obj.SourceDocumentID;
                this.TypicalOperationDocumentID = obj.TypicalOperationDocumentID;
                if (obj.PrimaryObjectDivisionID != null)
                    this.PrimaryObjectDivisionID = obj.PrimaryObjectDivisionID.Value;
                if (obj.SecondaryObjectDivisionID != null)
                    this.SecondaryObjectDivisionID = obj.SecondaryObjectDivisionID.Value;
            }
            else if (this.Changed)
            {
                // An existing changed document sends its values unchanged, zeros included.
                var obj = new RSaveOperationDocumentService();
                obj.OperationDocumentID = this.ID;
                obj.SourceDocumentID = this.SourceDocumentID;
                obj.PrimaryObjectDivisionID = this.PrimaryObjectDivisionID;
                obj.PrimaryObjectID = this.PrimaryObjectID;
                obj.PrimaryObjectTypeID = this.PrimaryObjectBaseTypeID;
                obj.SecondaryObjectDivisionID = this.SecondaryObjectDivisionID;
                obj.SecondaryObjectID = this.SecondaryObjectID;
                obj.SecondaryObjectTypeID = this.SecondaryObjectBaseTypeID;
                obj.TypicalOperationDocumentID = this.TypicalOperationDocumentID;
                obj.Execute(provider);
            }
            SaveParameters(provider);
        }
        /// <summary>
        /// Restores the phase recorded by the last save, complete or rollback step, undoing the
        /// in-memory move that CompleteElement or RollbackElement made.
        /// </summary>
        protected override void VirtOnRollback()
        {
            base.VirtOnRollback();
            LastCompletedPhase = m_nSavedLastCompletedPhase;
        }

        #endregion
        /// <summary>
        /// Builds an old-style parameter tied to this document and its operation, stamps it with
        /// the creation phase and marks it New. It is then added to OldParameters, which first
        /// loads the existing records if they are not loaded yet, and the caller gets the same
        /// instance.
        /// </summary>
        public IBankOperationParameter CreateOperationParameter(TypeOfParameter type,
            string name,
            string value)
        {
            var param = new RBankOperationParameter(this.BankOperation, name);
            param.PhaseNumberAssignedValue = this.CreatedPhase;
            param.Name = name;
            param.Type = type;
            param.Value = value;
            param.OperationDocument = this;
            param.New = true;
            OldParameters.Add(param);
            return param;
        }

    }
}
