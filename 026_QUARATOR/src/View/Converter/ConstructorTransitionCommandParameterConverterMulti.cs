using System;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.View.Converter
{
	/// <summary>
	/// Builds a ConstructorTransitionCommandParameter from a binding value or values; returns null
	/// when the input fits no known form.
	/// </summary>
	public class ConstructorTransitionCommandParameterConverterMulti : IMultiValueConverter
	{
		/// <summary>
		/// Преобразует один или несколько значений, вводящих данные механизмом привязки данных, к новому значению, с помощью пользовательской логики.
		/// </summary>
		/// <returns>
		/// Значение, выдаваемое конвертером.Используйте <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> в коде реализации для остановки значения, отдаваемого наружу.Возвращение конвертером значения NULL не приводит к остановке значения.Для сообщения о недопустимом значении используйте механизм <see cref="T:System.Windows.Controls.ValidationRule"/> для результатов конвертации.
		/// </returns>
		/// <param name="values">Массив значений свойств исходных объектов.Значения устанавливаются механизмом связывания данных. </param><param name="targetType">Тип, соответствующий результату привязки. </param><param name="parameter">Вспомогательный параметр.</param><param name="culture">Языковой и региональный стандарт, используемый в преобразователе. </param><exception cref="Exception">Указанные значения, вероятно, не поддаются преобразованию, но данное исключение не возбуждается. <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> возвращается, если <see cref="T:System.Windows.Data.IMultiValueConverter"/> возвращает <see langword="null"/>.</exception>
		public Object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
		{
			Object result = null;
			ViewModel.Core.ConstructorTransitionCommandParameter transitionCommanfParameter = null;
			if (value != null)
			{
				// With a single value: an existing parameter object passes through; otherwise the
				// text (or a transition parameter's TransitionName) is split on ';'. For example,
				// "15;Open" gives TypeID 15 and TransitionName "Open", while "42" alone gives
				// TypicalOperationID 42. Any other part count yields null.
				if (value.Length == 1)
				{
					transitionCommanfParameter = value[0] as ViewModel.Core.ConstructorTransitionCommandParameter;
					if (transitionCommanfParameter == null)
					{
						String PatameterValueString = null; ;
						IExecuteTransitionParameter numbVal = value[0] as IExecuteTransitionParameter;
						if (numbVal != null) PatameterValueString = numbVal.TransitionName;
						else
							PatameterValueString = System.Convert.ToString(value[0]);
						String[] transitionParameters = PatameterValueString.Split(';');
						if (transitionParameters.Length == 2)
						{
							transitionCommanfParameter = new ViewModel.Core.ConstructorTransitionCommandParameter();
							// Non-numeric ID text makes Convert.ToInt64 throw rather than return
							// null, and CanExecuteConstructorTransition does not catch it.
							transitionCommanfParameter.TypeID = System.Convert.ToInt64(transitionParameters[0]);
							transitionCommanfParameter.TransitionName = transitionParameters[1];
						}
						else if (transitionParameters.Length == 1 && !String.IsNullOrWhiteSpace(transitionParameters[0]))
						{
							transitionCommanfParameter = new ViewModel.Core.ConstructorTransitionCommandParameter();
							transitionCommanfParameter.TypicalOperationID = System.Convert.ToInt64(transitionParameters[0]);
						}
					}
				}
				else if (value.Length == 2)
				{
					transitionCommanfParameter = new ViewModel.Core.ConstructorTransitionCommandParameter();
					transitionCommanfParameter.TypeID = System.Convert.ToInt64(value[0]);
					transitionCommanfParameter.TransitionName = System.Convert.ToString(value[1]);
				}
			}

			result = transitionCommanfParameter;
			return result;
		}

		/// <summary>
		/// Преобразует значение привязки к целевым данным.
		/// </summary>
		/// <returns>
		/// Массив значений, преобразованных из целевого значения обратно в исходные значения.
		/// </returns>
		/// <param name="value">Целевые данные, которые требуется преобразовать в исходные данные.</param><param name="targetTypes">Массив типов, к которым нужно выполнить преобразования.</param><param name="parameter">Вспомогательный параметр.</param><param name="culture">Языковой и региональный стандарт, используемый в преобразователе.</param>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// One-way only; converting back is not supported and returns null.
			return null;
		}

	}
}
