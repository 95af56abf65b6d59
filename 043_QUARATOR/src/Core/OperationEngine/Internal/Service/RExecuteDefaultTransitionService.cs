using System;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Executes the default transition of each object selected beforehand; the operations it starts
    /// are read afterwards with STATE_MACHINE.GetStartedOperationList. The procedure name is not
    /// given in the code.
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteDefaultTransition", AutoAddErrorParam = false)]
    internal class RExecuteDefaultTransitionService : RExecServiceAdapter
    {
        public RExecuteDefaultTransitionService(IUser user, IWorkstation workplace, IDepartment department, DateTime operDate)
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

            UserID = user.ID;
            WorkplaceID = workplace.ID;
            DepartmentID = department.ID;
            OperDate = operDate;
        }

        [RServicePropertyAttribute("p_nEMID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal UserID { get; private set; }

        [RServicePropertyAttribute("p_nOFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal WorkplaceID { get; private set; }

        [RServicePropertyAttribute("p_nOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal DepartmentID { get; private set; }

        [RServicePropertyAttribute("p_dtOperDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime OperDate { get; set; }
    }
}
