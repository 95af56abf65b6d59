/*
 * Represents one named, typed parameter value of a bank operation, stored against an operation
 * document and tagged with the phase that assigned it. The type is kept as a one-letter code ("S",
 * "N", "D"), and the Type property converts between that code and TypeOfParameter. The getters for
 * the code, value and phase call CheckLoad first, while the setters only write the field. Loading
 * from a provider looks the value up by document ID and Name. Loading from a data record fills
 * every field from columns. Saving sends all fields, including both the document ID and the
 * operation ID, to a set-value service.
 */
using System;
using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;

#pragma warning disable 0612

namespace QUARATOR.BankOperation
{
    public class RBankOperationParameter : RBaseObject, IBankOperationParameter
    {
        #region Fields

        private IBankOperation m_ownerOperation = null;
        /// <summary>
        /// Holds the one-letter type code that the Type property reads and writes.
        /// </summary>
        private string m_type;
        private string m_value;
        /// <summary>
        /// Backs PhaseNumberAssignedValue.
        /// </summary>
        private int m_idPhaseCreator;
        private ROperationDocument m_operationalDocument = null;
        private string m_sName;
        #endregion

        /// <summary>
        /// Builds new ROperationDocument and RBankOperation objects from the raw IDs. Type goes
        /// through its setter, so the enum is stored as its letter code.
        /// </summary>
        public RBankOperationParameter(decimal idOperationDocument, decimal idOperation, int idPhase, string name, TypeOfParameter type, string value)
        {
            m_operationalDocument = new ROperationDocument(idOperationDocument);
            m_ownerOperation = new RBankOperation(idOperation);
            m_idPhaseCreator = idPhase;
            m_sName = name;
            this.Type = type;
            m_value = value;
        }

        /// <summary>
        /// Runs the owner-only constructor first, then sets the name that VirtLoad uses as the
        /// lookup key.
        /// </summary>
        public RBankOperationParameter(IBankOperation bankOperation, string paramName)
            : this(bankOperation)
        {
            m_sName = paramName;
        }

        public RBankOperationParameter(IBankOperation bankOperation)
        {
            m_ownerOperation = bankOperation;
        }

        public RBankOperationParameter()
        {
        }

        /// <summary>
        /// Runs the base initialization, then defaults the type code to "S".
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.Type = TypeOfParameter.STRING;
        }

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }


        public IBankOperation BankOperation
        {
            get { return m_ownerOperation; }
            set { m_ownerOperation = value; }
        }

        public ROperationDocument OperationDocument
        {
            get { return m_operationalDocument; }
            set { m_operationalDocument = value; }
        }


        /// <summary>
        /// Maps between the enum and the stored code. For example, NUMBER is stored as "N" and read
        /// back as NUMBER. Any code other than "S", "N" or "D", including null, reads as STRING,
        /// and any enum value outside the three cases is stored as "S".
        /// </summary>
        public TypeOfParameter Type
        {
            get
            {
                switch (this.StrType)
                {
                    case "S":
                        return TypeOfParameter.STRING;
                    case "N":
                        return TypeOfParameter.NUMBER;
                    case "D":
                        return TypeOfParameter.DATE;
                    default:
                        return TypeOfParameter.STRING;
                }
            }

            set
            {
                switch (value)
                {
                    case TypeOfParameter.STRING:
                        this.StrType = "S";
                        break;
                    case TypeOfParameter.NUMBER:
                        this.StrType = "N";
                        break;
                    case TypeOfParameter.DATE:
                        this.StrType = "D";
                        break;
                    default:
                        this.StrType = "S";
                        break;
                }
            }
        }
        #region IBankOperationParameter Members

        /// <summary>
        /// Reads run CheckLoad before returning the field; writes do not.
        /// </summary>
        public string StrType
        {
            get
            {
                this.CheckLoad();
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public string Value
        {
            get
            {
                this.CheckLoad();
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public int PhaseNumberAssignedValue 
        {
            get
            {
                this.CheckLoad();
                return m_idPhaseCreator;
            }
            set
            {
                m_idPhaseCreator = value;
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// Needs BankOperation to be set, because its ID is dereferenced and cast to long.
        /// </summary>
        public long IdBankOperation => (long)BankOperation.ID;

        /// <summary>
        /// Falls back to the operation ID when no document is attached. For example, with a null
        /// document and operation ID 42, the result is 42.
        /// </summary>
        public long IdOperationalDocument => OperationDocument != null ? (long)OperationDocument.ID : IdBankOperation;
        #endregion

        #region Business Object Members

        /// <summary>
        /// Fills only the type and value from the service result. The phase number and name are
        /// left as they were.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            QUARATOR.BankOperation.Service.RGetParamValueService param = new QUARATOR.BankOperation.Service.RGetParamValueService();
            param.OperationDocumentID = IdOperationalDocument;
            param.Name = Name;
            param.Execute(provider);

            this.m_type = param.ParameterType;
            this.m_value = param.Value;
        }

        /// <summary>
        /// Fills every field from the record's columns. The phase column goes through
        /// Convert.ToInt32.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            this.Name = rec["N14PRNM"].ToString();
            this.m_type = rec["N14PRTP"].ToString();
            this.m_value = rec["N14PRVL"].ToString();
            this.PhaseNumberAssignedValue = Convert.ToInt32(rec["N14PHID"]);
        }
        /// <summary>
        /// Reads Value, StrType and PhaseNumberAssignedValue through their getters, so CheckLoad
        /// runs before the service is called.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            QUARATOR.BankOperation.Service.RSetParamValueUniversalService param = new QUARATOR.BankOperation.Service.RSetParamValueUniversalService();
            param.OperationDocumentID = IdOperationalDocument;
            param.OperationID = IdBankOperation; ;
            param.Name = Name;
            param.PhaseNumberAssignedValue = PhaseNumberAssignedValue;
            param.Value = Value;
            param.ValueType = StrType;
            param.Execute(provider);
        }
        #endregion
    }
}
