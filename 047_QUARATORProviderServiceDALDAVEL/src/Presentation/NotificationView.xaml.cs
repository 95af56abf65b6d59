/*
 * Hosts the notification view control and a multi-value converter that merges several bound
 * strings into one label: the first value is the main text and each later non-empty value is
 * appended in parentheses.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Collection;
using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
	/// <summary>
	/// Логика взаимодействия для NotificationView.xaml
	/// </summary>
	public partial class RNotificationView : RContentControl
	{
		public RNotificationView()
		{
			this.InitializeComponent();
		}
	}

	[ValueConversion(typeof(RStandardCollectionItem), typeof(string))]
	public class RExternalSystemNameConverter : System.Windows.Data.IMultiValueConverter
	{
		public Object Convert(Object[] value,
							  Type targetType,
							  Object parameter,
							  System.Globalization.CultureInfo culture)
		{
			String sTag = String.Empty;
			decimal nCurPos = 0;
			if(value != null)
			{
				String sValue;
				foreach(Object xItem in value)
				{
					// Non-string values, null and empty strings are skipped, but they still
					// advance the position counter.
					sValue = xItem as String;
					if(String.IsNullOrEmpty(sValue))
					{
						++nCurPos;
						continue;
					}
					// Only position zero sets the base text, so an empty first value leaves later
					// ones in parentheses: [null, "B"] gives " (B)", while ["A","B","C"] gives "A
					// (B) (C)".
					if(nCurPos == 0)
						sTag = sValue;
					else
						sTag = sTag + " (" + sValue + ")";
					++nCurPos;
				}
			}

			return sTag;
		}

		Object[] System.Windows.Data.IMultiValueConverter.ConvertBack(Object value,
																	   Type[] targetTypes,
																	   Object parameter,
																	   System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
