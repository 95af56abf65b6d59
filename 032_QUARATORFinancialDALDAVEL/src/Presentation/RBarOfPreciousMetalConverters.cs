using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// конвертер для отображения контрагента в типе слитка
/// </summary>
[ValueConversion(typeof(RObject), typeof(string))]
  internal class RBarOfPreciousMetalOwnerConverter : IValueConverter
{
  #region Implementation of IValueConverter

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    string result = string.Empty;
    if (value != null)
    {
      if (value is RObject entity)
      {
        if (entity is RBaseClient client)
          result = client.ID + ": " + client.FullName;
        else
          result = entity.ID + ": " + entity.Name;
      }
    }

    return result;
  }

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
  {
    // One-way display converter; editing the bound text back is not supported.
    throw new NotSupportedException();
  }

  #endregion
}

/// <summary>
/// конвертер для отображения источника в типе слитка
/// </summary>
[ValueConversion(typeof(RBarOfPreciousMetal), typeof(string))]
  internal class RBarOfPreciousMetalSourceConverter : IValueConverter
{
  #region Implementation of IValueConverter

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    string result = string.Empty;
    if (value != null)
    {
      if (value is RBarOfPreciousMetal entity)
      {
        // StringID is expected to hold the type id as digits; without it only type name and id are
        // shown.
        if (entity.SourceObjectType.StringID != null)
        {
          long typeId;
          // An unparsable id leaves typeId at 0, which takes the short format below.
          long.TryParse(entity.SourceObjectType.StringID, out typeId);
          if (typeId > 0)
          {
            // Loads the source object through the business factory by its id and type id to get
            // its display name.
            var obj = RBusinessObjectFactory.Current.GetObject(entity.SourceObjectID, typeId) as RObject;
            result = entity.SourceObjectType.Name + ": " + entity.SourceObjectID + " - " +
                     obj.Name;
          }
          else
            result = entity.SourceObjectType.Name + ": " + entity.SourceObjectID;
        }
        else
          result = entity.SourceObjectType.Name + ": " + entity.SourceObjectID;
      }
    }

    return result;
  }

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }

  #endregion
}

/// <summary>
/// конвертер для отображения материала в типе слитка
/// </summary>
[ValueConversion(typeof(RStandardCollectionItem), typeof(string))]
  internal class RBarOfPreciousMetalMaterialNameConverter : IValueConverter
{
  #region Implementation of IValueConverter

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    string result = string.Empty;
    if (value != null)
    {
      if (value is RStandardCollectionItem collectionItem)
        result = collectionItem.Name + " - " + collectionItem.ShortName;
    }

    return result;
  }

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }

  #endregion
}
