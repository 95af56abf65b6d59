using System;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A parameter of a typical operation (a row of T07): its name, direction flags, value domain,
    /// default value and description. Saved and deleted with its operation.
    /// </summary>
    public class RTypicalOperationParameter : RBaseObject, ITypicalOperationParameter
    {
        private readonly RTypicalOperation m_TypicalOperation;
        private decimal m_ID;
        private string m_Name = string.Empty;
        private string m_Description = string.Empty;
        private string m_DefaultValue = string.Empty;
        private int m_Flags;
        private decimal m_DomainID;

        public RTypicalOperationParameter(RTypicalOperation typicalOperation, bool editMode)
            : base((editMode) ? ObjectUsingMode.Edit : ObjectUsingMode.Read)
        {
            m_TypicalOperation = typicalOperation;
        }

        /// <summary>
        /// Creates the parameter from its XML node.
        /// </summary>
        public RTypicalOperationParameter(RTypicalOperation typicalOperation, XmlNode xml, bool isNew)
            : this(typicalOperation, true)
        {
            LoadFromXML(xml);
            New = isNew;
        }

        /// <summary>
        /// The operation the parameter belongs to.
        /// </summary>
        public RTypicalOperation TypicalOperation
        {
            get { return m_TypicalOperation; }
        }

        [RSavedProperty("T07PRID")]
        public decimal ID
        {
            get { return m_ID; }
            set
            {
                if (m_ID != value)
                {
                    m_ID = value;
                    NotifyPropertyChanged(() => ID);
                }
            }
        }

        [RSavedProperty("T07NAME")]
        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
        }

        [RSavedProperty("T07DESC")]
        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    NotifyPropertyChanged(() => Description);
                }
            }
        }

        [RSavedProperty("T07DEFT")]
        public string DefaultValue
        {
            get { return m_DefaultValue; }
            set
            {
                if (m_DefaultValue != value)
                {
                    m_DefaultValue = value;
                    NotifyPropertyChanged(() => DefaultValue);
                }
            }
        }

        /// <summary>
        /// Direction bits (<see cref="RTypicalOperationParameterDirection"/>).
        /// </summary>
        [RSavedProperty("T07FLAG")]
        public int Flags
        {
            get { return m_Flags; }
            set
            {
                if (m_Flags != value)
                {
                    m_Flags = value;
                    NotifyPropertyChanged(() => Flags);
                    NotifyPropertyChanged(() => IsInput);
                    NotifyPropertyChanged(() => IsOutput);
                    NotifyPropertyChanged(() => IsResult);
                }
            }
        }

        /// <summary>
        /// The value domain of the parameter.
        /// </summary>
        [RSavedProperty("T07DMID")]
        public decimal DomainID
        {
            get { return m_DomainID; }
            set
            {
                if (m_DomainID != value)
                {
                    m_DomainID = value;
                    NotifyPropertyChanged(() => DomainID);
                    NotifyPropertyChanged(() => Type);
                }
            }
        }

        public bool IsInput
        {
            get { return HasDirection(RTypicalOperationParameterDirection.Input); }
            set { SetDirection(RTypicalOperationParameterDirection.Input, value); }
        }

        public bool IsOutput
        {
            get { return HasDirection(RTypicalOperationParameterDirection.Output); }
            set { SetDirection(RTypicalOperationParameterDirection.Output, value); }
        }

        public bool IsResult
        {
            get { return HasDirection(RTypicalOperationParameterDirection.Result); }
            set { SetDirection(RTypicalOperationParameterDirection.Result, value); }
        }

        /// <summary>
        /// The kind of value, read from and written to the domain: the boolean, date and number
        /// domains give their kinds, any other domain is a string.
        /// </summary>
        public TypeOfParameter Type
        {
            get
            {
                if (DomainID == RDomainPull.BooleanDomain.ID)
                    return TypeOfParameter.Boolean;
                if (DomainID == RDomainPull.DateDomain.ID)
                    return TypeOfParameter.DateTime;
                if (DomainID == RDomainPull.NumberDomain.ID)
                    return TypeOfParameter.Number;
                return TypeOfParameter.String;
            }
            set
            {
                switch (value)
                {
                    case TypeOfParameter.Boolean:
                        DomainID = RDomainPull.BooleanDomain.ID;
                        break;
                    case TypeOfParameter.DateTime:
                        DomainID = RDomainPull.DateDomain.ID;
                        break;
                    case TypeOfParameter.Number:
                        DomainID = RDomainPull.NumberDomain.ID;
                        break;
                    default:
                        DomainID = RDomainPull.StringDomain.ID;
                        break;
                }
            }
        }

        private bool HasDirection(RTypicalOperationParameterDirection direction)
        {
            return (((RTypicalOperationParameterDirection)Flags) & direction) == direction;
        }

        private void SetDirection(RTypicalOperationParameterDirection direction, bool value)
        {
            RTypicalOperationParameterDirection flags = (RTypicalOperationParameterDirection)Flags;
            Flags = (int)(value ? flags | direction : flags & ~direction);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // A parameter that was never saved has no row to delete.
            if (!New)
            {
                RTypicalOperationParameterDeleteService service = new RTypicalOperationParameterDeleteService()
                {
                    TypicalOperationParameterID = ID,
                    TypicalOperationID = TypicalOperation.ID
                };
                service.Execute(provider);
            }
            base.VirtDelete(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            if (New || Changed)
            {
                RTypicalOperationParameterInsertService service;
                if (New)
                {
                    RTypicalOperationParameterGetNextIDService next = new RTypicalOperationParameterGetNextIDService()
                    {
                        TypicalOperationID = TypicalOperation.ID
                    };
                    next.Execute(provider);
                    ID = next.TypicalOperationParameterID;
                    service = new RTypicalOperationParameterInsertService();
                }
                else
                    service = new RTypicalOperationParameterUpdateService();
                service.TypicalOperationParameterID = ID;
                service.TypicalOperationID = TypicalOperation.ID;
                service.Name = Name;
                service.Comment = Description;
                service.DefaultValue = DefaultValue;
                service.Flags = Flags;
                service.DomainID = DomainID;
                service.Execute(provider);
            }
        }
    }
}
