/*
 * Defines three built-in states: finish, start and empty. Each one is created already marked as
 * loaded and standard, and has a fixed display name. Its ID equals a fixed negative
 * ApplicationStateID, and its VirtSave does nothing. An exception type reports a state declaration
 * that cannot be found.
 */
using System;
using QUARATOR.Business.TypeManager;
namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Конечное состояние. 
    /// </summary>
    internal class RFinishState : RState
    {
        internal RFinishState(IType typeDecl)
            : base(typeDecl, false)
        {
            _IsLoad = true;
            this.ApplicationStateID = -201;
            // ID is copied from ApplicationStateID, so FindByID(-201) and
            // FindByApplicationStateID(-201) on a state collection both return this state.
            ID = ApplicationStateID;
            Name = "Конечное";
            IsStandard = true;
        }
        public override bool IsFinish { get { return true; } }
        public override string ToString()
        {
            return Name;
        }
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {

        }
    }
    internal class RStartState : RState
    {
        /// <summary>
        /// Unlike the other two states, this constructor takes an RType rather than an IType.
        /// </summary>
        internal RStartState(RType typeDecl)
            : base(typeDecl, false)
        {
            _IsLoad = true;
            this.ApplicationStateID = -200;
            ID = ApplicationStateID;
            Name = "Начальное";
            IsStandard = true;
        }
        public override bool IsStart { get { return true; } }
        public override string ToString()
        {
            return Name;
        }
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {

        }
    }
    internal class REmptyState : RState
    {
        internal REmptyState(IType typeDecl)
            : base(typeDecl, false)
        {
            _IsLoad = true;
            this.ApplicationStateID = -202;
            ID = ApplicationStateID;
            Name = "<Нет>";
            IsStandard = true;
        }
        /// <summary>
        /// The empty state overrides both the start flag and the finish flag to false.
        /// </summary>
        public override bool IsStart { get { return false; } }
        public override bool IsFinish { get { return false; } }
        public override string ToString()
        {
            return Name;
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {

        }
    }
    [global::System.Serializable]
    public class RStateDeclarationNotFoundException : global::QUARATOR.Common.RGeneralException
    {
        /// <summary>
        /// The state ID is passed to the message as whole-number text, so 15.0 becomes "15".
        /// </summary>
        public RStateDeclarationNotFoundException(decimal p_nStateID)
            : base("TP084", Convert.ToInt64(p_nStateID).ToString())
        { }
    }
}
