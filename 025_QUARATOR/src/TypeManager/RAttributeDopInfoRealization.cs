using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValueRestriction;
using QUARATOR.Protocol.Core;

namespace QUARATOR.TypeManager
{
	/// <summary>
	/// Выполнение доп. параметра атрибута объекта.
	/// </summary>
	[RSavedClassProperty("P14EXPR", nameof(Name))]
	[RSavedProcedure("DUMMY")]
	internal partial class RAttributeDopInfoRealization : RAttributeRealization, IAttributeRealizationDopInfo
	{
		private int m_nCategoryID;

		/// <summary>
		/// Mirrors the attribute's settings right away, so a new realization starts with its name,
		/// flags, tags and default expression already filled in.
		/// </summary>
		public RAttributeDopInfoRealization(IAttribute attribute, bool editMode)
			: base(attribute, editMode)
		{
			SyncWithAttribute(attribute, null);
		}

		[RSavedProperty("B87INCD")]
		public int CategoryID
		{
			get { return m_nCategoryID; }
			internal set
			{
				m_nCategoryID = value;
				this.NotifyPropertyChanged(() => CategoryID);
			}
		}

		[RSavedProperty("B87CSTN")]
		private string SystemName => Attribute.SystemNameCode;

		/// <summary>
		/// Loaded from column 20 of the row and not saved through an RSavedProperty, so a change
		/// here never reaches the database.
		/// </summary>
		internal int CRNT { get; set; }

		internal new int PRNT
		{
			get { return (int)GetFieldLong(KEY_B87PRNT); }
			set { SetFieldLong(KEY_B87PRNT, value); }
		}

		/// <summary>
		/// Формат отображения
		/// </summary>
		[RSavedProperty(nameof(B87INTM))]
		internal new string B87INTM
		{
			// A mask from the restriction, or the fixed date format, takes precedence over the
			// stored value; the stored mask is used only when neither applies. The result is never
			// null.
			get
			{
				var msk = m_sB87INTM;
				if (Attribute.Restriction is IMaskedValueRestriction mask)
					msk = mask.InputMask;
				else if (Attribute.IsDate)
					msk = "dd.MM.yyyy";

				if (msk == null) msk = string.Empty;
				return msk;
			}
			private set
			{
				m_sB87INTM = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
			}
		}

		/// <summary>
		/// Тип информации в поле ввода
		/// </summary>
		[RSavedProperty("B87INTP")]
		internal string B87INTP
		{
			// Codes: M for a blob domain; B, L, R or C for a list restriction, chosen by whether
			// it is editable and multi-select; C for a domain with SQL; otherwise S. VirtLoad
			// reads possible values only when the code is neither S nor M.
			get
			{
				// При вычислении значения в выражения, для атрибутов связанных с БД, следует обращать внимание на данный тип значения
				// Если значение вычисленное, тогда в выражении написать вычисление данного значения,
				// иначе числовые значения интерпретировать как идентификатор объекта
				var src = "S";  // Вычисление объекта
				if (Attribute.Domain.IsBinary)
				{
					src = "M";  // Блоб поле
				}
				else
				{
					if (Attribute.Restriction is IMultiValueRestriction mvr)
					{
						// Выбор списка значений
						if (mvr.IsEditable)
						{
							// Значение может меняться
							if (mvr.IsMultiSelection)
							{
								// Разрешается множественый выбор
								src = "B";
							}
							else
							{
								// Выбор одного значения
								src = "L";
							}
						}
						else
						{
							if (mvr.IsMultiSelection)
							{
								// возможно множественый выбор
								src = "R";
							}
							else
							{
								// Без изменений
								src = "C";
							}
						}
					}
					else if (Attribute.Domain is RDomain dm &&
									 string.IsNullOrWhiteSpace(dm.SQL) == false)
					{
						src = "C";  // Выбор списка значений
					}
				}
				return src;
			}
		}
		/// <summary>
		/// Заготовка для вычисления значения по умолчанию
		/// </summary>
		[RSavedProperty("B87DEVL")]
		internal string DefaultValueExpression
		{
			get { return m_sDefaultValueExpression; }
			private set
			{
				m_sDefaultValueExpression = string.IsNullOrWhiteSpace(value) == false ? value : string.Empty;
				this.NotifyPropertyChanged(() => DefaultValueExpression);
			}
		}

		/// <summary>
		/// Процедура/триггер на БД
		/// </summary>
		[RSavedProperty("B87PROC")]
		public string B87PROC
		{
			// Returns empty whenever the attribute has no event set, so the trigger name is stored
			// and compared only for such attributes.
			get
			{
				if (Attribute.IsSetEvent == false)
					return string.Empty;
				return m_sB87PROC;
			}
			set
			{
				m_sB87PROC = string.IsNullOrWhiteSpace(value) == false ? value : string.Empty;
				this.NotifyPropertyChanged(() => B87PROC);
			}
		}

		/// <summary>
		/// Выводит старое значение B87PROC
		/// </summary>
		internal string OldB87PROC
		{
			// Gives the value as it was loaded from the database. For a new object, or when no
			// loaded value is recorded, it falls back to the current B87PROC, so the trigger
			// change check in VirtSave sees no difference.
			get
			{
				var res = B87PROC;
				if (New == false)
				{
					try
					{
						var loadValue = SavedPropColl.GetLoadValue(this, nameof(B87PROC));
						if (loadValue != null)
						{
							res = Convert.ToString(loadValue);
						}
					}
					catch (KeyNotFoundException) { /*если неудачно - значение не меняем */ }
				}
				return res;
			}
		}

		/// <summary>
		/// Системный выполнить от
		/// </summary>
		[RSavedProperty("B87SUSE")]
		internal string B87SUSE
		{
			// Only standard realizations keep this value; for the rest it reads as empty, whatever
			// was set.
			get
			{
				if (IsStandard == false)
					return string.Empty;
				return m_sB87SUSE;
			}
			set
			{
				m_sB87SUSE = string.IsNullOrWhiteSpace(value) == false ? value : string.Empty;
			}
		}

		[RSavedProperty("B87IMIC")]
		private RDopInfoFlags DopInfoFlags
		{
			get
			{
				return m_DopInfoFlags;
			}
			set
			{
				m_DopInfoFlags = value;
				this.NotifyPropertyChanged(() => DopInfoFlags);
			}
		}

		/// <summary>Высокий приоритет выбора/ввода</summary>
		internal bool HighPriority
		{
			// Each flag property below rewrites the shared DopInfoFlags word and raises
			// notifications for both the word and itself.
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.HighPriority); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.HighPriority, value);
				this.NotifyPropertyChanged(() => HighPriority);
			}
		}

		/// <summary>Атрибут только для чтения</summary>
		internal bool ReadOnly
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.ReadOnly); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.ReadOnly, value);
				this.NotifyPropertyChanged(() => ReadOnly);
			}
		}

		/// <summary>Атрибут обязательный для заполнения</summary>
		internal bool Mandatory
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.Mandatory); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.Mandatory, value);
				this.NotifyPropertyChanged(() => Mandatory);
			}
		}

		/// <summary>Значение должно быть уникально</summary>
		internal bool UniqueValue
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.UniqueValue); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.UniqueValue, value);
				this.NotifyPropertyChanged(() => UniqueValue);
			}
		}

		/// <summary>Возможно ввод множественый значений атрибута</summary>
		internal bool MultipleValues
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.MultipleValues); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.MultipleValues, value);
				this.NotifyPropertyChanged(() => MultipleValues);
			}
		}

		/// <summary>Слежения за изменения на клиенте</summary>
		internal bool ChangeMonitoring
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.ChangeMonitoring); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.ChangeMonitoring, value);
				this.NotifyPropertyChanged(() => ChangeMonitoring);
			}
		}

		/// <summary>Редактор одиночного экземпляра</summary>
		internal bool UseSameEditorWindow
		{
			get { return BitUtility.BitGet(DopInfoFlags, RDopInfoFlags.UseSameEditorWindow); }
			set
			{
				DopInfoFlags = BitUtility.SetFlag(DopInfoFlags, RDopInfoFlags.UseSameEditorWindow, value);
				this.NotifyPropertyChanged(() => UseSameEditorWindow);
			}
		}

		[RSavedProperty("B87TAGO")]
		internal long? B87TAGO
		{
			get { return m_nB87TAGO; }
			set
			{
				m_nB87TAGO = value;
			}
		}

		/// <summary>
		/// Определяет группу ( тег ), достаточную для просмотра значения атрибута
		/// </summary>
		[RSavedProperty("B87INGR")]
		internal long? B87INGR
		{
			get { return m_nB87INGR; }
			private set { m_nB87INGR = value; }
		}

		/// <summary>
		/// Определяет группу ( тег ), достаточную для редактирования значения атрибута
		/// </summary>
		[RSavedProperty("B87TAGE")]
		internal long? B87TAGE
		{
			get { return m_nB87TAGE; }
			private set { m_nB87TAGE = value; }
		}

		/// <summary>
		/// Получение названий возможных значений для атрибутов с возможными значениями.
		/// </summary>
		[RSavedProperty("B94INFO")]
		private string PossibleValuesSerialized
		{
			// Once VirtLoad has finished, the string is rebuilt from the attribute every time, so
			// later changes to the restriction show up. Until then, or while loading, the stored
			// string is returned.
			get
			{
				// Если список был загружен с БД, то пересчитаем список (нужно для создания нового значения от базового
				// Если не был загружен, то используем старый
				string val = null;
				if (m_PossibleValuesB94Loaded)
				{
					val = GetPossibleValuesSerialized();
				}
				else
				{
					val = m_sPossibleValuesSerialized;
				}
				return val;
			}
			set
			{
				m_sPossibleValuesSerialized = value;
			}
		}

		/// <summary>
		/// Получение списка возможных значений атрибута с плохо загружаемыми значениями. (если обычный, то можно использовать Attribute.PossibleValues)
		/// </summary>
		public ICollection<INamedValue> PossibleValues
		{
			// Returns null, after logging, when the attribute fails to produce its values, so
			// callers must handle null.
			get
			{
				ICollection<INamedValue> res = null;
				try
				{
					res = Attribute.PossibleValues;
				}
				catch (Exception ex)
				{
					RProtocolManager.Current.PutExceptionMessage(ex);
				}
				return res;
			}
		}

		/// <summary>
		/// Produces ';'-terminated items, e.g. values 1, null, 3 give "1;0;3;". SQL sources give a
		/// single "CALCULATE:&lt;sql&gt;;" item; report restrictions give an empty string.
		/// </summary>
		private string GetPossibleValuesSerialized()
		{
			var sb = new StringBuilder();

			if (Attribute.Restriction is SQLRestriction sql)
			{
				sb.Append("CALCULATE:");
				sb.Append(sql.SQL);
				sb.Append(';');
			}
			else
			{
				// A report restriction is deliberately left empty; it is checked before the domain
				// SQL so that domain SQL never takes its place.
				if (Attribute.Restriction is ReportRestriction)
				{
					// отчеты никак не подготавливаем
				}
				else
				{
					var dmn = Attribute.Domain as RDomain;
					if (dmn != null && string.IsNullOrWhiteSpace(dmn.SQL) == false)
					{
						sb.Append("CALCULATE:");
						sb.Append(dmn.SQL);
						sb.Append(';');
					}
					else
					{
						var possibles = PossibleValues;
						if (possibles != null)
						{
							foreach (var val in possibles)
							{
								if (val.Value == null)
								{
									sb.Append(0);
								}
								else
								{
									sb.Append(val.Value);
								}
								sb.Append(';');
							}
						}
					}
				}
			}

			return sb.ToString();
		}
	}
}
