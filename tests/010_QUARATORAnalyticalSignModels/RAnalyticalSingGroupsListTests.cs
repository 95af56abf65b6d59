using System.Reflection;
using System.Runtime.CompilerServices;
using NUnit.Framework;
using QUARATOR.AnalyticalSign.Models;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.AnalyticalSign.Models
{
	[TestFixture]
	public class RAnalyticalSingGroupsListTests
	{
		// The list's changed flag, cleared by each read of the groups' names.
		private static readonly FieldInfo Changed =
			typeof(RAnalyticalSingGroupsList).GetField("isGroupsChanded", BindingFlags.Static | BindingFlags.NonPublic);

		/// <summary>
		/// A group created after the names were read is announced by an event of the groups'
		/// type, and the next name check reads the names again.
		/// </summary>
		[Test]
		public void AGroupEventAfterTheNamesWereReadMakesThemReadAgain()
		{
			// The locator and the event manager as the start sets them up; the manager replaced is
			// put back.
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();
			IEventManager previous = ServiceLocator.Instance.TryResolve<IEventManager>();
			IEventManager manager = new RBaseEventManager();
			ServiceLocator.Instance.RegisterInstance<IEventManager>(manager);
			try
			{
				RuntimeHelpers.RunClassConstructor(typeof(RAnalyticalSingGroupsList).TypeHandle);
				Changed.SetValue(null, false);

				manager.SetEvent(manager.CreateEvent(this, REventType.ObjectAdded, 5, 0, (long)ABSDataTypes.m_AnaliticalSignsGroupConstTypeId));

				Assert.IsTrue((bool)Changed.GetValue(null));
			}
			finally
			{
				Changed.SetValue(null, true);
				if (previous != null)
					ServiceLocator.Instance.RegisterInstance(previous);
			}
		}
	}
}
