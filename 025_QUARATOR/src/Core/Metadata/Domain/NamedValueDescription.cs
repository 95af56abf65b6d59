/*
 * Describes a value of an object type whose possible values are supplied by an assigned domain.
 * The possible-value members simply forward to Domain, and comparability is decided first by
 * reference identity and then by comparing the two domains.
 */
using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Core.Metadata.Domain
{
	/// <summary>
	/// Раскрывающееся значение типа объекта.
	/// </summary>
	internal class NamedValueDescription : RObject, INamedValueDescription
	{
		private ICollection<IExecutingExpression> m_Expressions;

		/// <summary>
		/// Marks the object as already loaded, so it needs no separate load step.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			_IsLoad = true;
		}

		public ICollection<IExecutingExpression> Expressions
		{
			get
			{
				if (m_Expressions == null)
				{
					m_Expressions = new List<IExecutingExpression>();
				}
				return m_Expressions;
			}
		}

		public IDomain Domain
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public string GroupName
		{
			get;
			set;
		}

		/// <summary>
		/// Domain must be assigned before these members are read, because they dereference it
		/// directly.
		/// </summary>
		public INamedValueCollection PossibleValues => Domain.PossibleValues;

		public bool HasPossibleValues => Domain.HasPossibleValues;

		public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
		{
			return Domain.GetPossibleValues(parameters);
		}

		public virtual bool IsComparableWith(INamedValueDescription namedValueDescription)
		{
			// The same instance is comparable at once; otherwise a null argument, or one without a
			// domain, yields false.
			bool result = this == namedValueDescription;
			if (!result && namedValueDescription != null)
			{
				IDomain domain = namedValueDescription.Domain;
				if (domain != null)
				{
					result = Domain.IsComparableWith(domain);
				}
			}
			return result;
		}
	}
}
