/*
 * Describes a collection read whose parameters come from a department and an optional destination
 * country. Properties tagged RServiceProperty supply each parameter value under the given name,
 * while the RNonServiceProperty ones only hold the objects those values are derived from.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Money;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	[RReadCollection ( "PROVIDER_ONLINE.Providers_GetAllCurcListCRS" )]
	internal class RGetUnionProviderCurreniesListByDestinationCountryService : RCollectionServiceAdapter
	{
		private RCountry		destinationCountry;
		private RDepartment		department;

		public RGetUnionProviderCurreniesListByDestinationCountryService ( RDepartment department , RCountry destinationCountry )
		{
			this.destinationCountry = destinationCountry;
			this.department			= department;
		}

		/// <summary>
		/// Leaves the destination country null, so DestinationCountryID yields 0 until the property
		/// is set.
		/// </summary>
		public RGetUnionProviderCurreniesListByDestinationCountryService ( RDepartment department ) : this ( department , null ) { }
		// Properties

		// DestinationCountry :
		[RNonServiceProperty ()]
		public RCountry DestinationCountry
		{
			get
			{
				return this.destinationCountry;
			}
			set
			{
				this.destinationCountry = value;
			}
		}
		// Department :
		[RNonServiceProperty ()]
		public RDepartment Department
		{
			get
			{
				return this.department;
			}
			set
			{
				this.department = value;
			}
		}
		// Service properties

		[RServiceProperty ( "p_nDestinationCountry" )]
		private decimal DestinationCountryID
		{
			get
			{
				// A missing country is passed as 0 instead of causing a null dereference.
				if ( this.destinationCountry != null )
					return this.destinationCountry.ID;
				else
					return 0;
			}
		}

		[RServiceProperty ( "p_nOWID" )]
		private decimal DepartmentID
		{
			get
			{
				// A missing department sends 0 both here and for the status parameter.
				if ( this.department != null )
					return this.department.ID;
				else
					return 0;
			}
		}

		[RServiceProperty ( "p_nOWST" )]
		private decimal DepartmentTypeID
		{
			get
			{
				// Status is cast to int and then widened to decimal, so a status with underlying
				// value 2 is passed as 2.
				if ( this.department != null )
					return (int)this.department.Status;
				else
					return 0;
			}
		}


	}
}
