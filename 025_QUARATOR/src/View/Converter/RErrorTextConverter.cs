/*
 * Validates a bound object and joins the texts of its errors at the configured level, one per
 * line, for display.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Patterns.Parser;
using QUARATOR.Protocol;
using QUARATOR.Protocol.Core;
using QUARATOR.Utility.Common;

namespace QUARATOR.View.Converter
{
	[ValueConversion(typeof(IValidateableObject), typeof(bool))]
	public class RErrorTextConverter : IValueConverter
	{
		/// <summary>
		/// Not initialised here, unlike RHasErrorConverter, so the level is the enum's default
		/// unless set on the converter.
		/// </summary>
		private RErrorLavel _errorLavel;
		public RErrorLavel ErrorLavel
		{
			get => _errorLavel;
			set => _errorLavel = value;
		}

		#region IValueConverter Members

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			StringBuilder sb = new StringBuilder();
			IValidateableObject r = value as IValidateableObject;
			if (r != null)
			{
				// Validation runs on every conversion, so the text follows the object's state at
				// each binding update.
				var errors = r.Validate();
				foreach (IError er in errors)
				{
					// The checks are independent: Error keeps IsError items, Warning keeps
					// IsWarning items, All keeps every item, and since the level is one value an
					// item is appended at most once.
					if (ErrorLavel == RErrorLavel.Error && er.IsError)
						sb.AppendLine(er.Text);
					if (ErrorLavel == RErrorLavel.Warning && er.IsWarning)
						sb.AppendLine(er.Text);
					if (ErrorLavel == RErrorLavel.All)
						sb.AppendLine(er.Text);
				}
			}
			// No object or no matching items gives an empty string; otherwise each text ends with
			// a line break.
			return sb.ToString();
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotImplementedException();
		}

		#endregion IValueConverter Members
	}
}
