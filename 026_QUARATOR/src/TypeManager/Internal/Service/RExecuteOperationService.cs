/*
 * Describes the input and output parameters of a service call registered under the name
 * STATE_MACHINE.ExecuteOperation. The constructor copies only the IDs of the given user,
 * workstation and department, together with the operation type and date. Each property's
 * RServicePropertyAttribute binds it to a named parameter with a direction and database type.
 * Error and ErrorParams receive the output parameters p_sError and p_sErrorParams, each sized
 * 32000. AutoAddErrorParam is set to false, and those two error parameters are declared explicitly
 * here.
 */
using System;
using System.Data;
using QUARATOR.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Internal.Service
{
    /// <summary>
    /// Сервис, генерирующий список операций для последующего проведения
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteOperation", AutoAddErrorParam = false)]
    class RExecuteOperationService:RExecServiceAdapter
    {
        /// <summary>
        /// Rejects a null user, workplace or department with ArgumentNullException before any
        /// property is assigned. optp and operDate are value types, so they are not checked and any
        /// value, including zero, is accepted.
        /// </summary>
        public RExecuteOperationService(decimal optp, IUser user, IWorkstation workplace, IDepartment department, DateTime operDate)
        {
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

            OPTP = optp;
            UserID = user.ID;
            WorkplaceID = workplace.ID;
            DepartmentID = department.ID;
            OperDate = operDate;
        }

        [RServicePropertyAttribute("p_nOPTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OPTP { get; set; }

        [RServicePropertyAttribute("p_dtOperDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// The three IDs have private setters, so they are fixed once the constructor has read them
        /// from its arguments. OPTP and OperDate can still be reassigned before the call.
        /// </summary>
        [RServicePropertyAttribute("p_nEMID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Decimal)]
        public decimal UserID { get; private set; }
        [RServicePropertyAttribute("p_nOFID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal WorkplaceID { get; private set; }
        [RServicePropertyAttribute("p_nOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal DepartmentID { get; private set; }

        [RServicePropertyAttribute("p_sError", Direction=ParameterDirection.Output, OutDbType=DbParameterType.VarChar2, Size = 32000)]
        public string Error { get; set; }
        [RServicePropertyAttribute("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar2, Size = 32000)]
        public string ErrorParams { get; set; }
    }


}
