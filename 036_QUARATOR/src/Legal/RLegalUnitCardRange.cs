/*
 * Links a unit to a card range and keeps the range's lower and upper bounds as strings, saved and
 * deleted through the LEGAL procedures in the class attributes. Change tracking uses a private
 * flag instead of the base logic: the setters raise it and IsChanged returns it. Before saving,
 * each validateable property must hold an object with a nonzero ID.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using QUARATOR.Business.Card;
using QUARATOR.Business.Legal;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Legal
{
	[RLoadProcedure("NULL")]
	[RSavedProcedure("LEGAL.SaveLegalUnitCardRange")]
	[RDeleteProcedure("LEGAL.DeleteLegalUnitCardRange")]
	public class RLegalUnitCardRange : RBaseObject
	{
		#region Fields

		private string _minRange;
		private string _maxRange;
		private ILegalUnit _unitOwner;
		private ICardRange _cardRange;
		private bool _changed;

		#endregion

		#region Constructor

		/// <summary>
		/// Конструктор для создания нового диапазона карт
		/// </summary>
		public RLegalUnitCardRange()
			: base(ObjectUsingMode.Control)
		{
		}

		/// <summary>
		/// Конструктор для создания нового диапазона карт
		/// </summary>
		/// <param name="Unit">Владелец часть для которой закрепляется диапазон</param>
		/// <param name="Range">Диапазон карт</param>
		public RLegalUnitCardRange(ILegalUnit Unit, ICardRange Range = null)
			: this()
		{
			_unitOwner = Unit;
			_cardRange = Range;
			// Fields are set directly and the flag is cleared, so a freshly built range does not
			// count as changed.
			_changed = false;
		}

		#endregion

		#region Properties

		[RSavedProperty("B47DCRB", "MINRANG")]
		public string MinRange
		{
			get { return _minRange; }
			set
			{
				// A change is flagged only when one non-null value replaces another. Going from
				// null to "400000" is not flagged, while "400000" to "400001" is, so the first
				// fill of an empty bound leaves the range unchanged.
				if (_minRange != null && value != null && _minRange != value)
				{
					_changed = true;
				}

				_minRange = value;
				RaisePropertyChanged(() => MinRange);
			}
		}

		[RSavedProperty("B47UCRB", "MAXRANG")]
		public string MaxRange
		{
			get { return _maxRange; }
			set
			{
				if (_maxRange != null && value != null && _maxRange != value)
				{
					_changed = true;
				}

				_maxRange = value;
				RaisePropertyChanged(() => MaxRange);
			}
		}

		[RSavedProperty("B47CMPC", "CMPC", "ID", DeleteName = "CMPC")]
		public ILegalUnit UnitOwner
		{
			get { return _unitOwner; }
			set
			{
				_unitOwner = value;
				_changed = true;
				RaisePropertyChanged(() => UnitOwner);
			}
		}

		[RSavedProperty("B47IBRC", "IBRC", "ID", DeleteName = "IBRC")]
		[RValidateProperty]
		public ICardRange CardRangeOwner
		{
			get { return _cardRange; }
			set
			{
				_cardRange = value;
				_changed = true;

				// Picking a range copies IssBINRangBegin and IssBINRangEnd into MinRange and
				// MaxRange. Clearing it sets both to empty strings.
				if (value != null)
				{
					MinRange = _cardRange.IssBINRangBegin;
					MaxRange = _cardRange.IssBINRangEnd;
				}
				else
				{
					MinRange = string.Empty;
					MaxRange = string.Empty;
				}

				RaisePropertyChanged(() => CardRangeOwner);
			}
		}

		#endregion

		#region Virts

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection error = base.VirtCheckValue(propName, propValue);

			// Name is exempt. Every other checked value must be a non-null object with a nonzero
			// ID.
			if (propName == "Name")
			{
				return error;
			}

			RObject obj = (RObject)propValue;
			if (obj == null || obj.ID == 0)
			{
				error.Add(new RError("TEXT", "Заполнение обязательно!"));
			}

			return error;
		}

		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection e = base.VirtValidateBeforeSaving(provider);

			// Checks each property that GetValidateableProperties reports for this type, such as
			// CardRangeOwner, and merges all of their errors.
			foreach (PropertyInfo info in RValidateableObject.GetValidateableProperties(GetType()))
			{
				var r = VirtCheckValue(info.Name, info.GetValue(this, null));
				e.AddRange(r);
			}

			return e;
		}

		protected override bool IsChanged()
		{
			return _changed;
		}

		#endregion
	}
}
