/*
 * Keeps the dependency labels of one report parameter and answers two questions about them, each
 * by scanning only labels not marked Deleted. Removing a label goes through Remove, which clears
 * the label's metadata before it leaves the collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;
namespace QUARATOR.Business.TypeManager.Report
{
	public class DependsLabelCollection : RBaseViewObjCollection<RDependedParameterLabel>
	{
		private RReportParameter _repParameter;
		public bool HasNotSqlDependency
		{
			get
			{
				bool result = false;
				// The scan stops at the first live label that is not an SQL dependence. An empty
				// collection, or one holding only deleted labels, gives false.
				foreach (RDependedParameterLabel item in this)
				{
					if (!item.Deleted && !item.SqlDependence)
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}
		public bool HasSelfDependency
		{
			get
			{
				bool result = false;
				foreach (RDependedParameterLabel item in this)
				{
					if (!item.Deleted && item.IsSelf)
					{
						result = true;
						break;
					}
				}
				return result;
			}
		}
		public DependsLabelCollection(RReportParameter repParameter)
		{
			_repParameter = repParameter;
		}
		public new void Add(RDependedParameterLabel dependsParameterLabel)
		{
			((Collection<RDependedParameterLabel>)this).Add(dependsParameterLabel);
		}
		public new void Remove(RDependedParameterLabel dependsParameterLabel)
		{
			dependsParameterLabel.ClerMetadata();
			((Collection<RDependedParameterLabel>)this).Remove(dependsParameterLabel);
		}
		public new void Clear()
		{
			// Iterates over a copy because Remove changes the collection, and changing it while
			// enumerating it directly would throw.
			foreach (RDependedParameterLabel item in new List<RDependedParameterLabel>(this))
			{
				Remove(item);
			}
		}
	}
}
