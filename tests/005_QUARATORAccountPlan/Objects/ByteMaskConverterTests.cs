/*
 * Checks that ByteMaskConverter.GetFromList turns a mask into one character per position, in the
 * order the positions were added.
 */
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.AccountPlan.Objects;

namespace QUARATOR.Tests.AccountPlan.Objects
{
	[TestFixture]
	public class ByteMaskConverterTests
	{
		/// <summary>
		/// Each id serves as both Id and Description, and nothing is selected until the test sets
		/// Selected.
		/// </summary>
		private static ByteMaskItem Position(string name, params string[] ids)
		{
			var item = new ByteMaskItem { Name = name, Choices = new List<ByteMaskItemValue>() };
			foreach (string id in ids)
			{
				item.Choices.Add(new ByteMaskItemValue { Id = id, Description = id });
			}
			return item;
		}

		[Test]
		public void FlagTakesTheFirstCharacterOfEachChoiceAndXWhereNothingUsableIsChosen()
		{
			var mask = new ByteMask();
			ByteMaskItem first = Position("Валюта", "A", "B");
			first.Selected = first.Choices[1];
			ByteMaskItem second = Position("Резидент", "1", "2");
			ByteMaskItem third = Position("Тип", "77");
			third.Selected = third.Choices[0];
			ByteMaskItem fourth = Position("Пусто", "");
			fourth.Selected = fourth.Choices[0];
			mask.Add(first);
			mask.Add(second);
			mask.Add(third);
			mask.Add(fourth);

			// Traced: B comes from the chosen 'B', X from the position with no choice, 7 from the
			// first character of '77', and X from the chosen empty id.
			Assert.AreEqual("BX7X", new ByteMaskConverter().GetFromList(mask));
		}
	}
}
