/*
 * Exercises RValueCollection, which holds parameter values of one primitive type. It covers
 * parsing from and writing back to a comma-separated string, batching notifications between
 * BeginInit and EndInit, and reporting values of the wrong type through Error.
 */
using System;
using System.Collections.Specialized;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Tests.Framework.Collection
{
	[TestFixture]
	public class RValueCollectionTests
	{
		[Test]
		public void ParameterValuesAreReadAndWrittenAsCommaSeparatedString()
		{
			// Spaces around items are accepted on read, NULL becomes a null entry, and numbers
			// come back as decimals. ValuesStr then writes the list without the spaces.
			var numbers = new RValueCollection("1, 20,NULL", RPrimitiveTypes.Number);
			var dates = new RValueCollection("20240131235900", RPrimitiveTypes.Date, "yyyyMMddHHmmss");
			// With OnlyOneValue set, the comma is not a separator, so "a,b" stays one value.
			var text = new RValueCollection(RPrimitiveTypes.String) { OnlyOneValue = true };
			text.ValuesStr = "a,b";

			Assert.AreEqual(new object[] { 1m, 20m, null }, numbers);
			Assert.AreEqual("1,20,NULL", numbers.ValuesStr);
			Assert.AreEqual(new DateTime(2024, 1, 31, 23, 59, 0), dates[0]);
			Assert.AreEqual("20240131235900", dates.ToString());
			Assert.AreEqual(new object[] { "a,b" }, text);
		}

		[Test]
		public void ChangesBetweenBeginInitAndEndInitRaiseOneReset()
		{
			var values = new RValueCollection(RPrimitiveTypes.Number);
			int notifications = 0;
			values.CollectionChanged += (s, e) =>
			{
				notifications++;
				Assert.AreEqual(NotifyCollectionChangedAction.Reset, e.Action);
			};

			values.BeginInit();
			values.Add(1m);
			values.Add(2m);
			values.EndInit(true);
			// EndInit(true) raises the first Reset. SetOneValue replaces the two values with one
			// and raises the second, so there are two notifications in all.
			values.SetOneValue(3m);

			Assert.AreEqual(2, notifications);
			Assert.AreEqual(new object[] { 3m }, values);
		}

		[Test]
		public void ValuesNotOfTheParameterTypeAreReportedAsErrors()
		{
			var numbers = new RValueCollection("1,NULL", RPrimitiveTypes.Number);
			var dates = new RValueCollection(RPrimitiveTypes.Date);
			dates.Add(new DateTime(2024, 1, 31));

			Assert.AreEqual(string.Empty, numbers.Error);
			Assert.AreEqual(string.Empty, dates.Error);

			// Error is empty while every value fits the type, and once a value does not fit, it
			// names that value in quotes.
			numbers.Add("abc");
			dates.Add(5m);

			StringAssert.Contains("'abc'", numbers.Error);
			StringAssert.Contains("'5'", dates.Error);
		}
	}
}
