/*
 * Base object that adds IsStandard. An explicitly set value wins; otherwise the value is computed
 * from ID.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.Common
{
	/// <summary>
	/// Базовый объект с типовыми полями
	/// </summary>
	public abstract class RTypicalObject : RObject, ITypicalObject
	{
		private bool? _isStandard;

		public RTypicalObject()
			: base()
		{ }

		public RTypicalObject(ObjectUsingMode usingMode)
			: base(usingMode)
		{ }

		public RTypicalObject(decimal id, ObjectUsingMode usingMode)
			: base(id, usingMode)
		{ }

		public RTypicalObject(Boolean _new)
			: base(_new) { }

		public RTypicalObject(decimal id, string name)
			: base(id, name)
		{ }


		#region ITypicalObject Members

		public virtual bool IsStandard
		{
			get
			{
				// Without an override, only IDs strictly between 0 and 10000 count as standard: ID
				// 42 gives true, while 0 or 10000 give false. Once a value is set, the stored
				// value wins, even when it is false.
				return _isStandard.HasValue
					? _isStandard.Value
					: (ID < (decimal)10000) && (ID > (decimal)0);
			}
			set
			{
				_isStandard = value;
				RaisePropertyChanged(() => IsStandard);
			}
		}

		#endregion
	}
}
