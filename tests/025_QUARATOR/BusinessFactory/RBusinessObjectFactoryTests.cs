using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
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
        public void AnAgreementWhoseOnlyEmptyConstructorHasDefaultArgumentsIsReadByItsTypeAsAStoredObject()
        {
            // The locator and the event manager as the start sets them up where no other is configured;
            // the manager replaced is put back.
            if (ServiceLocator.Instance == null)
                new UnityRun().Run();
            IEventManager previous = ServiceLocator.Instance.TryResolve<IEventManager>();
            ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());
            try
            {
                var agree = RBusinessObjectFactory.Current.GetObject(7m, typeof(RPhysicAgree));

                Assert.IsInstanceOf<RPhysicAgree>(agree);
                Assert.AreEqual(7m, agree.ID);
                // A new object would never load its stored fields and would be saved as an insert.
                Assert.IsFalse(((RBaseObject)agree).New);
            }
            finally
            {
                if (previous != null)
                    ServiceLocator.Instance.RegisterInstance(previous);
            }
        }
    }
}
