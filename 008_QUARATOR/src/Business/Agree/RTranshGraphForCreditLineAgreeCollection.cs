/*
 * Holds the tranche entries of a credit line, read through the load procedure named on the class;
 * AGID is set by the constructor, holds the agreement's ID and is marked as a service property.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.ExportOUT;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Query;
using QUARATOR.Core.RC.QueryEntities.DataProviders;
using QUARATOR.Core.RC.QueryEntities.RS;
using QUARATOR.Core.SimpleFilter;
using QUARATOR.Core.SimpleFilter.FactoryGenerators;

namespace QUARATOR.Business.Agree
{
	/// <summary>
	/// Коллекция транша
	/// </summary>
	[RReadCollection("agreend.GetTrunshGraphicsForCreditLine", RReadMethod.LoadProcedure)]
	public class RTranshGraphForCreditLineAgreeCollection : RBaseObjectCollection<RTranshGraphForCreditLineAgree>
	{
		#region Constructor
		public RTranshGraphForCreditLineAgreeCollection(decimal agid)
		{
			this.AGID = agid;
		}

		public RTranshGraphForCreditLineAgreeCollection()
		{ }
		#endregion Constructor

		#region Properties
		[RServiceProperty("AGID")]
		public decimal AGID { get; set; }
		#endregion Properties
	}
}
