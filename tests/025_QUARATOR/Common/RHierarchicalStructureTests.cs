using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Framework.Common
{
	[TestFixture]
	public class RHierarchicalStructureTests
	{
		[Test]
		public void ASavedStructureGivesItsOwner()
		{
			// The owner is made through the business factory, which needs the locator and the event
			// manager that the start sets up; the manager replaced is put back.
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();
			IEventManager previous = ServiceLocator.Instance.TryResolve<IEventManager>();
			ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());
			try
			{
				var structure = new RHierarchicalStructure(1) { New = false, DisableAutoLoad = true };

				Assert.IsInstanceOf<RObject>(structure.Owner);
			}
			finally
			{
				if (previous != null)
					ServiceLocator.Instance.RegisterInstance(previous);
			}
		}
	}
}
