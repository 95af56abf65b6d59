using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A form of a typical phase (a P20 row): its XAML text, comment and flags.
    /// </summary>
    [RSavedClassProperty("P20OBID", "p_nOBID", "ID", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("P20PRNM", "p_sPRNM", "Name")]
    [RSavedProcedure("TYPICAL_PHASE.PhaseForm_Save", ThisOnly = true)]
    [RDeleteProcedure("TYPICAL_PHASE.PhaseForm_Delete", ThisOnly = true)]
    public class RTypicalPhaseForm : RObject, ITypicalPhaseForm
    {
        /// <summary>
        /// Bits of P20FLAG.
        /// </summary>
        [Flags]
        private enum FormFlags
        {
            None = 0,
            Standard = 0x1,
            CSharp = 0x2,
            SilverLight = 0x4
        }

        private readonly ITypicalPhase m_TypicalPhase;
        private decimal m_TypicalPhaseID;
        private int m_Flags;
        private string m_Comment = string.Empty;
        private string m_XAML = string.Empty;

        public RTypicalPhaseForm(ITypicalPhase typicalPhase, bool editMode)
            : base((editMode) ? ObjectUsingMode.Edit : ObjectUsingMode.Read)
        {
            m_TypicalPhase = typicalPhase;
        }

        public ITypicalPhase TypicalPhase
        {
            get { return m_TypicalPhase; }
        }

        /// <summary>
        /// The phase the form belongs to; the owning phase's ID when there is one.
        /// </summary>
        [RSavedProperty("P20PHTP", "p_nPHTP")]
        public decimal TypicalPhaseID
        {
            get { return m_TypicalPhase != null ? m_TypicalPhase.ID : m_TypicalPhaseID; }
            set { m_TypicalPhaseID = value; }
        }

        [RSavedProperty("P20FLAG", "p_nFLAG")]
        public int Flags
        {
            get { return m_Flags; }
            set
            {
                m_Flags = value;
                NotifyPropertyChanged(() => Flags);
            }
        }

        [RSavedProperty("P20COMM", "p_sCOMM")]
        public string Comment
        {
            get { return m_Comment; }
            set
            {
                m_Comment = value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        [RSavedProperty("P20INFO", "p_sINFO", SavedOraType = DbParameterType.Clob)]
        public virtual string XAML
        {
            get { return m_XAML; }
            set
            {
                m_XAML = value;
                NotifyPropertyChanged(() => XAML);
            }
        }

        public bool IsStandard
        {
            get { return HasFlag(FormFlags.Standard); }
            set { SetFlag(FormFlags.Standard, value); }
        }

        public bool IsCSharp
        {
            get { return HasFlag(FormFlags.CSharp); }
            set { SetFlag(FormFlags.CSharp, value); }
        }

        public bool IsSilverLight
        {
            get { return HasFlag(FormFlags.SilverLight); }
            set { SetFlag(FormFlags.SilverLight, value); }
        }

        public virtual bool IsDefault
        {
            get { return false; }
        }

        private bool HasFlag(FormFlags flag)
        {
            return (((FormFlags)Flags) & flag) == flag;
        }

        private void SetFlag(FormFlags flag, bool value)
        {
            Flags = (int)(value ? ((FormFlags)Flags) | flag : ((FormFlags)Flags) & ~flag);
        }
    }

    /// <summary>
    /// The form every phase has: its XAML is built by the server from the phase
    /// (TYPICAL_OPERATION.GetPhaseXAML) and is not stored.
    /// </summary>
    public class RTypicalPhaseFormDefault : RTypicalPhaseForm
    {
        private string m_GeneratedXAML;

        public RTypicalPhaseFormDefault(ITypicalPhase typicalPhase)
            : base(typicalPhase, false)
        {
            Name = "<Default>";
            _IsLoad = true;
        }

        public override bool IsDefault
        {
            get { return true; }
        }

        public override string XAML
        {
            get
            {
                if (m_GeneratedXAML == null)
                    m_GeneratedXAML = LoadXAML();
                return m_GeneratedXAML;
            }
            set { }
        }

        /// <summary>
        /// Drops the built XAML, so the next read builds it again from the phase as it is now.
        /// </summary>
        public void ResetXAML()
        {
            m_GeneratedXAML = null;
            NotifyPropertyChanged(() => XAML);
        }

        private string LoadXAML()
        {
            string result = string.Empty;
            RBaseCommand command = new RBaseCommand("select TYPICAL_OPERATION.GetPhaseXAML(:nPHTP, NULL, NULL, NULL) from dual");
            command.Parameters.Add("nPHTP", TypicalPhaseID);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (reader.Read() && !reader.IsDBNull(0))
                    result = reader.GetString(0);
            }
            return result;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
        }
    }
}
