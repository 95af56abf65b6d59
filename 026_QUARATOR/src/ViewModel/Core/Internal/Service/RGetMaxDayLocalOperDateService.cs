/*
 * Two database service wrappers that return how many days a workstation's local operation date may
 * be moved forward or back. Each takes the department id and the user type as input parameters.
 * After Execute, the function's return value is read from MaxDaysIncrease or MaxDaysDecrease.
 * RSetLocalOperDateViewModel treats a negative result as no limit.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;

namespace QUARATOR.ViewModel.Core.Internal.Service
{
	[RServiceName("CALENDAR.GetMaxDayIncreaseLocalOperDate",
		AutoAddErrorParam = false)]
	internal class RGetMaxDayIncreaseLocalOperDateService : RExecServiceAdapter
	{
		public RGetMaxDayIncreaseLocalOperDateService(long departmentID, RUserType userType)
		{
			this.DepartmentID = departmentID;
			// The enum is passed as its integer value for p_nUserLevel.
			this.UserType = (int)userType;
		}

		#region Параметры сервиса

		[RServiceProperty("p_nOWID",
			Direction = System.Data.ParameterDirection.Input,
			OutDbType = DbParameterType.Number)]
		public long DepartmentID { get; private set; }

		[RServiceProperty("p_nUserLevel",
			Direction = System.Data.ParameterDirection.Input,
			OutDbType = DbParameterType.Integer)]
		public int UserType { get; private set; }

		/// <summary>
		/// Filled from the function's return value by Execute; a negative value makes the caller
		/// skip the forward limit check.
		/// </summary>
		[RServiceProperty("Result",
			Direction = System.Data.ParameterDirection.ReturnValue,
			OutDbType = DbParameterType.Integer)]
		public int MaxDaysIncrease { get; private set; }

		#endregion Параметры сервиса
	}

	[RServiceName("CALENDAR.GetMaxDayDecreaseLocalOperDate",
		AutoAddErrorParam = false)]
	internal class RGetMaxDayDecreaseLocalOperDateService : RExecServiceAdapter
	{
		public RGetMaxDayDecreaseLocalOperDateService(long departmentID, RUserType userType)
		{
			this.DepartmentID = departmentID;
			// Same inputs as the increase service, sent to the decrease function.
			this.UserType = (int)userType;
		}

		#region Параметры сервиса

		[RServiceProperty("p_nOWID",
			Direction = System.Data.ParameterDirection.Input,
			OutDbType = DbParameterType.Number)]
		public long DepartmentID { get; private set; }

		[RServiceProperty("p_nUserLevel",
			Direction = System.Data.ParameterDirection.Input,
			OutDbType = DbParameterType.Integer)]
		public int UserType { get; private set; }

		/// <summary>
		/// Filled from the return value by Execute; a negative value makes the caller skip the
		/// backward limit check.
		/// </summary>
		[RServiceProperty("Result",
			Direction = System.Data.ParameterDirection.ReturnValue,
			OutDbType = DbParameterType.Integer)]
		public int MaxDaysDecrease { get; private set; }

		#endregion Параметры сервиса
	}
}
