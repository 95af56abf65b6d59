/*
 * Turns a script state into a list of named database parameters, each one marked as input. Both
 * overloads add the same seventeen names in the same order with the same types: OPDT and ODDT are
 * dates and the rest are numbers. The first overload copies every identifier from the script
 * state. The second overload takes PHID and PHPV from a given phase of the operation. It also
 * takes EMID, OFID and OWID from the current environment instead of from the stored state. Neither
 * overload checks its arguments, so a null script state or phase throws NullReferenceException the
 * first time it is read.
 */
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Формирователь коллекции сохраняемых параметров скрипт-состояния
    /// </summary>
    internal static class SavedParametersListSSFormer
    {
        /// <summary>
        /// Формирование коллеции сохраняемых параметров скрипт состояния
        /// </summary>
        /// <param name="ScrState">Скрипт-состояние</param>
        /// <returns>Коллеция сохраняемых параметров скрипт-состояния</returns>
        internal static RSavedParamCollection FormScriptState(IScriptState ScrState)
        {
            // Entries are added in a fixed order. A new name has to be added to both overloads to
            // keep their lists alike.
            RSavedParamCollection result = new RSavedParamCollection();
            // Each entry is filled in a fresh RSavedParam and added before the variable moves on
            // to the next one.
            RSavedParam userOperParam = new RSavedParam();
            userOperParam.Name = "OPID";
            userOperParam.OraType = DbParameterType.Number;
            // ParameterDirection.Input means these values only go into the statement. Nothing is
            // read back through them.
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PRID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.PRID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PHID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // In this overload PHID and PHPV are copied from the script state as they are stored.
            // The second overload works them out from the phase instead.
            userOperParam.Value = ScrState.PHID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "SEID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.SEID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPDT";
            // OPDT and ODDT are the only entries typed as Date. Every other entry is sent as
            // Number.
            userOperParam.OraType = DbParameterType.Date;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPDT;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "ODDT";
            userOperParam.OraType = DbParameterType.Date;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.ODDT;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "EMID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // EMID, OFID and OWID are taken from the script state here. The second overload reads
            // them from the environment at the time of the call.
            userOperParam.Value = ScrState.EMID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OFID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OFID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OWID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OWID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "IDTP";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.IDTP;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "GRFL";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // GRFL is the number of documents on the bank operation, or 0 when that collection is
            // null. For example, two documents give 2. BankOperation itself is not checked, so a
            // null BankOperation throws.
            userOperParam.Value = ScrState.BankOperation.OperationDocuments != null ? ScrState.BankOperation.OperationDocuments.Count : 0;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PHPV";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.PHPV;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPTP";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPTP;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_EMID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID_EMID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_OFID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID_OFID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_OWID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID_OWID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "ROLLBACK";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Rollback is a bool, but the entry is typed Number, so true becomes 1 and false
            // becomes 0.
            userOperParam.Value = ScrState.Rollback ? 1 : 0;
            result.Add(userOperParam);
            // The list always holds seventeen entries. None is skipped when its source value is
            // empty.
            return result;
        }

        /// <summary>
        /// Builds the same list for a chosen phase and for the current user, workstation and
        /// department, not for the ones stored in the script state. A null phaseInOperation throws
        /// when PHID is filled.
        /// </summary>
        internal static RSavedParamCollection FormScriptState(IScriptState ScrState, RTypicalPhaseInOperation phaseInOperation)
        {
            RSavedParamCollection result = new RSavedParamCollection();
            RSavedParam userOperParam = new RSavedParam();
            userOperParam.Name = "OPID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PRID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.PRID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PHID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // PHID is the phase's IdInOperation, not ScrState.PHID, so the list describes the
            // given phase even when the script state points to another one.
            userOperParam.Value = phaseInOperation.IdInOperation;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "SEID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.SEID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPDT";
            userOperParam.OraType = DbParameterType.Date;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPDT;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "ODDT";
            userOperParam.OraType = DbParameterType.Date;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.ODDT;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "EMID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Read from REnvironment.Current when the method is called. The same script state
            // formed under another user gives a different EMID.
            userOperParam.Value = REnvironment.Current.User.ID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OFID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Workstation ID of the current environment, not ScrState.OFID.
            userOperParam.Value = REnvironment.Current.Workstation.ID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OWID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Department ID of the current environment, not ScrState.OWID.
            userOperParam.Value = REnvironment.Current.Department.ID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "IDTP";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.IDTP;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "GRFL";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Same rule as in the first overload: the document count, or 0 when the collection is
            // null.
            userOperParam.Value = ScrState.BankOperation.OperationDocuments != null ? ScrState.BankOperation.OperationDocuments.Count : 0;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "PHPV";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // PHPV is one less than the phase's IdInOperation. For example, IdInOperation 3 gives
            // 2 and 1 gives 0. There is no lower bound, so 0 would give -1.
            userOperParam.Value = phaseInOperation.IdInOperation - 1;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPTP";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPTP;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_EMID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // OPID_EMID, OPID_OFID and OPID_OWID still come from the script state, even though
            // EMID, OFID and OWID above come from the environment.
            userOperParam.Value = ScrState.OPID_EMID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_OFID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID_OFID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "OPID_OWID";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            userOperParam.Value = ScrState.OPID_OWID;
            result.Add(userOperParam);

            userOperParam = new RSavedParam();
            userOperParam.Name = "ROLLBACK";
            userOperParam.OraType = DbParameterType.Number;
            userOperParam.Direct = ParameterDirection.Input;
            // Sent as 1 or 0 because the entry is numeric, the same as in the first overload.
            userOperParam.Value = ScrState.Rollback ? 1 : 0;
            result.Add(userOperParam);
            // Same seventeen names in the same order as the first overload. Only PHID, PHPV, EMID,
            // OFID and OWID can differ.
            return result;
        }
    }

}
