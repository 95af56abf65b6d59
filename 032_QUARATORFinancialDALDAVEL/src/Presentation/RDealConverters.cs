using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// конвертер для вывода информации о сделке (хранимой в виде соглашения IBaseAgree)
/// </summary>
[ValueConversion(typeof(IBaseAgree), typeof(string))]
internal class RAgreeNameConverter : IValueConverter
{
  #region Implementation of IValueConverter

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
  {
      string result = string.Empty;
      if (value != null)
      {
          if (value is RBaseAgree agree)
              result = agree.Name + " (" + agree.BankProduct.Name + ")";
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
  object IValueConverter.ConvertBack(object value, System.Type targetTypes, object parameter, CultureInfo culture)
  {
      throw new System.NotSupportedException();
    }

  #endregion
}
/// <summary>
/// конвертер для вывода информации о Платной услуге
/// </summary>
[ValueConversion(typeof(IObject), typeof(string))]
internal class RTreasureNameConverter : IValueConverter
{
  #region Implementation of IValueConverter

  /// <summary>
  /// Converts a value. 
  /// </summary>
  /// <returns>
  /// A converted value. If the method returns null, the valid null value is used.
  /// </returns>
  /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
  public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
  {
      string result = string.Empty;
      if (value != null)
      {
          if (value is RBarOfPreciousMetal treasure)
              result = treasure["DisplayName"].Value.ToString();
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
  object IValueConverter.ConvertBack(object value, System.Type targetTypes, object parameter, CultureInfo culture)
  {
      throw new System.NotSupportedException();
    }

  #endregion
}
