/*
 * Turns a bound CYDALIXDataRowWrapper into the top-level group nodes of an
 * OperationPropertiesViewModel tree; any other value gives null. The conversion is one-way:
 * ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.ViewModel.OperationEngine;
using QUARATOR.BankOperation;

namespace QUARATOR.View.Converter
{
	public class OperationPropertiesConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            object result = null;
            var operationInfo = value as CYDALIXDataRowWrapper;
            if (operationInfo != null)
            {
                var vm = new OperationPropertiesViewModel(operationInfo);
                // The root node has no caption, so only its children are handed to the binding.
                result = vm.ChildItems;  
            }
            return result;
		}
		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
