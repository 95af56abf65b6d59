/*
 * Builds the command parameter for running a transition on a bound object: the bound value
 * supplies the target object and the converter parameter names the transition.
 */
using System;
using System.Windows.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using System.Collections.Generic;

namespace QUARATOR.View.Converter
{
	public class ExecuteTransitionCommandParameterConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var retVal = new RExecuteTransitionForObjectParameter();
			// Without both a value and a parameter an empty parameter object is returned, not
			// null.
			if(value != null && parameter != null)
			{
				string sParameter = System.Convert.ToString(parameter);
				TransitionSystemName systemTransitionName = TransitionSystemName.Undefined;
                // A value that is not an IBDObjectReference still gives a transition, only with no
                // Objects set.
                var newObject = value as IBDObjectReference;
                if(newObject != null)
                {
                    var list = new List<IBDObjectReference>();
                    list.Add(newObject);
                    retVal.Objects = list;
                }
				// Text naming a TransitionSystemName member, in any case, selects a system
				// transition and anything else becomes TransitionName; Enum.TryParse also accepts
				// numeric text such as "5", even if no member has that value.
				if (Enum.TryParse(sParameter, true, out systemTransitionName))
					retVal.TransitionSystemNameID = systemTransitionName;
				else
					retVal.TransitionName = sParameter;
			}
			return retVal;
		}

		public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion IValueConverter Members
	}
}
