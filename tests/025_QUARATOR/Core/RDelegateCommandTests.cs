/*
 * Checks RDelegateCommand built from parameterless delegates. The availability delegate is
 * consulted on each call and the command parameter is ignored. Execute throws while the command is
 * unavailable, and when no availability delegate is given the command is always available.
 */
using System;
using NUnit.Framework;
using QUARATOR.Core;

namespace QUARATOR.Tests.Framework.Core
{
	[TestFixture]
	public class RDelegateCommandTests
	{
		[Test]
		public void ParameterlessDelegatesDecideAvailabilityAndRunTheCommand()
		{
			bool allowed = false;
			int runs = 0;
			var command = new RDelegateCommand(() => runs++, () => allowed);

			Assert.IsFalse(command.CanExecute(null));
			// Execute does not run the action while CanExecute is false; it throws instead, so
			// runs stays at zero.
			Assert.Throws<InvalidOperationException>(() => command.Execute(null));
			Assert.AreEqual(0, runs);

			allowed = true;
			Assert.IsTrue(command.CanExecute("any"));
			command.Execute("any");
			Assert.AreEqual(1, runs);
		}

		[Test]
		public void WithoutCanExecuteTheCommandIsAlwaysAvailable()
		{
			int runs = 0;
			var command = new RDelegateCommand(() => runs++);

			Assert.IsTrue(command.CanExecute(null));
			command.Execute(null);
			Assert.AreEqual(1, runs);
		}

		[Test]
		public void MissingExecuteIsRejected()
		{
			Assert.Throws<ArgumentNullException>(() => new RDelegateCommand((Action)null, () => true));
		}
	}
}
