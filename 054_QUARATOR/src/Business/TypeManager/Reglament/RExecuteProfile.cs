/*
 * Loads, saves and deletes an execute-profile reglament record through the REGLAMENT procedures.
 * The profile's parameter expressions are stored as one delimited string column. They are exposed
 * as an editable list that is parsed from that string on first access and joined back into it for
 * change checks and before each save. IsExecuteProfileWithoutForm is a bit inside Flags. Loading a
 * record that does not exist turns the object into a new one instead of failing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// The New flag is sent as the BigInt input bNew on save. It has no load column.
    /// </summary>
    [RSavedClassProperty("p_ID", "p_ID", "ID", LoadOraType = DbParameterType.BigInt, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.BigInt, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("T16NAME", "p_T16NAME", "Name")]
    [RSavedClassProperty("T16OBTP", "p_T16OBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("T16SCDE", "p_T16SCDE", "ApplicationStateID")]
    [RSavedClassProperty("", "bNew", "New", SavedOraType = DbParameterType.BigInt, SavedDirection = System.Data.ParameterDirection.Input)]

    [RLoadProcedure("REGLAMENT.ExecuteProfile_Load", ThisOnly = true)]
    [RSavedProcedure("REGLAMENT.ExecuteProfile_Save", ThisOnly = true, AutoAddErrorParam = true)]
    [RDeleteProcedure("REGLAMENT.ExecuteProfile_Deleted", ThisOnly = true)]
    [XmlRoot("RExecuteProfile")]
    public class RExecuteProfile : RBaseTypicalReglament
    {
        #region properties

        /// <summary>
        /// The raw stored form: entries are separated by '\x18', and the name and expression inside
        /// an entry by '\x1a'.
        /// </summary>
        protected string m_ProfileParametersExpressionsString;

        /// <summary>
        /// Выражения для параметров
        /// </summary>
        [RSavedProperty("T16PARM", "p_T16PARM", LoadSize=100000000)]
        [XmlElement("ProfileParametersExpressionsString", Order=9)]
        public string ProfileParametersExpressionsString
        {
            get
            {
                CheckLoad();
                return m_ProfileParametersExpressionsString;
            }
            set
            {
                m_ProfileParametersExpressionsString = value;
            }
        }

        protected decimal m_ReglamentOwnerType;

        /// <summary>
        /// Тип владельца регламента (1:профиль, 2:операция)
        /// используется для того чтобы знать на кого распространяется регламент (на профиль или на операцию)
        /// </summary>
        [RSavedProperty("T16TYPE", "p_T16TYPE")]
        [XmlElement("ReglamentOwnerType", Order=10)]
        public decimal ReglamentOwnerType
        {
            // VirtSave sets this to 1 before every save, so any other value set on the object is
            // not the one saved.
            get
            {
                CheckLoad();
                return m_ReglamentOwnerType;
            }
            set
            {
                m_ReglamentOwnerType = value;
            }
        }

        [XmlElement("IsExecuteProfileWithoutForm", Order=11)]
        public bool IsExecuteProfileWithoutForm
        {
            // The setter replaces Flags with a copy that has the bit set or cleared, then raises
            // the change notification.
            get { return this.Flags.BitGet(TypicalReglamentFlags.ExecuteProfileWithoutForm); }
            set
            {
                Flags = Flags.SetFlag(TypicalReglamentFlags.ExecuteProfileWithoutForm, value);
                NotifyPropertyChanged(() => IsExecuteProfileWithoutForm);
            }
        }

        #endregion properties

        protected ObservableCollection<RExecuteProfileParameterExpression> m_Expressions;

        [XmlIgnore]
        public ObservableCollection<RExecuteProfileParameterExpression> Expressions
        {
            // The list is parsed once from the stored string. For example, "a\x1ax\x18b\x1ay"
            // gives (a,x) and (b,y). An entry with no '\x1a', including the single empty entry
            // from an empty string, is skipped, and parts after the second are dropped. Later
            // changes to the string are not reflected until the field is set to null.
            get
            {
                if (m_Expressions == null)
                {
                    m_Expressions = new ObservableCollection<RExecuteProfileParameterExpression>();
                    var arr = ProfileParametersExpressionsString.Split(new char[] { '\x18' });
                    foreach (var s in arr)
                    {
                        var node = s.Split(new char[] { '\x1a' });
                        if (node.Count() > 1)
                        {
                            m_Expressions.Add(new RExecuteProfileParameterExpression(node[0], node[1]));
                        }

                    }
                }
                return m_Expressions;
            }
            set
            {
                m_Expressions = value;
                RaisePropertyChanged(() => Expressions);
            }
        }

        /// <summary>
        /// Joins each ParameterString with '\x18', with no trailing separator, so the list
        /// (a,x),(b,y) gives "a\x1ax\x18b\x1ay" and an empty list gives an empty string. Reading
        /// Expressions here parses the stored string if that has not happened yet.
        /// </summary>
        private string MakeStringFromExpressions()
        {
            var result = string.Empty;
            for (int i = 0; i < Expressions.Count; i++)
            {
                var item = Expressions[i];
                if (i > 0)
                    result += "\x18" + item.ParameterString;
                else
                    result += item.ParameterString;
            }
            return result;
        }

        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        protected override bool IsChanged()
        {
            // List edits are detected by comparing the rejoined string with the stored one. A
            // stored "a\x1ab\x1ac" parses to (a,b) and rejoins as "a\x1ab", so it counts as
            // changed. Because && binds tighter than ||, a new profile also counts as changed when
            // the without-form bit is set.
            return base.IsChanged() || ProfileParametersExpressionsString != MakeStringFromExpressions() || this.New && IsExecuteProfileWithoutForm;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // The string is rebuilt from the list before the base save, so the saved column
            // reflects list edits. The type ID is set before the base save as well.
            ProfileParametersExpressionsString = MakeStringFromExpressions();
            ReglamentOwnerType = 1;
            SetTypeID(RObjectStandardTypes.ExecuteProfileType);
            base.VirtSave(provider);
        }

        /// <summary>
        /// Only the not-found exception is absorbed; any other exception propagates.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch (RDBNotFoundException) { this.New = true; }
        }

        /// <summary>
        /// Only a source that is an RExecuteProfile is copied; anything else leaves this object
        /// unchanged.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            var sourceProfile = source as RExecuteProfile;
            if (sourceProfile != null)
            {
                Name = sourceProfile.Name;
                SetTypeID(sourceProfile.TypeID);
                ApplicationStateID = sourceProfile.ApplicationStateID;
                ProfileParametersExpressionsString = sourceProfile.ProfileParametersExpressionsString;
                // Clearing the list makes the next read of Expressions reparse the string just
                // copied.
                Expressions = null;
                ReglamentOwnerType = sourceProfile.ReglamentOwnerType;

                Condition = sourceProfile.Condition;
                SerializedParameters = sourceProfile.SerializedParameters;
                TypicalOperationID = sourceProfile.TypicalOperationID;
                RepeatPeriod = sourceProfile.RepeatPeriod;

                DecFlags = sourceProfile.DecFlags;
            }
        }

        /// <summary>
        /// Compares the stored expression string, not the list, so list edits made since the last
        /// save or merge are not seen. A null argument gives false.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool result = true;
            if (obj != null)
            {
                RExecuteProfile curObj = obj as RExecuteProfile;

                if (this.ID != curObj.ID || this.Name != curObj.Name || this.Condition != curObj.Condition || this.RepeatPeriod != curObj.RepeatPeriod || ProfileParametersExpressionsString != curObj.ProfileParametersExpressionsString || ReglamentOwnerType != curObj.ReglamentOwnerType || IsExecuteProfileWithoutForm != curObj.IsExecuteProfileWithoutForm)
                    result = false;
            }
            else result = false;

            return result;
        }

        /// <summary>
        /// Both constructors start with an empty string, so parsing in Expressions always has a
        /// string to split.
        /// </summary>
        public RExecuteProfile() : base() { ProfileParametersExpressionsString = string.Empty; }
        public RExecuteProfile(decimal id, ObjectUsingMode mode) : base(id, mode) { ProfileParametersExpressionsString = string.Empty; }
    }

    /// <summary>
    /// A name/expression pair that raises change notifications when either part is edited.
    /// </summary>
    public class RExecuteProfileParameterExpression : ObservableObject
    {
        private string m_Name;
        private string m_Expression;

        public RExecuteProfileParameterExpression(string name, string expression)
        {
            m_Name = name;
            m_Expression = expression;
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Expression
        {
            get { return m_Expression; }
            set
            {
                m_Expression = value;
                RaisePropertyChanged(() => Expression);
            }
        }

        public string ParameterString
        {
            get
            {
                // Name "p1" with Expression "x+1" gives "p1", then '\x1a', then "x+1". A name or
                // expression that itself contains '\x1a' or '\x18' splits differently when the
                // string is parsed back.
                return Name + '\x1a' + Expression;
            }
        }
    }
}
