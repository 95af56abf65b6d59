using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using QUARATOR.Business.Core;
using System.Reflection;
using QUARATOR.ORM;

namespace QUARATOR.Common
{
	/// <summary>
	/// Результат сравнения свойст 
	/// </summary>
	public abstract class RCompareResultBase : ICompareResult
	{
		/// <summary>
		/// для толстых отчетав когда контрл не отвечяет
		/// определяет то что свойство пренбрежимо 
		/// </summary>
		public abstract bool Preserved { get; }

		/// <summary>
		/// Наименование свойства отоброжаемое пользователю
		/// </summary>
		public virtual string Name
		{
			// Falls back to PropertyName when no display name was given or derived.
			get { return _name ?? PropertyName; }
			protected set { _name = value; }
		}
		private string _name = null;

		/// <summary>
		/// Описание различий
		/// </summary>
		public abstract string Differense { get; }

		public CompareDifferentType DifferentType
		{
			get { return _differentType; }
			protected set { _differentType = value; }
		}
		CompareDifferentType _differentType;

		/// <summary>
		/// Имя свойства
		/// </summary>
		public string PropertyName { get; private set; }

		/// <summary>
		/// Значение подставляемое на формы - в основном нужно для текстовой формы
		/// </summary>
		public object BaseValue { get; internal set; }
		
		/// <summary>
		/// Перегоняем значения в стринг
		/// </summary>
		internal string BaseValueStr
		{
			get
			{
				if (BaseValue != null)
				{
					// The value is cut to its first 300 characters, so log and display lines stay
					// bounded; a 500-character value shows as 300.
					if (BaseValue.ToString().Length > 300)
						return BaseValue.ToString().Substring(0, 300);
					else
						return BaseValue.ToString();
				}
				else
					return "null";
			}
		}

		/// <summary>
		/// Значение подставляемое на формы - в основном нужно для текстовой формы
		/// </summary>
		public object OtherValue { get; internal set; }

		/// <summary>
		/// Перегоняем значения в стринг
		/// </summary>
		internal string OtherValueStr
		{
			get
			{
				if (OtherValue != null)
				{
					if (OtherValue.ToString().Length > 300)
						return OtherValue.ToString().Substring(0, 300);
					else
						return OtherValue.ToString();
				}
				else
					return "null";
			}
		}

		/// <summary>
		/// Признак того что свойства объектов равны
		/// </summary>
		public virtual bool AreEqual
		{
			get
			{
				// This getter also sets DifferentType and rebuilds DiffProtocol, so each read
				// leaves the entry in the log once.
				DiffProtocol.Clear();
				if (BaseValue == null && OtherValue == null)
				{
					DifferentType = CompareDifferentType.None;
					return true;
				}
				else if (BaseValue == null || OtherValue == null)
				{
					if (BaseValue == null)
					{
						// The == here compares references between object and string, so only an
						// empty string that is the same instance as string.Empty counts as equal
						// to null.
						if (OtherValue.GetType() == typeof(string) && OtherValue == string.Empty)
						{
							DifferentType = CompareDifferentType.None;
							return true;
						}
						else
						{
							DiffProtocol.AppendFormat("{0}({1}=>{2})", PropertyName, BaseValue ?? "null", OtherValue ?? "null");
							DifferentType = CompareDifferentType.OnlyBaseValue;
						}
					}
					else
					{
						if (BaseValue.GetType() == typeof(string) && BaseValue == string.Empty)
						{
							DifferentType = CompareDifferentType.None;
							return true;
						}
						else
						{
							DifferentType = CompareDifferentType.OnlyOtherValue;
							DiffProtocol.AppendFormat("{0}({1}=>{2})", PropertyName, BaseValue ?? "null", OtherValue ?? "null");
						}
					}
					// A preserved property reports equality even though the difference was still
					// logged and typed.
					if (this.Preserved)
						return true;
					return false;
				}
				else
				{
					var blist = BaseValue as System.Collections.IList;
					var olist = OtherValue as System.Collections.IList;
					// Two lists of different length are reported as a collection difference
					// without calling myEquals, and with no log entry.
					if (blist!=null && olist!=null && blist.Count != olist.Count)
					{
						DifferentType = CompareDifferentType.CollectionDiff;
						return false;
					}
					var ret = myEquals(BaseValue, OtherValue);
					if (ret)
						DifferentType = CompareDifferentType.None;
					else
					{
						DifferentType = CompareDifferentType.SimpleDif;
						DiffProtocol.AppendFormat("{0}({1}=>{2})", PropertyName, BaseValue ?? "null", OtherValue ?? "null");
					}
					// As in the null case, Preserved hides a real difference from callers while
					// DifferentType keeps SimpleDif.
					return ret || this.Preserved;
				}
			}
		}
		/// <summary>
		/// Подробный протокол сравнения свойств
		/// </summary>
		public virtual StringBuilder DiffProtocol
		{
			get
			{
				if (_diffProtocol == null)
				{
					_diffProtocol = new StringBuilder();
				}
				return _diffProtocol;
			}
			protected set { _diffProtocol = value; }
		}
		StringBuilder _diffProtocol;

		public override string ToString()
		{
			if (AreEqual)
				return "Equal";
			else
				return Differense;
		}
		#region ctr

		/// <summary>
		/// СоздаСть экземпляр результата сравнения содержащий простое свойсвство.
		/// </summary>
		public RCompareResultBase(string propertyName, object baseValue, object otrherValue, string name)
		{
			PropertyName = propertyName;
			BaseValue = baseValue;
			OtherValue = otrherValue;

			if (name == null)
			{
				if (BaseValue != null)
				{
					// With no explicit name, the name comes from the DebuggerDisplay text of the
					// first non-null value, with BaseValue taking priority.
					name = ReadDebAttr(baseValue);
				}
				else if (otrherValue != null)
				{
					name = ReadDebAttr(otrherValue);
				}
			}
			Name = name;
		}
		/// <summary>
		/// Пробуем вычислить имя из дебаггер аттрибута
		/// </summary>
		private string ReadDebAttr(object baseValue)
		{
			string name = null;
			if (baseValue != null)
			{
				try
				{
					// Only attributes declared on the exact runtime type are read, because inherit
					// is false.
					var debAttr = baseValue.GetType().GetCustomAttributes(typeof(System.Diagnostics.DebuggerDisplayAttribute), false);
					if (debAttr != null && debAttr.Length > 0)
					{
						DebuggerDisplayStrings.DebuggerDisplayReader reader = new DebuggerDisplayStrings.DebuggerDisplayReader();
						name = reader.Read(baseValue);
					}
				}
				catch (Exception ex)
				{
					// Failures are logged and swallowed, so the name stays null and Name falls
					// back to PropertyName.
					REnvironment.Current.Protocol.PutExceptionMessage(ex);
				}
			}
			return name;
		}
		#endregion

		#region Equal
		protected bool myEquals(object baseValue, object otherValue)
		{
			if (baseValue == null && otherValue == null)
				return true;
			// Values are compared by their formatted text, so 1 (int) and "1" count as equal.
			var baseText = string.Format("{0}", baseValue);
			var otherText = string.Format("{0}", otherValue);

			var compare = string.Compare(baseText, otherText, StringComparison.InvariantCulture);
			if (compare != 0)
			{
				// Only the side that sorts greater has carriage returns removed, so "a\r\nb"
				// against "a\nb" becomes equal on the retry.
				if (compare > 0)
					baseText = baseText.Replace("\r", "");
				else
					otherText = otherText.Replace("\r", "");

				compare = string.Compare(baseText, otherText, StringComparison.InvariantCulture);

				if (compare != 0)
					return false;
			}

			return true;
		}
		#endregion
	}
	/// <summary>
	/// Результат сравнения свойст Наследованый
	/// </summary>
	public class RCompareResaltSimpleProp : RCompareResultBase
	{
		#region ICompareResult
		/// <summary>
		/// для толстых отчетав когда контрл не отвечяет
		/// определяет то что свойство пренбрежимо 
		/// </summary>
		public override bool Preserved { get { return _preserved; } }

		/// <summary>
		/// Описание различий
		/// </summary>
		public override string Differense
		{
			get
			{
				if (AreEqual)
					return string.Empty;
				else
					return String.Format(" '{0}'!='{1}'", BaseValueStr, OtherValueStr);
			}
		}
		#region private
		private bool _preserved;
		#endregion
		#endregion
		#region ctr
		/// <summary>
		/// Создаёт экземпляр результата сравнения содержащий простое свойсвство.
		/// </summary>
		public RCompareResaltSimpleProp(string propName, object baseValue, object otherValue, bool preserved, string name)
			: base(propName, baseValue, otherValue, name)
		{
			_preserved = preserved;
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			return String.Format("PropertyName '{0}' base='{1}' file='{2}' (pr={3})", PropertyName, BaseValueStr, OtherValueStr, this.Preserved);
		}
		#endregion
	}
}
