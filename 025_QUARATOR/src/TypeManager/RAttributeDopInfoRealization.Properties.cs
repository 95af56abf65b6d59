/*
 * Keeps this realization's data in the base class's keyed field store rather than in plain fields.
 * Each private property reads and writes one slot through the GetField/SetField helpers, keyed by
 * a static object instance. Strings go through SetFieldString, the flag set through SetFieldLong,
 * and the nullable tag values are stored either as null or as a boxed long. The public properties
 * in the other parts of the class wrap these properties and add normalisation and change
 * notification.
 */
using System;
using System.ComponentModel;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValueRestriction;

namespace QUARATOR.TypeManager
{
	partial class RAttributeDopInfoRealization
	{
		/// <summary>
		/// Each key is a distinct object instance that is matched by reference only, so two keys
		/// can never collide even if their names match.
		/// </summary>
		private static readonly object KEY_DEFAULTVALUEEXPRESSION = new object();
		private static readonly object KEY_B87INTM = new object();
		private static readonly object KEY_B87TAGO = new object();
		private static readonly object KEY_B87INGR = new object();
		private static readonly object KEY_B87TAGE = new object();
		private static readonly object KEY_B87PROC = new object();
		private static readonly object KEY_B87SUSE = new object();

		private static readonly object KEY_POSSIBLEVALUESB94LOADED = new object();
		private static readonly object KEY_POSSIBLEVALUESSERIALIZED = new object();
		private static readonly object KEY_B87PRNT = new object();
		private static readonly object KEY_FLAGS = new object();


		private string m_sDefaultValueExpression
		{
			get
			{
				return GetField<string>(KEY_DEFAULTVALUEEXPRESSION);
			}
			set
			{
				SetFieldString(KEY_DEFAULTVALUEEXPRESSION, value);
			}
		}
		private string m_sB87INTM
		{
			get
			{
				return GetField<string>(KEY_B87INTM);
			}
			set
			{
				SetFieldString(KEY_B87INTM, value);
			}
		}
		/// <summary>
		/// The setter widens the flags through uint, so a value with the high bit set, such as
		/// AllBits, is stored as a positive long (4294967295) rather than a negative one. The
		/// getter casts that long back to the flags type.
		/// </summary>
		private RDopInfoFlags m_DopInfoFlags
		{
			get
			{
				return (RDopInfoFlags)GetFieldLong(KEY_FLAGS);
			}
			set
			{
				SetFieldLong(KEY_FLAGS, (uint)value);
			}
		}
		/// <summary>
		/// A missing slot reads as null, and any stored value is unboxed as long, so only boxed
		/// longs may be written here. Assigning null stores null into the slot instead of leaving
		/// the previous value in place.
		/// </summary>
		private long? m_nB87TAGO
		{
			get
			{
				long? res = null;
				object val = GetField(KEY_B87TAGO);
				if (val != null)
				{
					res = (long)val;
				}
				return res;
			}
			set
			{
				if (value.HasValue == false) { SetField(KEY_B87TAGO, null); return; }
				SetField(KEY_B87TAGO, value.Value);
			}
		}
		/// <summary>
		/// Uses the same null-or-boxed-long rules as m_nB87TAGO.
		/// </summary>
		private long? m_nB87INGR
		{
			get
			{
				long? res = null;
				object val = GetField(KEY_B87INGR);
				if (val != null)
				{
					res = (long)val;
				}
				return res;
			}
			set
			{
				if (value.HasValue == false) { SetField(KEY_B87INGR, null); return; }
				SetField(KEY_B87INGR, value.Value);
			}
		}
		/// <summary>
		/// Uses the same null-or-boxed-long rules as m_nB87TAGO.
		/// </summary>
		private long? m_nB87TAGE
		{
			get
			{
				long? res = null;
				var val = GetField(KEY_B87TAGE);
				if (val != null)
				{
					res = (long)val;
				}
				return res;
			}
			set
			{
				if (value.HasValue == false) { SetField(KEY_B87TAGE, null); return; }
				SetField(KEY_B87TAGE, value.Value);
			}
		}
		private string m_sB87PROC
		{
			get
			{
				return GetField<string>(KEY_B87PROC);
			}
			set
			{
				SetFieldString(KEY_B87PROC, value);
			}
		}
		private string m_sB87SUSE
		{
			get
			{
				return GetField<string>(KEY_B87SUSE);
			}
			set
			{
				SetFieldString(KEY_B87SUSE, value);
			}
		}

		/// <summary>
		/// VirtLoad sets this to false before it assigns the loaded string and to true once loading
		/// ends. While it is true, PossibleValuesSerialized recomputes its value from the attribute
		/// and ignores the stored string.
		/// </summary>
		private bool m_PossibleValuesB94Loaded
		{
			get
			{
				return GetFieldBool(KEY_POSSIBLEVALUESB94LOADED);
			}
			set
			{
				SetFieldBool(KEY_POSSIBLEVALUESB94LOADED, value);
			}
		}
		/// <summary>
		/// Holds the raw ';'-terminated list assigned during VirtLoad. It is returned only while
		/// m_PossibleValuesB94Loaded is false.
		/// </summary>
		private string m_sPossibleValuesSerialized
		{
			get
			{
				return GetField<string>(KEY_POSSIBLEVALUESSERIALIZED);
			}
			set
			{
				SetFieldString(KEY_POSSIBLEVALUESSERIALIZED, value);
			}
		}

		/// <summary>
		/// Значение прекрепленных флагов доп свойства атрибута объекта
		/// </summary>
		[Flags]
		internal enum RDopInfoFlags : uint
		{
			/// <summary>None = 0</summary>
			None = 0,
			/// <summary>Высокий приоритет выбора/ввода</summary>
			HighPriority = 1,
			/// <summary>Атрибут только для чтения</summary>
			ReadOnly = 2,
			/// <summary>Атрибут обязательный для заполнения</summary>
			Mandatory = 4,
			/// <summary>Значение должно быть уникально</summary>
			UniqueValue = 8,
			/// <summary>Возможно ввод множественый значений атрибута</summary>
			MultipleValues = 16,
			/// <summary>Слежения за изменения на клиенте</summary>
			ChangeMonitoring = 32,
			/// <summary>
			/// Указывает, что данный редактор является редактором одиночного экземпляра,
			/// т.е. для выбора могут быть показаны уже существующие объекты, которые уже выбраны в редакторах данного атрибута
			/// </summary>
			UseSameEditorWindow = 64,
			/// <summary>Включение всех битов</summary>
			AllBits = 0xFFFFFFFF
		}
	}
}
