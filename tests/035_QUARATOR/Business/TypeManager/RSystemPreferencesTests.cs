using NUnit.Framework;
using QUARATOR.Business;
using QUARATOR.Business.Card;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Business.TypeManager
{
    /// <summary>
    /// The system preferences that the environment hands out: one object for the program, which gives
    /// the managers the calls read through it.
    /// </summary>
    [TestFixture]
    public class RSystemPreferencesTests
    {
        [Test]
        public void EnvironmentHandsOutOnePreferencesWithTheProgramsManagers()
        {
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();

            ISystemPreferences preferences = REnvironment.Current.SystemPreferences;

            Assert.AreSame(preferences, REnvironment.Current.SystemPreferences);
            Assert.IsInstanceOf<TypicalObjectsManager>(preferences.TypicalOperationManager);
            Assert.AreSame(preferences.TypicalOperationManager, REnvironment.Current.SystemPreferences.TypicalOperationManager);
            Assert.AreSame(ServiceLocator.Instance.Resolve<ICardManager>(), preferences.CardManager);
        }
    }
}
