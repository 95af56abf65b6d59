/*
 * Models an analytical sign of a typical operation document, plus a named value that carries a
 * group name. RTypicalAnalyticalSign belongs to an RFinancialAccountingSxema, which supplies its
 * edit mode, the owning document ID and the sibling signs used for name uniqueness checks. Loading
 * from a data record sets the sign's name, comment, flags and type, and derives its ID from the
 * name and comment strings. Saving after a rename first removes the record stored under the
 * load-time name. The data type decides which domain the sign exposes; that domain drives
 * comparisons with other signs, and script expressions refer to the sign by its name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Common.Expressions;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// A NamedValue that also carries a group name. Changing GroupName raises a property change
    /// notification.
    /// </summary>
    public class GroupNamedValue : NamedValue
    {
        private string m_GroupName;

        public GroupNamedValue(object value, string name, string groupName)
            : base(value, name)
        {
            m_GroupName = groupName;
        }
        public string GroupName
        {
            get { return m_GroupName; }
            set
            {
                m_GroupName = value;
                NotifyPropertyChanged(() => GroupName);
            }
        }
    }

    /// <summary>
    /// Name is persisted to column N07CODE. Non-standard signs keep a leading '~' in Name, which
    /// EditName strips.
    /// </summary>
    [RSavedClassProperty("N07CODE", "Name")]
    internal class RTypicalAnalyticalSign : RObject, IVariableDescription
    {
        protected RFinancialAccountingSxema m_FinancialAccountingSxema;
        private string m_Comment;
        /// <summary>
        /// A sign counts as inherited until VirtLoad compares its document ID with the owner's.
        /// </summary>
        private bool m_bIsInherited = true;

        #region Non VirtLoad - членов
        /// <summary>
        /// An extra change flag that IsChanged adds to the base change tracking.
        /// </summary>
        private bool m_LocalChanged;
        #endregion


        /// <summary>
        /// A new sign takes the owner's edit mode, is marked as loaded at construction and starts
        /// with the String data type.
        /// </summary>
        public RTypicalAnalyticalSign(RFinancialAccountingSxema financialAccountingSxema)
        {
            IsEditMode = financialAccountingSxema.IsEditMode;
            _IsLoad = true;
            m_DataType = CydaLixType.String;
            m_FinancialAccountingSxema = financialAccountingSxema;
        }

        protected RFinancialAccountingSxema FinancialAccountingSxema
        {
            get { return m_FinancialAccountingSxema; }
        }

        private RTypicalAnalyticalSignType m_SignType;
        [RSavedProperty("N07TYPE")]
        public RTypicalAnalyticalSignType SignType
        {
            get { return m_SignType; }
            internal set { m_SignType = value; }
        }


        private CydaLixType m_DataType;

        [RSavedProperty("N07OTYP")]
        public CydaLixType DataType
        {
            get
            {
                CheckLoad();
                return m_DataType;
            }
            set
            {
                // IsNumber, IsString, IsDate and Domain are all derived from DataType, so each
                // gets its own notification here.
                m_DataType = value;
                RaisePropertyChanged(() => DataType);
                RaisePropertyChanged(() => IsNumber);
                RaisePropertyChanged(() => IsString);
                RaisePropertyChanged(() => IsDate);
                RaisePropertyChanged(() => Domain);
            }
        }

        public bool IsNumber { get { return DataType == CydaLixType.Number; } }

        public bool IsString { get { return DataType == CydaLixType.String; } }

        private bool m_bIsStandard;

        [RSavedProperty("N07STND")]
        public bool IsStandard
        {
            get
            {
                CheckLoad();
                return m_bIsStandard;
            }
            internal set
            {
                m_bIsStandard = value;
                RaisePropertyChanged(() => IsStandard);
            }
        }

        [RSavedProperty("IsInherited")]
        public bool IsInherited
        {
            get { CheckLoad(); return m_bIsInherited; }
            internal set { m_bIsInherited = value; }
        }

        public bool IsDate { get { return DataType == CydaLixType.Date; } }


        /// <summary>
        /// Returns false when another non-deleted sign of the same scheme has the same SignType and
        /// the same Name, ignoring case. Signs of different SignType may share a name. Example:
        /// 'abc' and 'ABC' of the same type clash.
        /// </summary>
        private bool CheckUniqueName()
        {
            bool result = true;
            foreach (RTypicalAnalyticalSign analyticalSign in FinancialAccountingSxema.AnalyticalSignCollection)
            {
                if (!analyticalSign.Deleted && analyticalSign != this && string.Compare(analyticalSign.Name, Name, true) == 0 && analyticalSign.SignType == SignType)
                {
                    result = false;
                    break;
                }

            }
            return result;
        }

        /// <summary>
        /// EditName and Name get the same checks. An empty or whitespace value gives a
        /// missing-value error; otherwise a duplicate gives a uniqueness error. The uniqueness
        /// check uses the sign's current Name, not the proposed value. All other properties get
        /// only the base checks.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);
            if (string.Compare(propName, this.GetPropertyName(() => EditName), true) == 0)
            {
                string value = string.Empty;
                if (propValue != null)
                {
                    value = propValue.ToString();
                }
                if (string.IsNullOrWhiteSpace(value))
                {
                    result.Add(new RError(RError.TEXT, this.GetType().Name + " id=" + ID + " Не задано значение свойства " + propName));
                }
                else
                {
                    if (!CheckUniqueName())
                    {
                        result.Add(new RError(RError.TEXT, string.Format("Аналитический признак: '{0}': {1}",
                            this.Name, "Аналитический признак с таким именем уже существует")));
                    }
                }
            }
            else if (string.Compare(propName, this.GetPropertyName(() => Name), true) == 0)
            {
                string value = string.Empty;
                if (propValue != null)
                {
                    value = propValue.ToString();
                }
                if (string.IsNullOrWhiteSpace(value))
                {
                    result.Add(new RError(RError.TEXT, this.GetType().Name + " id=" + ID + " Не задано значение свойства " + propName));
                }
                else
                {
                    if (!CheckUniqueName())
                    {
                        result.Add(new RError(RError.TEXT, string.Format("Аналитический признак: '{0}': {1}",
                            this.Name, "Аналитический признак с таким именем уже существует")));
                    }
                }
            }
            return result;
        }

        internal bool LocalChanged
        {
            get { return m_LocalChanged; }
            set
            {
                m_LocalChanged = value;
                RaisePropertyChanged(() => LocalChanged);
            }
        }

        protected override bool IsChanged()
        {
            // Standard and inherited signs never report a change. Other signs report one if either
            // the base tracking or LocalChanged says so.
            return !IsStandard && !IsInherited && (base.IsChanged() || LocalChanged);
        }


        /// <summary>
        /// Reads N07NAME, N07CODE, N07STND, N07IDTP and N07TYPE. A sign is inherited when N07IDTP
        /// differs from the owning typical document's ID.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            Comment = Convert.ToString(reader["N07NAME"]);
            string name = Convert.ToString(reader["N07CODE"]);
            Name = name;

            IsStandard = Convert.ToInt32(reader["N07STND"]) == 1;
            decimal idTyp = Convert.ToDecimal(reader["N07IDTP"]);
            IsInherited = idTyp != m_FinancialAccountingSxema.TypicalOperationDocument.ID;
            // The ID is the string hash of comment plus name. It changes when either part changes,
            // and signs with equal comment and name get equal IDs.
            SetID(((long)(Comment + Name).GetHashCode()));

            SignType = (RTypicalAnalyticalSignType)Convert.ToInt32(reader["N07TYPE"]);

        }

        /// <summary>
        /// Returns Name as it was when loaded, read from the saved property values. The current
        /// Name is returned instead for new signs, when no load value exists, or when the lookup
        /// throws (the exception is logged).
        /// </summary>
        protected string OldName
        {
            get
            {
                string oldName = Name;
                if (!New)
                {
                    try
                    {
                        object value = SavedPropColl.GetLoadValue(this, "Name");
                        if (value != null)
                        {
                            oldName = Convert.ToString(value);
                        }
                    }
                    catch (Exception ex)
                    {
                            REnvironment.Current.Protocol.PutExceptionMessage(ex);
                    }
                }
                return oldName;
            }
        }

        /// <summary>
        /// Deletion goes through a service keyed by the typical document ID and the load-time code,
        /// so a renamed sign removes the record it was loaded under.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            new QUARATOR.Business.Financial.Internal.Service.RTypicalUserAnalyticalSignDeleteService
            {
                TypicalDocumentID = FinancialAccountingSxema.TypicalOperationDocument.ID,
                Code = OldName
            }.Execute(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // When the name has changed since load, the record stored under the old name is
            // deleted before the save continues. IsSaveAlreadyCalled is false both when Delete
            // starts and after it returns.
            if (OldName != this.Name)
            {
                this.IsSaveAlreadyCalled = false;
                this.Delete(provider);
                this.IsSaveAlreadyCalled = false;
            }
        }


        #region IHavePossibleValues Members

        public bool HasPossibleValues { get { return IsHasPossibleValues; } }

        public INamedValueCollection PossibleValues { get { return VirtGetPossibleValues(null); } }

        /// <summary>
        /// The parameters are not forwarded; VirtGetPossibleValues always receives null.
        /// </summary>
        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return VirtGetPossibleValues(null);
        }

        /// <summary>
        /// Possible values are off by default. Derived classes turn them on by overriding this
        /// property and VirtGetPossibleValues.
        /// </summary>
        protected virtual bool IsHasPossibleValues { get { return false; } }

        protected virtual INamedValueCollection VirtGetPossibleValues(ICollection<INamedValue> parameters) { return null; }

        #endregion

        public IDomain Domain { get { return VirtGetDomain(); } }

        /// <summary>
        /// Date maps to the date domain, Number to the number or currency domain, and anything else
        /// to the string domain. A number sign gets the currency domain when its upper-cased name
        /// contains CURC, when its name is exactly P050 or P049, or when its comment contains the
        /// Russian word for currency in any case. Example: a number sign named 'sCurC1' upper-cases
        /// to 'SCURC1' and gets the currency domain.
        /// </summary>
        protected virtual IDomain VirtGetDomain()
        {
            // по умолчанию варчар
            IDomain domain = RDomainPull.StringDomain;

            if (IsDate)
            {
                domain = RDomainPull.DateDomain;
            }
            else if (IsNumber)
            {


                domain = RDomainPull.NumberDomain;
                if (Name.ToUpper().Contains("CURC") || Name == "P050" || Name == "P049")
                {
                    domain = RDomainPull.GetDomain(RWellKnownDomains.Currency);
                }
                else if (Comment.Contains("Валюта", StringComparison.InvariantCultureIgnoreCase))
                {
                    domain = RDomainPull.GetDomain(RWellKnownDomains.Currency);
                }


            }

            return domain;
        }

        public string Description
        {
            get
            {
                return Comment;
            }
        }

        #region CommentFeatures
        [RSavedProperty("N07NAME")]
        [RValidateProperty]
        public string Comment
        {
            get
            {
                return m_Comment;
            }

            set
            {
                // Assigning null stores an empty string.
                m_Comment = value ?? string.Empty;
                RaisePropertyChanged(() => Comment);
            }
        }

        #endregion

        #region EditNameFeatures
        /// <summary>
        /// EditName is the name without the '~' prefix that non-standard signs store in Name.
        /// Example: setting 'ABC' stores '~ABC', and reading gives back 'ABC'; setting null stores
        /// '~'. Standard signs pass the value through unchanged, and the getter strips only one
        /// leading '~'.
        /// </summary>
        [RValidateProperty]
        public string EditName
        {
            get
            {
                string result = Name;
                if (!IsStandard && !string.IsNullOrEmpty(result))
                {
                    if (result[0] == '~')
                    {
                        result = result.Substring(1);
                    }
                }
                return result;
            }

            set
            {
                string result = value;
                if (!IsStandard)
                {
                    result = "~" + (value ?? string.Empty);
                }
                Name = result;
                RaisePropertyChanged(() => EditName);
            }
        }

        #endregion

        /// <summary>
        /// Вид справочника для аналитических признаков - «Аналитические признаки»
        /// </summary>
        public string GroupName
        {
            get
            {
                return "Аналитические признаки";
            }
        }

        #region INamedValueDescription Members

        bool INamedValueDescription.IsComparableWith(INamedValueDescription namedValueDescription)
        {
            // The same object is always comparable. Otherwise the other description must have a
            // domain that this sign's domain accepts. When both sides are expression signs and
            // this one has a non-empty comparable list, one of the two must also list the other. A
            // null description or one without a domain gives false.
            bool result = this == namedValueDescription;
            if (!result && namedValueDescription != null)
            {
                IDomain domain = namedValueDescription.Domain;
                if (domain != null)
                {
                    result = this.Domain.IsComparableWith(domain);
                    if (result)
                    {
                        RTypicalAnalyticalSignAsExpression thisExpressionSign = this as RTypicalAnalyticalSignAsExpression;
                        RTypicalAnalyticalSignAsExpression otherExpressionSign = namedValueDescription as RTypicalAnalyticalSignAsExpression;
                        if (thisExpressionSign != null && otherExpressionSign != null && thisExpressionSign.ComparableAnalyticalSigns.Count > 0)
                        {
                            result = thisExpressionSign.ComparableAnalyticalSigns.Contains((RTypicalAnalyticalSign)otherExpressionSign);
                            if (!result)
                            {
                                result = otherExpressionSign.ComparableAnalyticalSigns.Contains((RTypicalAnalyticalSign)thisExpressionSign);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #region INamedValueDescriptionBase Members

        ICollection<IVariableDescription> IVariableDescription.StructureElements
        {
            // Analytical signs have no structure elements; each call returns a new empty list.
            get { return new List<IVariableDescription>(); }
        }

        ICollection<IExecutingExpression> INamedValueDescription.Expressions
        {
            get
            {
                // Offers two expressions that both use the sign's name as script text, one for all
                // languages and one for Centura. Each needs a value before it can be evaluated.
                List<IExecutingExpression> result = new List<IExecutingExpression>();
                RExecutingExpression expr = new RExecutingExpression(LanguagesOfScript.All, this.Name);
                expr.IsNeedValueForEvaluate = true;
                result.Add(expr);
                expr = new RExecutingExpression(LanguagesOfScript.Centura, this.Name);
                expr.IsNeedValueForEvaluate = true;
                result.Add(expr);
                return result;
            }
        }
        #endregion

        #endregion

        public override bool SimpleEquals(object obj)
        {
            // Two objects of the same runtime type with equal Name are equal; with different names
            // the result falls back to base.Equals. Null or a different runtime type gives false.
            bool result = false;
            if (obj != null && this.GetType() == obj.GetType())
            {
                RTypicalAnalyticalSign asObj = obj as RTypicalAnalyticalSign;
                if (this.Name == asObj.Name)
                {
                    result = true;
                }
                else
                {
                    result = base.Equals(obj);
                }
            }
            return result;
        }



        #region IValidateableObject Members
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection result = base.VirtValidateBeforeSaving(provider);

            return result;
        }

        #endregion

        #region IXmlSerialaze Members

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode result = base.VirtAppendToXML(parent);

            return result;
        }

        protected override void VirtLoadFromXML(XmlNode parent)
        {
            base.VirtLoadFromXML(parent);


        }

        #endregion
    }
}
