/*
 * Wraps an ImageSource in an Image element for bindings that expect a visual; any other value,
 * including null, converts to null, and converting back always yields null.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QUARATOR.Controls
{
	[ValueConversion(typeof(ImageSource), typeof(Image))]
	internal class ImageSource2ImageConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			var result = (Object)null;
			var imgSrc = value as ImageSource;
			if (imgSrc != null)
			{
				// Every call creates a fresh Image.
				result = new Image { Source = imgSrc };
			}
			return result;
		}

		public Object ConvertBack(Object value, Type targetTypes, Object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
