using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using QUARATOR.Business.TypeManager;

namespace QUARATOR.Collection.Builder
{
	/// <summary>
	/// Значения параметра запроса заданного примитивного типа. Строкой значения пишутся через
	/// запятую; между BeginInit и EndInit изменения не оповещаются
	/// </summary>
	public class RValueCollection : ObservableCollectionAdv<object>, ISupportInitialize
	{
		private const string NullValue = "NULL";

		private readonly string m_Format;
		private int m_InitCount;

		public RValueCollection(RPrimitiveTypes parameterType)
		{
			ParameterType = parameterType;
		}

		public RValueCollection(string values, RPrimitiveTypes parameterType)
			: this(values, parameterType, null)
		{
		}

		/// <param name="format">Формат даты в строке значений</param>
		public RValueCollection(string values, RPrimitiveTypes parameterType, string format)
			: this(parameterType)
		{
			m_Format = format;
			ValuesStr = values;
		}

		public RPrimitiveTypes ParameterType { get; private set; }

		/// <summary>
		/// Имя ведущего параметра, от которого заданы значения
		/// </summary>
		public string _parName;

		/// <summary>
		/// Ошибки значений: значения, не приводимые к типу параметра; пустая строка, если ошибок нет
		/// </summary>
		public string Error
		{
			get
			{
				var errors = new System.Text.StringBuilder();
				foreach (object value in this)
				{
					if (value == null || value is string && ParameterType == RPrimitiveTypes.String)
						continue;
					bool valid = true;
					switch (ParameterType)
					{
						case RPrimitiveTypes.Number:
							decimal d;
							valid = !(value is string) ? value is IConvertible && !(value is DateTime) && !(value is bool)
								: decimal.TryParse((string)value, out d);
							break;
						case RPrimitiveTypes.Date:
							DateTime dt;
							valid = value is DateTime || value is string && DateTime.TryParse((string)value, out dt);
							break;
					}
					if (!valid)
						errors.AppendFormat("Значение '{0}' не соответствует типу {1}\n", value, ParameterType);
				}
				return errors.ToString();
			}
		}

		/// <summary>
		/// Значения массивом, для передачи параметром-массивом
		/// </summary>
		public object[] GetAsArray()
		{
			return this.ToArray();
		}

		/// <summary>
		/// Copy of the values with the same type, date format and leading parameter
		/// </summary>
		public object Clone()
		{
			RValueCollection copy = new RValueCollection(null, ParameterType, m_Format);
			copy.OnlyOneValue = OnlyOneValue;
			copy._parName = _parName;
			foreach (object value in this)
			{
				copy.Add(value);
			}
			return copy;
		}

		/// <summary>
		/// Строка значений - одно значение, запятые не разделяют
		/// </summary>
		public bool OnlyOneValue { get; set; }

		/// <summary>
		/// Значения строкой через запятую
		/// </summary>
		public string ValuesStr
		{
			get { return ToString(); }
			set
			{
				BeginInit();
				Clear();
				if (!string.IsNullOrEmpty(value))
				{
					IEnumerable<string> items = OnlyOneValue ? new[] { value } : value.Split(',');
					foreach (string item in items)
					{
						Add(Parse(item));
					}
				}

				EndInit(true);
			}
		}

		/// <summary>
		/// Оставить одно значение
		/// </summary>
		public void SetOneValue(object value)
		{
			BeginInit();
			Clear();
			Add(value);
			EndInit(true);
		}

		public void BeginInit()
		{
			m_InitCount++;
		}

		public void EndInit()
		{
			EndInit(true);
		}

		/// <param name="raiseChanged">Оповестить подписчиков о смене значений одним сбросом</param>
		public void EndInit(bool raiseChanged)
		{
			if (m_InitCount > 0)
			{
				m_InitCount--;
			}

			if (m_InitCount == 0 && raiseChanged)
			{
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (m_InitCount == 0)
			{
				base.OnCollectionChanged(e);
			}
		}

		public override string ToString()
		{
			return string.Join(",", this.Select(Format));
		}

		private string Format(object value)
		{
			if (value == null)
			{
				return NullValue;
			}

			if (value is DateTime && !string.IsNullOrEmpty(m_Format))
			{
				return ((DateTime)value).ToString(m_Format, CultureInfo.InvariantCulture);
			}

			return Convert.ToString(value);
		}

		private object Parse(string value)
		{
			string text = value.Trim();
			if (string.Compare(text, NullValue, true) == 0)
			{
				return null;
			}

			switch (ParameterType)
			{
				case RPrimitiveTypes.Number:
					return decimal.Parse(text);
				case RPrimitiveTypes.Date:
					return string.IsNullOrEmpty(m_Format)
						? DateTime.Parse(text)
						: DateTime.ParseExact(text, m_Format, CultureInfo.InvariantCulture);
				case RPrimitiveTypes.Boolean:
					return bool.Parse(text);
				default:
					return value;
			}
		}
	}
}
