/*
 * Checks that sorting message models with RMessageMonitorItemComparer orders them by received date
 * with the latest first, so the monitor shows its newest message at the top.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ExternalSystem.Applications.ViewModels
{
	/// <summary>
	/// The external message monitor lists the messages it has taken newest first.
	/// </summary>
	[TestFixture]
	public class ExternalMessageMonitorTests
	{
		[Test]
		public void MessagesAreListedNewestFirst()
		{
			// The input is neither ascending nor descending by time, so a comparer that kept
			// insertion order or sorted by name would fail the assertion.
			List<ExternalMessageModel> messages = new List<ExternalMessageModel>
			{
				new ExternalMessageModel { Name = "first", ReceivedDate = new DateTime(2020, 1, 1, 10, 0, 0) },
				new ExternalMessageModel { Name = "third", ReceivedDate = new DateTime(2020, 1, 1, 12, 0, 0) },
				new ExternalMessageModel { Name = "second", ReceivedDate = new DateTime(2020, 1, 1, 11, 0, 0) }
			};

			messages.Sort(new RMessageMonitorItemComparer());

			Assert.AreEqual(new[] { "third", "second", "first" }, messages.ConvertAll(m => m.Name).ToArray());
		}
	}
}
