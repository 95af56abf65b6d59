using System;
using System.Data;
using System.Xml;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A realization (body) of a typical phase: the script that carries the phase out, or undoes it
    /// when IsRollback, in one language. A row of the phase's realizations holds the language, the
    /// direction and the script in the form CompatibleScript gives.
    /// </summary>
    public class RTypicalPhaseBody : RExecutionScript, ITypicalPhaseBody
    {
        private readonly ITypicalPhase m_TypicalPhase;
        private bool m_IsRollback;
        private bool m_IsDefault;

        public RTypicalPhaseBody(ITypicalPhase typicalPhase, bool editMode)
            : base((editMode) ? ObjectUsingMode.Edit : ObjectUsingMode.Read)
        {
            m_TypicalPhase = typicalPhase;
        }

        public ITypicalPhase TypicalPhase
        {
            get { return m_TypicalPhase; }
        }

        public bool IsRollback
        {
            get { return m_IsRollback; }
            set
            {
                m_IsRollback = value;
                NotifyPropertyChanged(() => IsRollback);
            }
        }

        /// <summary>
        /// Marks the body the phase runs in its direction (the one of the highest language
        /// priority); it is kept in the phase record itself.
        /// </summary>
        public bool IsDefault
        {
            get { return m_IsDefault; }
            set
            {
                m_IsDefault = value;
                NotifyPropertyChanged(() => IsDefault);
            }
        }

        /// <summary>
        /// The script as stored: the XML of its language, direction and parts, which LoadFromXML
        /// reads back.
        /// </summary>
        public string CompatibleScript
        {
            get { return GetXml().OuterXml; }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            object script = reader["SCRIPT"];
            if (script != DBNull.Value && !string.IsNullOrEmpty(Convert.ToString(script)))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(Convert.ToString(script));
                LoadFromXML(document.DocumentElement);
            }
            Language = (LanguagesOfScript)Convert.ToInt32(reader["LANGUAGE"]);
            IsRollback = Convert.ToBoolean(reader["ISROLLBACK"]);
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            if (!New)
            {
                RTypicalPhaseRealizationDeleteService service = new RTypicalPhaseRealizationDeleteService()
                {
                    TypicalPhaseID = TypicalPhase.ID,
                    Language = (int)Language,
                    IsRollback = IsRollback
                };
                service.Execute(provider);
            }
            base.VirtDelete(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            RTypicalPhaseRealizationSaveService service = new RTypicalPhaseRealizationSaveService()
            {
                TypicalPhaseID = TypicalPhase.ID,
                Language = (int)Language,
                IsRollback = IsRollback,
                Script = CompatibleScript
            };
            service.Execute(provider);
        }
    }
}
