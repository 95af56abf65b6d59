/*
 * Checks EnumUtility.GetDictionary. Members marked NoDisplay are left out and DisplayString
 * replaces the member name. The flag chooses ordering by display text (Alpha before Beta) or by
 * value.
 */
using System.Linq;
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Tests.Framework.ViewModel
{
	[TestFixture]
	public class EnumDisplayTests
	{
		private enum Sample
		{
			[DisplayString("Beta")]
			First = 1,
			[DisplayString("Alpha")]
			Second = 2,
			Plain = 3,
			[NoDisplay]
			Hidden = 4
		}

		[Test]
		public void ChoiceListShowsDisplayStringsAndLeavesOutHiddenMembers()
		{
			var byName = EnumUtility.GetDictionary<Sample>(true);
			var byValue = EnumUtility.GetDictionary<Sample>(false);

			Assert.AreEqual(new[] { "Alpha", "Beta", "Plain" }, byName.Values.ToArray());
			Assert.AreEqual(new[] { Sample.First, Sample.Second, Sample.Plain }, byValue.Keys.ToArray());
		}
	}
}
