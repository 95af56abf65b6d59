/*
 * Turns a string of ID and type pairs separated by '¤' into a read-only list of business objects
 * for WPF binding; conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Globalization;

namespace QUARATOR.View.Converter
{
	/// <summary>
	/// Преобразует строку с сериализованным списком объектов в список объектов
	/// </summary>
	public class SerializedString2ObjectListConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object ret = null;
			var sObjectList = value as String;


			// Null, non-string or empty input returns null rather than an empty list.
			if (!String.IsNullOrEmpty(sObjectList))
			{
				var lst = new List<IObject>();
				var arrObjects = sObjectList.Split(new[] { '¤' });
				// Reads elements two at a time: a trailing odd element is ignored, and pairs that
				// fail to parse are skipped; for example, "5¤12¤x¤3" yields only the object for
				// (5, 12).
				for (int i = 0; i + 1 < arrObjects.Length; i += 2)
				{
					decimal deciId = 0;
					long lTypeId = 0;
					if (decimal.TryParse(arrObjects[i], out deciId) && long.TryParse(arrObjects[i + 1], out lTypeId))
					{
						// Возвращаем объект как он есть сейчас в фабрике
						// Если нет, то возвращаем заглушку
						IObject obj = null;
						// Nonzero ID and type are resolved through the business object factory; a
						// zero in either gives a new RObject placeholder.
						if (deciId != 0 && lTypeId != 0)
						{
							obj = BusinessFactory.RBusinessObjectFactory.Current.GetObject(deciId, lTypeId);
						}
						else
						{
							obj = new RObject(deciId, lTypeId);
						}

						lst.Add(obj);
					}
				}

				ret = new System.Collections.ObjectModel.ReadOnlyCollection<IObject>(lst);
			}


			return ret;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
