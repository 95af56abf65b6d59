/*
 * Models one analytical sign value attached to a document: a string value plus the sign it belongs
 * to, its status and its value type, each read through CheckLoad before its backing field is
 * returned. Attributes name the load and save procedures and pair each persisted property with a
 * field name and a parameter name. Of the properties declared here, only Code and Value are
 * written to XML, under an AnalyticSign element. The related sign, its group and that group's sign
 * list are fetched lazily and cached in private fields, and the setters of AnalyticalSign and
 * CurrentGroup keep the cached objects and ids in step.
 */
namespace QUARATOR.AnalyticalSign.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    using QUARATOR.Common;
    using QUARATOR.Core;

    [RSavedClassProperty("p_F31AVID", "p_F31AVID", "ID", LoadOraType = DbParameterType.OracleNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.OracleNumber, SavedDirection = ParameterDirection.InputOutput)]
    [XmlType("AnalyticSign")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetAnalyticalSignValue")]
    [RSavedProcedure("ANALYTICAL_SIGN.SaveAnalyticalSignValue", ThisOnly=true)]
    [XmlRoot(ElementName = "AnalyticSign")]
    public class RAnalyticalSignValue : RObject
    {
        #region Private fields

        private decimal m_DocId;
        private decimal m_SignId;        
        private decimal m_StateId;
        private decimal m_Type;
        private string m_Value;

        private RAnalyticalSign objAnalyticalSign;

        private RAnalyticalSignGroup objAnalyticalSignGroup;

        private RAnalyticalSignCollection colAnalyticalSignForGroup;
        #endregion Private fields
        #region Public Constructors

        /// <summary>
        /// A new value starts marked New, enabled, with type Non and an empty string, and carries
        /// the fixed type id for sign values.
        /// </summary>
        public RAnalyticalSignValue()
        {
            Initialize();
            TypeID = (long)ABSDataTypes.m_AnaliticalSignValueConstTypeId;
        }

        /// <summary>
        /// Any id above zero marks the object as already stored; an id of 0 or less leaves it New,
        /// as after the default constructor.
        /// </summary>
        public RAnalyticalSignValue(decimal id) : this()
        {
            ID = id;
            if (id > 0)
                New = false;
        }

        #endregion Public Constructors

        /// <summary>
        /// Resets the state, type, document and value to their defaults; the sign id and the cached
        /// sign, group and group sign list are not touched here, so ResetValues keeps them too.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            New = true;

            m_DocId = 0;
            m_StateId = (decimal)RAnalyticalSignValueStatuses.Enable;
            m_Type = (decimal)RAnalyticalSignValueTypes.Non;
            m_Value = string.Empty;        
        }

        /// <summary>
        /// Copies status, type, value and sign id from val; DocId and ID are not copied, so the
        /// copy keeps its own document link. A null val changes nothing.
        /// </summary>
        public void Copy(RAnalyticalSignValue val)
        {
            if (val != null)
            {
                IntStatus = val.IntStatus;
                Type = val.Type;
                Value = Convert.ToString(val.Value.Clone());
                SignId = val.SignId;
            }
        }

        public void ResetValues()
        {
            Initialize();            
        }

        #region Public properties

        [XmlElement(Order = 2)]
        [RSavedProperty("F31AVVL", "p_F31AVVL")]
        public string Value
        {
            get
            {
                CheckLoad();
                return m_Value;
            }

            set
            {
                m_Value = value;
                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Derived from the related sign, or empty when there is none. The empty setter is there
        /// because XmlSerializer writes only public read-write properties; a Code read back from
        /// XML is discarded.
        /// </summary>
        [XmlElement(Order = 1)]
        public string Code 
        { 
            get 
            {
                if (AnalyticalSign != null)
                    return AnalyticalSign.Code;
                else
                    return string.Empty;                
            } 
            set { }
        }

        /// <summary>
        /// Typed view of IntStatus; setting it raises change events for IntStatus and then Status.
        /// </summary>
        [XmlIgnore]
        public RAnalyticalSignValueStatuses Status
        {
            get
            {
                return (RAnalyticalSignValueStatuses)IntStatus;
            }
            set
            {
                IntStatus = (decimal)value;
                NotifyPropertyChanged("Status");
            }
        }
        
        /// <summary>
        /// Typed view of ValueTypeId; the setter raises change events for ValueTypeId and then
        /// Type.
        /// </summary>
        [XmlIgnore]
        public RAnalyticalSignValueTypes Type
        {
            get
            {
                return (RAnalyticalSignValueTypes)ValueTypeId;
            }
            set
            {                
                ValueTypeId = (decimal)value;
                NotifyPropertyChanged("Type");
            }
        }
        
        /// <summary>
        /// Loads the sign by SignId on first read when SignId is above zero, then caches it; once
        /// cached, only this property's setter replaces it, and assigning SignId alone leaves the
        /// cached object as it was.
        /// </summary>
        [XmlIgnore]
        public RAnalyticalSign AnalyticalSign
        {
            get
            {
                CheckLoad();
                if (objAnalyticalSign == null)
                {
                    if (SignId > 0)
                    {
                        objAnalyticalSign = RAnalyticalSign.GetAnalyticalSign(SignId);
                        objAnalyticalSign.Load();
                    }
                }
                return objAnalyticalSign;
            }

            // Keeps SignId in step with the object: a null sign sets SignId to 0.
            set
            {
                objAnalyticalSign = value;
                if (value != null)
                {
                    SignId = value.ID;
                }
                else
                {
                    SignId = 0;
                }
                NotifyPropertyChanged("AnalyticalSign");
            }
        }

        [XmlIgnore]
        [RSavedProperty("F31FDID", "p_F31FDID")]
        public decimal DocId
        {
            get
            {                
                CheckLoad();
                return m_DocId;
            }

            set
            {
                m_DocId = value;
                NotifyPropertyChanged("DocId");
            }
        }

        [RSavedProperty("F31ASID", "p_F31ASID")]
        [XmlIgnore]
        public decimal SignId
        {
            get
            {
                CheckLoad();
                return m_SignId;
            }

            set
            {
                m_SignId = value;
                NotifyPropertyChanged("SignId");
            }
        }        

        [RSavedProperty("F31ASTP", "p_F31ASTP")]
        [XmlIgnore]
        public decimal ValueTypeId
        {
            get
            {
                CheckLoad();
                return (decimal)m_Type;
            }

            set
            {
                m_Type = value;
                NotifyPropertyChanged("ValueTypeId");
            }
        }

        [XmlIgnore]
        [RSavedProperty("F31STAT", "p_F31STAT")]
        public decimal IntStatus
        {
            get
            {
                CheckLoad();
                return m_StateId;
            }

            set
            {
                m_StateId = value;
                NotifyPropertyChanged("IntStatus");
            }
        }

        /// <summary>
        /// Every group, ordered by name; the OrderBy is deferred, so each enumeration reads
        /// AllGroups again.
        /// </summary>
        [XmlIgnore]
        public static IEnumerable<RAnalyticalSignGroup> SettlmentGroups
        {
            get
            {
                return RAnalyticalSignGroupCollection.AllGroups.OrderBy(p => p.Name);
            }
        }

        /// <summary>
        /// An explicitly assigned group wins; otherwise the group is found among SettlmentGroups by
        /// the sign's group ID, and that lookup is not cached, so it runs on every read.
        /// </summary>
        [XmlIgnore]
        public RAnalyticalSignGroup CurrentGroup
        {
            get
            {
                if (objAnalyticalSignGroup != null)
                    return objAnalyticalSignGroup;                
                else if (AnalyticalSign != null && AnalyticalSign.Group != null)
                {
                    return SettlmentGroups.FirstOrDefault(p => p.ID == AnalyticalSign.Group.ID);                    
                }
                else
                    return null;
            }
            // A non-null group immediately loads a fresh sign list filtered by its ID; a null
            // group keeps whatever list was loaded before. AllGroupSigns is notified because its
            // content follows the group.
            set
            {
                objAnalyticalSignGroup = value;                
                if (value != null)
                {
                    colAnalyticalSignForGroup = new RAnalyticalSignCollection();
                    colAnalyticalSignForGroup.IdGroup = value.ID;
                    colAnalyticalSignForGroup.Load();
                }                
                NotifyPropertyChanged("CurrentGroup");
                NotifyPropertyChanged("AllGroupSigns");
            }
        }

        /// <summary>
        /// Built on first read from CurrentGroup and cached afterwards; returns null while there is
        /// no group.
        /// </summary>
        [XmlIgnore]
        public RAnalyticalSignCollection AllGroupSigns
        {
            get
            {
                if (colAnalyticalSignForGroup == null)
                {
                    if (CurrentGroup != null)
                    {
                        colAnalyticalSignForGroup = new RAnalyticalSignCollection();
                        colAnalyticalSignForGroup.IdGroup = CurrentGroup.ID;
                        colAnalyticalSignForGroup.Load();
                    }
                }
                return colAnalyticalSignForGroup;
            }
            set
            {
                colAnalyticalSignForGroup = value;
                NotifyPropertyChanged("AllGroupSigns");
            }
        }

        #endregion Public properties

    }
}
