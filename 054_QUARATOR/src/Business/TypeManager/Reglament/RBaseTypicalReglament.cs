/*
 * Base for saved reglament definitions that bind a typical operation to a trigger condition, a
 * repeat period and a set of input parameter values. The operation is resolved lazily from
 * TypicalOperationID. The Parameters list is built on first use from that operation's input
 * parameters, with null values. Parameter values are saved as one delimited string through
 * SerializedParameters: reading it encodes the current list, while writing it decodes name and
 * value pairs into the list and adds entries for unknown names. Assigning a new operation discards
 * the parameter list, and OnRefresh drops the cached operation so it is resolved again from the
 * ID.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.Reglament
{
    #region Class:RBaseTypicalReglament

    public abstract class RBaseTypicalReglament : RBusinessObject
    {
        #region Constructor

        /// <summary>
        /// The parameterless constructor creates the object in READ_ONLY mode; the other passes the
        /// ID and mode to the base business object.
        /// </summary>
        public RBaseTypicalReglament()
            : base(ObjectUsingMode.READ_ONLY)
        {
        }


        public RBaseTypicalReglament(decimal id, ObjectUsingMode usingMode)
            : base(id, usingMode)
        {
        }

        #endregion

        #region Переопределяемые методы

        protected override void OnRefresh()
        {
            // Dropping the cached operation makes TypicalOperation fetch it again by
            // TypicalOperationID on next access.
            m_TypicalOperation = null;

            base.OnRefresh();
        }

        #endregion

        #region Поля

        /// <summary>
        /// Raw T16FLAG value; Flags exposes the same bits as TypicalReglamentFlags.
        /// </summary>
        private int m_DecFlags;

        /// <summary>
        /// Built lazily by GetParameters and reset to null whenever TypicalOperation is assigned.
        /// </summary>
        private List<RTypicalReglamentParameterValue> m_Parameters;

        private ITypicalOperation m_TypicalOperation;
        /// <summary>
        /// ID read from storage; the getter uses it only while m_TypicalOperation is null.
        /// </summary>
        private long m_TypicalOperationID;

        private string m_Condition;

        private int m_RepeatPeriod;

        #endregion

        #region Свойства

        #region Флаги

        [RSavedProperty("T16FLAG", "p_T16FLAG")]
        [XmlIgnore]
        protected int DecFlags
        {
            get
            {
                CheckLoad();

                return m_DecFlags;
            }
            // Unlike most setters here, it raises no property change notification.
            set
            {
                m_DecFlags = value;
            }
        }

        [XmlIgnore]
        protected TypicalReglamentFlags Flags
        {
            get { return (TypicalReglamentFlags) DecFlags; }
            set { DecFlags = (int) value; }
        }

        #endregion

        #region Условие срабатывания

        [RSavedProperty("T16COND", "p_T16COND", SavedSize = 5000)]
        [XmlElement("Condition", Order=1)]
        public string Condition
        {
            get
            {
                CheckLoad();

                // Never returns null: an unset condition reads as an empty string.
                return m_Condition ?? string.Empty;
            }
            set
            {
                m_Condition = value;
                RaisePropertyChanged(() => Condition);
            }
        }

        #endregion

        #region Параметры

        [RSavedProperty("T16SQLQ", "p_T16SQLQ", SavedSize = 5000)]
        [XmlElement("SerializedParameters", Order = 2)]
        protected string SerializedParameters
        {
            get
            {
                // Encoded from the current Parameters on every read, so no separate cached string
                // has to be kept in step.
                return GetSerializedParameters();
            }
            set
            {
                SetSerializedParameters(value);
            }
        }

        protected void SetSerializedParameters(string serializedParameters)
        {
            // Null or empty input leaves the existing parameter values as they are rather than
            // clearing them.
            if (string.IsNullOrEmpty(serializedParameters) == false) 
            { 
                char delim = '¤';

                char[] arrDelim = { delim };

                // Input alternates name and value, each followed by the delimiter. Example:
                // "A¤1¤B¤2¤" splits into five elements, the last one empty. The loop handles pairs
                // at 0 and 2 and stops at 4 because 4 + 1 is not below 5, so a trailing unpaired
                // element is ignored.
                string[] paramArray = serializedParameters.Split(arrDelim);
                
                for (int i = 0; i + 1 < paramArray.Length; i += 2)
                {
                    string paramName = paramArray[i];

                    string paramValue = paramArray[i + 1];

                    // A blank name is skipped together with its value.
                    if (string.IsNullOrWhiteSpace(paramName) == false)
                    {
                        RTypicalReglamentParameterValue param = 
                            this.FindParameter(paramName);

                        // A name with no matching parameter becomes a new entry appended to
                        // Parameters, so the stored value is kept even if the current operation
                        // does not declare it.
                        if (param == null)
                        {
                            param = new RTypicalReglamentParameterValue(paramName, null);

                            Parameters.Add(param);
                        }

                        // A value the parameter rejects is logged to the environment protocol, and
                        // decoding goes on with the next pair.
                        try
                        {
                            param.Value = paramValue;
                        }
                        catch(Exception e)
                        {
                            REnvironment.Current.Protocol.PutExceptionMessage(e);
                        }
                    }
                }
            }
        }

        private string GetSerializedParameters()
        {
            StringBuilder builder = new StringBuilder();

            foreach (RTypicalReglamentParameterValue param in Parameters)
            {
                // Null values and values whose text is empty are not written at all.
                if (param.Value != null)
                {
                    string value = param.Value.ToString();

                    if(string.IsNullOrEmpty(value) == false)
                    { 
                        builder.Append(param.TypicalOperationParameter.Name);

                        builder.Append('¤');

                        object paramValue = param.Value;

                        Type type = paramValue.GetType();

                        // Double and decimal values are written as whole numbers through
                        // Convert.ToInt64, which rounds to the nearest integer with ties to even:
                        // 3.7 becomes 4 and 2.5 becomes 2.
                        if (type == typeof(double) || type == typeof(decimal))
                        {
                            paramValue = Convert.ToInt64(paramValue);
                        }
                        
                        builder.Append(paramValue.ToString());

                        builder.Append('¤');
                    }
                }
            }

            return builder.ToString();
        }

        [XmlIgnore]
        public List<RTypicalReglamentParameterValue> Parameters
        {
            get
            {
                return GetParameters();
            }
        }

        private RTypicalReglamentParameterValue FindParameter(string paramName)
        {
            RTypicalReglamentParameterValue result = null;

            foreach (RTypicalReglamentParameterValue param in Parameters)
            {
                // Case-insensitive match; the first hit wins.
                if (string.Compare(param.Name, paramName, true) == 0)
                {
                    result = param;
                    break;
                }
            }

            return result;
        }

        private List<RTypicalReglamentParameterValue> GetParameters()
        {
            if (m_Parameters == null)
            {
                // Double-checked locking on SyncObject, so concurrent first reads build the list
                // once and every caller gets the same instance.
                lock (SyncObject)
                {
                    if (m_Parameters == null)
                    {
                        List<RTypicalReglamentParameterValue> parameters = new List<RTypicalReglamentParameterValue>();

                        // With no operation the list starts empty, and SetSerializedParameters can
                        // still fill it by name.
                        if (TypicalOperation != null)
                        {
                            foreach (RTypicalOperationParameter param in TypicalOperation.Parameters)
                            {
                                // Only the operation's input parameters are included, each
                                // starting with a null value.
                                if (param.IsInput == true)
                                {
                                    parameters.Add(
                                        new RTypicalReglamentParameterValue(
                                            param,
                                            null));
                                }
                            }
                        }

                        m_Parameters = parameters;
                    }
                }
            }

            return m_Parameters;
        }
        #endregion

        #region Типовые операции

        [XmlElement("TypicalOperationID", Order = 5)]
        [RSavedProperty("T16OPTP", "p_T16OPTP")]
        protected long TypicalOperationID
        {
            get
            {
                CheckLoad();

                // A resolved operation's own ID takes precedence over the stored field, so saving
                // sends the ID of the operation assigned in memory.
                if (m_TypicalOperation == null)
                {
                    return m_TypicalOperationID;
                }
                else
                {
                    return (long)m_TypicalOperation.ID;
                }
            }

            set
            {
                // Setting the ID does not clear an already resolved operation, whose ID the getter
                // still returns.
                m_TypicalOperationID = value;
            }
        }

        [XmlIgnore]
        public ITypicalOperation TypicalOperation
        {
            get
            {
                // An ID of 0 means no operation, and the getter returns null without a lookup.
                if (m_TypicalOperation == null && this.TypicalOperationID != 0)
                {
                    m_TypicalOperation =
                        RTypicalOperation.GetOperation(this.TypicalOperationID);
                }

                return m_TypicalOperation;
            }

            set
            {
                m_TypicalOperation = value;

                // The parameter list and its values are discarded and rebuilt from the new
                // operation on next access; listeners are told that both properties changed.
                m_Parameters = null;

                NotifyPropertyChanged(() => TypicalOperation);

                NotifyPropertyChanged(() => Parameters);
            }
        }

        #endregion

        #region Период обработки2

        [RSavedProperty("T16REPT", "p_T16REPT")]
        [XmlElement("RepeatPeriod", Order = 6)]
        public int RepeatPeriod
        {
            get
            {
                CheckLoad();

                return m_RepeatPeriod;
            }
            set
            {
                m_RepeatPeriod = value;

                NotifyPropertyChanged(() => RepeatPeriod);
            }
        }

        #endregion
        #endregion
    }

    #endregion
}
