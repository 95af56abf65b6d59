/*
 * Converts a report parameter's value collection to a nullable boolean and back, with true stored
 * as a single element and false as an empty collection.
 */
using System;
using System.Windows.Data;
using QUARATOR.Collection.Builder;

namespace QUARATOR.View.Converter
{
	public class BoolTrue2ReportParameterConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null, non-collection or empty input gives false; otherwise the result is the AND of
			// every element through Convert.ToBoolean, e.g. {1, 0} gives false. Null is never
			// returned.
			bool? o = new bool?(false);
			RValueCollection collection = value as RValueCollection;
			if (collection != null && collection.Count > 0)
			{
				bool b = true;
				foreach (object r in collection)
					b &= System.Convert.ToBoolean(r);
				o = new bool?(b);
			}
			return o;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			// True becomes a Boolean-typed collection holding 1m; false or null give an empty
			// collection, which Convert maps back to false.
			RValueCollection retVal = new RValueCollection(QUARATOR.Business.TypeManager.RPrimitiveTypes.Boolean);
			if (value != null)
			{
				var boolValue = System.Convert.ToBoolean(value);
				if (boolValue)
					retVal.Add(System.Convert.ToDecimal(boolValue));
			}
			return retVal;
		}

		#endregion IValueConverter Members
	}
}
