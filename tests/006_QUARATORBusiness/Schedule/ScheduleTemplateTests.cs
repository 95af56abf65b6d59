using NUnit.Framework;
using QUARATOR.Business.Schedule;

namespace QUARATOR.Tests.Business.Schedule
{
	[TestFixture]
	public class ScheduleTemplateTests
	{
		/// <summary>
		/// The template screen saves a condition only while the template is a condition template: a
		/// condition typed before the mark was taken off is dropped before the save.
		/// </summary>
		[Test]
		public void ConditionIsDroppedWhenTheTemplateIsNoLongerACondition()
		{
			RScheduleTemplate template = new RScheduleTemplate(true, true);
			template.ConditionExpression = "P1>0";
			Assert.IsTrue(template.NeedToSave);
			Assert.AreEqual("P1>0", template.ConditionExpression);

			template.IsCondition = false;
			Assert.IsTrue(template.NeedToSave);
			Assert.AreEqual(string.Empty, template.ConditionExpression);
		}
	}
}
