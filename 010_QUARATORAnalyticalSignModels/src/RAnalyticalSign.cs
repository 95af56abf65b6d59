/*
 * Represents one analytical sign as a persisted business object. The class attributes name the
 * stored procedures that save and load it, and each RSavedProperty maps a property to a column and
 * a parameter. Persisted getters call CheckLoad before returning their field, and setters raise
 * change notifications, including for derived views such as Status, Type and Mandatory. The Flag
 * string packs two settings: its first character selects ParametrType and its second character is
 * the Mandatory digit. Group and Query are fetched lazily from GroupId and QueryId and then
 * cached.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Collections;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.AnalyticalSign.Models
{
    [RSavedProcedure("ANALYTICAL_SIGN.SaveAnalyticalSign", ThisOnly = true)]
    [RSavedClassProperty("p_F92ASID", "p_F92ASID", "ID")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetAnalyticalSign")]
    public class RAnalyticalSign : RObject
    {
        #region Поля

        private decimal m_StateId;
        private decimal m_QueryId;
        private decimal m_ObjectId;
        private decimal m_GroupId;
        private decimal m_Type;
        private string m_Code;
        private string m_Flag;
        private string m_Description;
        private string m_Expression;
        private IType objType;
        private RAnalyticalSignGroup objGroup;
        private RAnalyticalSignQuery objQuery;
        private TypeOfParameter m_ParametrType;

        #endregion

        #region КОНСТРУКТОРЫ

        public RAnalyticalSign() : base()
        {
            Initialize();
        }

        public RAnalyticalSign(decimal id): this()
        {
            ID = id;
        }

        #endregion

        #region Методы

        private void Initialize()
        {
            m_StateId = 0;
            m_QueryId = 0;
            m_GroupId = 0;
            m_ObjectId = 0;
            m_Code = string.Empty;
            // Flag starts as "S0", which reads back as SHORTSTRING with Mandatory value 0. The
            // ParametrType setter needs Flag to have at least two characters, and the Mandatory
            // setter needs at least one.
            m_Flag = "S0";
            m_Description = string.Empty;
            m_Expression = string.Empty;
            m_ParametrType = TypeOfParameter.SHORTSTRING;
            // Every sign starts with the abstract sign type. The IntType field (column F92TYPE) is
            // separate and stays at its default of 0.
            TypeID = (long)ABSDataTypes.m_AbstractAnaliticalSignConstTypeId;
        }

        /// <summary>
        /// Goes through the business object factory rather than the constructor. The as-cast yields
        /// null when the factory returns anything other than an RAnalyticalSign.
        /// </summary>
        public static RAnalyticalSign GetAnalyticalSign(decimal nSnId)
        {
            RAnalyticalSign objRes = null;
            objRes = RBusinessObjectFactory.Current.GetObject(nSnId, typeof(RAnalyticalSign)) as RAnalyticalSign;
            return objRes;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Hides the base Name, but reads and writes still go to base.Name, and only the setter
        /// adds a notification. Unlike the other persisted getters, this one does not call
        /// CheckLoad.
        /// </summary>
        [RSavedProperty("F92ASNM", "p_F92ASNM")]
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [RSavedProperty("F92STAT", "p_F92STAT")]
        public decimal ObjectState
        {
            get
            {
                CheckLoad();
                return m_StateId;
            }
            set
            {
                // The setter also notifies Status, because Status is a cast view of this same
                // value.
                m_StateId = value;
                NotifyPropertyChanged("ObjectState");
                NotifyPropertyChanged("Status");
            }
        }
        [RSavedProperty("F92AGID", "p_F92AGID")]
        public decimal GroupId
        {
            get
            {
                CheckLoad();
                return m_GroupId;
            }
            set
            {
                m_GroupId = value;
                NotifyPropertyChanged("GroupId");
            }
        }

        [RSavedProperty("F92PRTP", "p_F92PRTP")]
        public decimal ObjectId
        {
            get
            {
                CheckLoad();
                return m_ObjectId;
            }
            set
            {
                m_ObjectId = value;
                NotifyPropertyChanged("ObjectId");
            }
        }

        [RSavedProperty("F92IDLS", "p_F92IDLS")]
        public decimal QueryId
        {
            get
            {
                CheckLoad();
                return m_QueryId;
            }
            set
            {
                m_QueryId = value;
                NotifyPropertyChanged("QueryId");
            }
        }

        [RSavedProperty("F92ASCD", "p_F92ASCD")]
        public string Code
        {
            get
            {
                CheckLoad();
                return m_Code;

            }
            set
            {
                m_Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        [RSavedProperty("F92ASFL", "p_F92ASFL")]
        public string Flag
        {
            get
            {
                CheckLoad();
                return m_Flag;

            }
            set
            {
                m_Flag = value;
                NotifyPropertyChanged("Flag");
                NotifyPropertyChanged("Mandatory");
            }
        }

        [RSavedProperty("F92ASDS", "p_F92ASDS")]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;

            }
            set
            {
                m_Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        [RSavedProperty("F92ASEX", "p_F92ASEX")]
        public string Expression
        {
            get
            {
                CheckLoad();
                return m_Expression;

            }
            set
            {
                m_Expression = value;
                NotifyPropertyChanged("Expression");
            }
        }

        /// <summary>
        /// The stored decimal is cast to the enum without a range check. A stored value outside the
        /// enum's defined members comes back as that bare number.
        /// </summary>
        public RAnalyticalSignStatuses Status
        {
            get
            {
                return (RAnalyticalSignStatuses)ObjectState;
            }
            set
            {
                ObjectState = (decimal) value;
                NotifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// This is private but still persisted through the attribute. Like the other persisted
        /// properties, it calls CheckLoad.
        /// </summary>
        [RSavedProperty("F92TYPE", "p_F92TYPE")]
        private decimal IntType
        {
            get
            {
                CheckLoad();
                return m_Type;
            }
            set
            {
                m_Type = value;
                NotifyPropertyChanged("IntType");
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// This is the public enum view over the private IntType. Setting it goes through IntType,
        /// so both Type and IntType raise notifications.
        /// </summary>
        public RAnalyticalSignTypes Type
        {
            get
            {
                return (RAnalyticalSignTypes)IntType;
            }
            set
            {
                IntType = (decimal)value;
            }
        }

        /// <summary>
        /// The group is fetched once from the factory when GroupId is positive and is then cached
        /// in objGroup. A GroupId of 0 or less yields null.
        /// </summary>
        public RAnalyticalSignGroup Group
        {
            get
            {
                CheckLoad();
                if (objGroup == null && GroupId > 0)
                {
                    objGroup = RBusinessObjectFactory.Current.GetObject(GroupId, typeof(RAnalyticalSignGroup)) as RAnalyticalSignGroup;
                }
                return objGroup;
            }
            set
            {
                // Assigning null clears the cached object but leaves GroupId unchanged, so the
                // next read fetches the group for the old GroupId again. Setting GroupId directly
                // does not drop a group that is already cached.
                objGroup = value;
                if (value != null)
                {
                    GroupId = value.ID;
                }
                NotifyPropertyChanged("Group");
            }
        }

        /// <summary>
        /// The query is built with the RAnalyticalSignQuery(id) constructor and loaded explicitly
        /// rather than through the factory. It is cached after the first read while QueryId is
        /// positive.
        /// </summary>
        public RAnalyticalSignQuery Query
        {
            get
            {
                CheckLoad();
                if (objQuery == null)
                {
                    if (QueryId > 0)
                    {
                        objQuery = new RAnalyticalSignQuery(QueryId);
                        objQuery.Load();
                    }
                }
                return objQuery;
            }
            set
            {
                // The value must not be null, because its ID is read right away. As with Group,
                // changing QueryId directly leaves the cached query in place.
                objQuery = value;
                QueryId = objQuery.ID;
                NotifyPropertyChanged("Query");
            }
        }

        /// <summary>
        /// Parses the second character of Flag. A non-digit leaves 0, and a Flag shorter than two
        /// characters falls back to Optional. For example, "D1" gives Mandatory.
        /// </summary>
        public RAnalyticalSignMandatory Mandatory
        {
            get
            {
                decimal nValue = 0;
                try
                {
                    // A null Flag also lands in the catch. Only the second character is read, so a
                    // Flag such as "S12" reads as 1.
                    decimal.TryParse(Flag.Substring(1, 1), out nValue);
                    return (RAnalyticalSignMandatory)nValue;
                }
                catch
                {
                    return RAnalyticalSignMandatory.Optional;
                }
            }
            set
            {
                // Keeps the type letter and replaces everything after it with the enum's integer
                // written as decimal text. For example, Flag "N0" set to a member whose value is 1
                // becomes "N1". Flag must be non-empty, or Substring throws.
                string str = Flag.Substring(0, 1);
                str += ((int)value).ToString();
                Flag = str;
                NotifyPropertyChanged("Mandatory");
            }
        }

        public string Color
        {
            get
            {
                // The color is derived from Mandatory on each read. It is "Red" only for Mandatory
                // and "Black" for every other value, including the Optional fallback.
                if (Mandatory == RAnalyticalSignMandatory.Mandatory)
                    return "Red";
                else
                    return "Black";
            }
        }

        public TypeOfParameter ParametrType
        {
            get
            {
                CheckLoad();
                // The field is reset and recomputed from Flag on every read, so the type is really
                // held only in Flag's first character. Any letter other than D, N, B or M,
                // including S, gives SHORTSTRING.
                m_ParametrType = TypeOfParameter.SHORTSTRING;
                string x = Flag.Substring(0, 1);
                switch (x)
                {
                    case "D":
                        m_ParametrType = TypeOfParameter.DATE;
                        break;
                    case "N":
                        m_ParametrType = TypeOfParameter.DOUBLE;
                        break;
                    case "B":
                        m_ParametrType = TypeOfParameter.BOOL;
                        break;
                    case "M":
                        m_ParametrType = TypeOfParameter.LONGSTRING;
                        break;
                }
                return m_ParametrType;
            }
            set
            {
                string stFlag;
                switch (value)
                {
                    case TypeOfParameter.DATE:
                        stFlag = "D";
                        break;
                    case TypeOfParameter.DOUBLE:
                        stFlag = "N";
                        break;
                    case TypeOfParameter.BOOL:
                        stFlag = "B";
                        break;
                    case TypeOfParameter.LONGSTRING:
                        stFlag = "M";
                        break;
                    default:
                        stFlag = "S";
                        break;
                }
                m_ParametrType = value;
                // Only the second character of the old Flag is kept, so Flag must have at least
                // two characters. For example, Flag "S1" set to DATE becomes "D1", and any third
                // character is dropped. The Flag setter then notifies Flag and Mandatory.
                Flag = stFlag + Flag.Substring(1, 1);
                NotifyPropertyChanged("ParametrType");
            }
        }

        #endregion
    }
}
