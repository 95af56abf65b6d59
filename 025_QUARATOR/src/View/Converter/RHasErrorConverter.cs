/*
 * Turns a bound object's validation result into a flag that is true when it has issues at the
 * configured level, Error by default.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.View.Converter
{	
	[ValueConversion(typeof(IValidateableObject), typeof(bool))]
	public class RHasErrorConverter : IValueConverter
	{
		private RErrorLavel _errorLavel = RErrorLavel.Error;
		public RErrorLavel ErrorLavel
		{
			get => _errorLavel;
			set => _errorLavel = value;
		}
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool retVal = false;
			IValidateableObject r = value as IValidateableObject;
			if (r != null)
			{
				IErrorCollection er = r.Validate();
				// The Warning case adds Count > 0 so an empty collection does not count, while the
				// Error case depends only on ContainsOnlyWarnings; any other level, such as All,
				// gives false.
				if (ErrorLavel == RErrorLavel.Warning && er.Count > 0 && er.ContainsOnlyWarnings)
					retVal = true;
				else if (ErrorLavel == RErrorLavel.Error && !er.ContainsOnlyWarnings)
					retVal = true;
			}
			return retVal;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotImplementedException();
		}
	}
}
