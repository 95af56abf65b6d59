using System;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Executes the transition with the given system name for the objects selected beforehand; the
    /// operations it starts are read afterwards with STATE_MACHINE.GetStartedOperationList. An error
    /// comes back as its code and parameters. The procedure and its first parameter's names are not
    /// given in the code.
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteTransitionBySysName", AutoAddErrorParam = false)]
    internal class RExecuteTransitionBySysNameService : RExecServiceAdapter
    {
        public RExecuteTransitionBySysNameService(TransitionSystemName transitionSystemName, IUser user, IWorkstation workplace, IDepartment department, DateTime operDate)
        {
            // Only the IDs of the user, workplace and department are sent, so all three are required.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (workplace == null)
            {
                throw new ArgumentNullException("workplace");
            }

            if (department == null)
            {
                throw new ArgumentNullException("department");
            }

            TransitionSystemNameID = (int)transitionSystemName;
            UserID = user.ID;
            WorkplaceID = workplace.ID;
            DepartmentID = department.ID;
            OperDate = operDate;
        }

        [RServicePropertyAttribute("p_nSysNameID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public int TransitionSystemNameID { get; set; }

        [RServicePropertyAttribute("p_nEMID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal UserID { get; private set; }

        [RServicePropertyAttribute("p_nOFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal WorkplaceID { get; private set; }

        [RServicePropertyAttribute("p_nOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal DepartmentID { get; private set; }

        [RServicePropertyAttribute("p_dtOperDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime OperDate { get; set; }

        [RServicePropertyAttribute("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string Error { get; set; }

        [RServicePropertyAttribute("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string ErrorParams { get; set; }
    }
}
