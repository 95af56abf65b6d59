/*
 * Missing-domain error carrying message code SM102 and the domain ID.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.TypeManager
{
	public class RDomainNotFoundException : RGeneralException
	{
		public RDomainNotFoundException(Decimal domainID)
			: base("SM102", domainID.ToString())
		{
		}
	}
}
