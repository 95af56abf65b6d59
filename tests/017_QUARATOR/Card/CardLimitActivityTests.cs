using NUnit.Framework;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// A limit activity checks the start point of its period by the period's unit: a week starts at
	/// point 1, a half month at 0 to 7, a month at 0 to 31; no check at all when validation is off.
	/// Its save sends each of its values in the parameter of that value.
	/// </summary>
	[TestFixture]
	public class CardLimitActivityTests
	{
		private static bool PeriodPointFails(LimitTimeUnitType unit, decimal point, ActivityLimitValidateType validate = ActivityLimitValidateType.ForAll)
		{
			var activity = new RCardLimitActivityBase
			{
				New = true,
				ActivityLimitValidateType = validate,
				LimitTimeUnitType = unit,
				ActivityLengthPeriod = 1,
				ActivityPeriodPoint = point,
			};
			return activity.ValidationErrors.FindByPropertyName("ActivityPeriodPoint") != null;
		}

		[Test]
		public void WeekStartsAtTheFirstPointOnly()
		{
			Assert.IsFalse(PeriodPointFails(LimitTimeUnitType.Week, 1));
			Assert.IsTrue(PeriodPointFails(LimitTimeUnitType.Week, 2));
		}

		[Test]
		public void HalfMonthAndMonthBoundPointsByTheirLength()
		{
			Assert.IsFalse(PeriodPointFails(LimitTimeUnitType.LimitPeriodHalfMonth, 7));
			Assert.IsTrue(PeriodPointFails(LimitTimeUnitType.LimitPeriodHalfMonth, 8));
			Assert.IsFalse(PeriodPointFails(LimitTimeUnitType.Month, 31));
			Assert.IsTrue(PeriodPointFails(LimitTimeUnitType.Month, 32));
		}

		[Test]
		public void NothingIsCheckedWhenValidationIsOff()
		{
			Assert.IsFalse(PeriodPointFails(LimitTimeUnitType.Week, 5, ActivityLimitValidateType.DoNotValidate));
		}

		[Test]
		public void SaveSendsTheActivationMethodNotTheValidateType()
		{
			var activity = new RCardLimitActivity("4276000000000001", 0, true)
			{
				LimitActivationMethodType = LimitActivationMethodType.ReceivingFile,
				ActivityLimitValidateType = ActivityLimitValidateType.DoNotValidate,
			};

			var save = new SaveRCardLimitActivityAdapter(activity);

			Assert.AreEqual((decimal)LimitActivationMethodType.ReceivingFile, save.ActivizationMethodPeriod);
			Assert.AreEqual((decimal)ActivityLimitValidateType.DoNotValidate, save.ActivityLimitsFlag);
		}

		[Test]
		public void ALimitMadeForTheSecondVariantIsSavedUnderIt()
		{
			var activity = new RCardLimitActivity("4276000000000001", (decimal)LimitActivityVariants.Second, true);

			Assert.AreEqual((decimal)LimitActivityVariants.Second, new SaveRCardLimitActivityAdapter(activity).ActivityVariant);
		}
	}
}
