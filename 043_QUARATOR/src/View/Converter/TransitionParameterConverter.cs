using System;
using System.Collections.Generic;
using QUARATOR.Core;
using System.Windows.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;

namespace QUARATOR.View.Converter
{
  /// <summary>
  /// Конвертер для состовления паметра перехода для элемента интерфейса. 
  /// </summary>
  public class TransitionParameterConverter : IMultiValueConverter
  {
    /// <summary>
    /// Conversion values to target parameter. 
    /// </summary>
    /// <param name="value">First value is ObjectID, second value is ObjectTypeID for object bound parameter.</param>
    /// <param name="targetType">Target type for converter.</param>
    /// <param name="parameter">Transition system name. May be string with name of enum member or as integer value of enum.</param>
    /// <param name="culture">Culture for convertation.</param>
    /// <returns>Parameters for transition or null.</returns>
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // An instance is always returned, even when no values are bound; callers get an empty
      // parameter rather than null.
      RExecuteTransitionForObjectParameter retVal = new RExecuteTransitionForObjectParameter();
      object valueItem;
      long? objectID = null;      
      long? objectTypeID = null;
      if (value.Length > 0)
      {
        valueItem = value[0];
        if ((valueItem != null) && (valueItem != System.DBNull.Value))
          objectID = System.Convert.ToInt64(valueItem);
        if (value.Length > 1)
        {
          valueItem = value[1];
          if ((valueItem != null) && (valueItem != System.DBNull.Value))
            objectTypeID = System.Convert.ToInt64(valueItem);
        }
        // Parameter is read only when at least one value is bound; a string must match an enum
        // member name exactly (Enum.Parse throws otherwise), any other value is cast from its
        // integer form.
        if (parameter != null)
        {
          valueItem = parameter;
          if ((valueItem != null) && (valueItem != System.DBNull.Value))
            if (valueItem is string)
              retVal.TransitionSystemNameID =
                (TransitionSystemName)Enum.Parse(typeof(TransitionSystemName), valueItem as string);
            else
              retVal.TransitionSystemNameID = (TransitionSystemName)System.Convert.ToInt32(valueItem);
        }
        // The object list is built only when both ID and type ID are present; with either missing
        // or DBNull, Objects stays unset.
        if ((objectID != null) && (objectTypeID != null))
        {
          retVal.Objects = new List<IBDObjectReference>();
          retVal.Objects.Add(new RLightWeightObjectRefernce((decimal)objectID.Value, objectTypeID.Value));
        }
      }

      return retVal;
    }

    /// <summary>
    /// Convert back operation.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetTypes"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      // Conversion back is not supported; null tells WPF to leave the sources unchanged.
      return null;
    }
  }
}
