/*
 * Base for named objects that belong to a financial accounting schema. A child takes its edit mode
 * from the schema passed to its constructor and is marked as loaded at once. Name changes through
 * the setter raise a notification and then call the OnNameChanged hook. SetName and
 * RaiseNameChanged let derived code assign a name and announce it separately. OldName returns the
 * name recorded at load when one exists.
 */
namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    using global::QUARATOR.Common;
    using global::QUARATOR.Core.Metadata.Reflection;
    using System;
    using System.Linq.Expressions;

    internal abstract class RFinancialAccountingSxemaChildObject : RBaseObject
    {
        private QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp.RFinancialAccountingSxema m_FinancialAccountingSxema;
        private string m_sName;

        internal RFinancialAccountingSxemaChildObject(QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp.RFinancialAccountingSxema financialAccountingSxema)
        {
            // A null schema gives edit mode false.
            base.IsEditMode = (financialAccountingSxema != null) ? financialAccountingSxema.IsEditMode : false;
            base._IsLoad = true;
            this.m_FinancialAccountingSxema = financialAccountingSxema;
        }

        internal void RaiseNameChanged()
        {
            base.RaisePropertyChanged<string>(() => this.Name);
        }

        protected void SetName(string name)
        {
            this.m_sName = name;
        }

        [RValidateProperty]
        public string Name
        {
            get
            {
                base.CheckLoad();
                return this.m_sName;
            }
            set
            {
                // Assigning the same value does nothing, so no notification is raised and the hook
                // does not run.
                if (this.m_sName != value)
                {
                    this.SetName(value);
                    base.RaisePropertyChanged<string>(() => this.Name);
                    this.OnNameChanged();
                }
            }
        }

        protected virtual void OnNameChanged()
        {
        }

        public RFinancialAccountingSxema FinancialAccountingSxema
        {
            get
            {
                return this.m_FinancialAccountingSxema;
            }
            internal set
            {
                this.m_FinancialAccountingSxema = value;
            }
        }

        protected string OldName
        {
            get
            {
                string name = this.Name;
                // The saved load value of Name is looked up only for objects that are neither new
                // nor loaded from XML. Otherwise, or when no saved value is found, the current
                // Name is returned.
                if (!base.New && !base.IsLoadedFromXml)
                {
                    object loadValue = base.SavedPropColl.GetLoadValue(this, "Name");
                    if (loadValue != null)
                    {
                        name = Convert.ToString(loadValue);
                    }
                }
                return name;
            }
        }
    }
}
