using NUnit.Framework;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Core.OperationEngine
{
	/// <summary>
	/// The operation engine's helper, through which screens start operations and run transitions:
	/// the program's component configuration hands out the engine's own helper, one for the program.
	/// </summary>
	[TestFixture]
	public class ROperationEngineHelperTests
	{
		[Test]
		public void ScreensResolveTheEnginesOwnHelperOncePerProgram()
		{
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();

			IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();

			Assert.IsInstanceOf<ROperationEngineHelper>(helper);
			Assert.AreSame(helper, ServiceLocator.Instance.Resolve<IOperationEngineHelper>());
		}
	}
}
