using QUARATOR.Business.BankTopology;

namespace QUARATOR.Application
{
	/// <summary>
	/// Окружение сеанса работы: оператор, рабочее место, подразделение
	/// </summary>
	public interface IEnvironment
	{
		IUser User { get; }

		IWorkstation Workstation { get; }

		IDepartment Department { get; }
	}
}
