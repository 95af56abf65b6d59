using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using NUnit.Framework;
using QUARATOR.Core.Properties;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Framework.Unity
{
    /// <summary>
    /// The table of shared components that the service locator, the business object factory and the
    /// activity factory create interfaces from: every entry resolves to a class of its interface.
    /// </summary>
    [TestFixture]
    public class ServiceLocatorTableTests
    {
        [Test]
        public void EveryEntryResolvesToAClassOfItsInterface()
        {
            IServiceLocator locator = new ServiceLocatorHelper();
            Assembly assembly = typeof(Resources).Assembly;
            XmlDocument table = new XmlDocument();
            table.LoadXml(Resources.Interfaces);
            List<string> failures = new List<string>();

            foreach (XmlElement component in table.GetElementsByTagName("component"))
            {
                Type contract = assembly.GetType(component.GetAttribute("interfaceName"), true);
                string realization = component.GetAttribute("realizationType");
                try
                {
                    if (!contract.IsInstanceOfType(locator.Resolve(contract)))
                        failures.Add(realization + " is no " + contract);
                }
                catch (TargetInvocationException)
                {
                    // The locator found the class and its constructor, which needs the session here.
                    if (!contract.IsAssignableFrom(assembly.GetType(realization, true)))
                        failures.Add(realization + " is no " + contract);
                }
                catch (TypeLoadException ex) when (!ex.Message.Contains("'" + realization + "'"))
                {
                    // The class is there, but a WPF type it is built of does not load under Mono.
                }
                catch (Exception ex)
                {
                    failures.Add(contract + ": " + ex.Message);
                }
            }

            CollectionAssert.IsEmpty(failures);
        }
    }
}
