using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.BusinessFactory
{
    /// <summary>
    /// The factory through which the screens read a business object by its type and ID.
    /// </summary>
    [TestFixture]
    public class RBusinessObjectFactoryTests
    {
        [Test]
        public void AnAgreementWhoseOnlyEmptyConstructorHasDefaultArgumentsIsReadByItsType()
        {
            // The locator and the event manager as the start sets them up where no other is configured.
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());

            var agree = RBusinessObjectFactory.Current.GetObject(7m, typeof(RPhysicAgree));

            Assert.IsInstanceOf<RPhysicAgree>(agree);
            Assert.AreEqual(7m, agree.ID);
        }
    }
}
