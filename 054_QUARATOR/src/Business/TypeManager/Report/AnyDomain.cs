/*
 * Describes a domain that adds a name, a description and a lookup reference on top of a parent
 * domain. Questions about the kind of value (date, number, amount, boolean, string and primitive
 * type) are answered by Parent. The structural answers are fixed: no children, not binary, image,
 * object or structure, sealed, and a comparable root. GetPossibleValues fetches possible values on
 * demand through RReportColumn, using the decimal reference given to the constructor. The settable
 * PossibleValues collection is kept separately.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	///  омен описывающий любомй другой домен
	/// </summary>
	public class AnyDomain : RObject, IDomain, IBDObjectReference, IName, IHavePossibleValues
	{
		private decimal _referenceToThePossibleValues;
		private SetOfValues _possibleSetOfValues;
		private string _description;
		private IDomain _parent;
		private ICollection<INamedValueDescription> _structureElement;
		private INamedValueCollection _possibleValues;
		/// <summary>
		/// Passes the stored set, this domain, the constructor's reference and the caller's
		/// parameters to RReportColumn.GetPossibleValuesSt and returns its result as is.
		/// </summary>
		public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
		{
			INamedValueCollection result = RReportColumn.GetPossibleValuesSt(_possibleSetOfValues, this,
			                                                                 _referenceToThePossibleValues, parameters, true);
			return result;
		}
		/// <summary>
		/// Parent must be non-null before IsDate, IsNumber, IsSumma, IsBoolean, IsString or
		/// PrimitiveType is read, because each of them dereferences it directly.
		/// </summary>
		public AnyDomain(string name, string description, IDomain parentDomain, decimal referenceToThePossibleValues)
		{
			Name = name;
			Description = description;
			Parent = parentDomain;
			_referenceToThePossibleValues = referenceToThePossibleValues;
			DisableAutoLoad = true;
		}

		#region IDomain Members

		public IDomainCollection AllChildren
		{
			get { return null; }
		}

		public IDomainCollection Children
		{
			get { return null; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public bool HasChildren
		{
			get { return false; }
		}

		public bool IsBinary
		{
			get { return false; }
		}

		public bool IsComparableRoot
		{
			get { return true; }
		}

		/// <summary>
		/// A domain is comparable with itself; any other domain is passed on to Parent, so this
		/// domain accepts whatever its parent accepts.
		/// </summary>
		public bool IsComparableWith(IDomain domain)
		{
			if (Equals(domain))
			{
				return true;
			}
			return Parent.IsComparableWith(domain);
		}

		public bool IsDate
		{
			get { return Parent.IsDate; }
		}

		public bool IsImage
		{
			get { return false; }
		}

		public bool IsNumber
		{
			get { return Parent.IsNumber; }
		}

		public bool IsSumma
		{
			get { return Parent.IsSumma; }
		}

		public bool IsBoolean
		{
			get { return Parent.IsBoolean; }
		}

		public bool IsObject
		{
			get { return false; }
		}

		public bool IsSealed
		{
			get { return true; }
		}

		public bool IsStandard
		{
			get { return false; }
		}

		public bool IsString
		{
			get { return Parent.IsString; }
		}

		public bool IsStructure
		{
			get { return false; }
		}
		public IDomain Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public RPrimitiveTypes PrimitiveType
		{
			get { return Parent.PrimitiveType; }
		}

		public ICollection<INamedValueDescription> StructureElements
		{
			get { return _structureElement; }
			set { _structureElement = value; }
		}

		#endregion

		/// <summary>
		/// Reflects only the PossibleValues property, not what GetPossibleValues would return.
		/// </summary>
		public bool HasPossibleValues
		{
			get { return PossibleValues != null; }
		}

		public INamedValueCollection PossibleValues
		{
			get { return _possibleValues; }
			set { _possibleValues = value; }
		}
	}
}
