/*
 * Before rendering its SQL text, the expression decides whether the named group-count parameter
 * takes part. The parameter is enabled and given a value only when more than one other enabled
 * parameter is present and the enabled condition operation is "AND". Otherwise it is disabled. The
 * text itself is then produced by the base class.
 */
using System;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Business.TypeManager.Report
{
	internal class RDopInfoSqlQueryExpression : CydaLixQueryExpression
	{
		public RDopInfoSqlQueryExpression(string sql) : base(sql)
		{
			// An empty name means no group-count parameter is looked up, so the method only counts
			// parameters and changes nothing.
			this.GroupCountConditionParameterName = string.Empty;
		}

		public string GroupCountConditionParameterName { get; set; }

		protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
		{
			// enabledCount counts the enabled parameters, excluding the condition-operation parameter and
			// the group-count parameter itself.
			int enabledCount = 0;
			CydaLixParameter groupCountParameter = null;
			string conditionOperation = null;
			foreach (CydaLixParameter cydalixParameter in parameters)
			{
				// The name match is case-sensitive, and a blank GroupCountConditionParameterName
				// skips the lookup entirely.
				if (!string.IsNullOrWhiteSpace(this.GroupCountConditionParameterName) && string.Compare(cydalixParameter.Name, this.GroupCountConditionParameterName, false) == 0)
				{
					groupCountParameter = cydalixParameter;
				}
				if (cydalixParameter.IsEnabled && cydalixParameter.ParameterMetaData.Role != CydaLixParameterRole.ConditionOperation)
				{
					if (string.Compare(cydalixParameter.Name, this.GroupCountConditionParameterName, false) != 0)
					{
						enabledCount++;
					}
				}
				if (cydalixParameter.ParameterMetaData.Role == CydaLixParameterRole.ConditionOperation && cydalixParameter.IsEnabled)
				{
					// If several condition-operation parameters are enabled, the last one in the
					// collection decides the operation.
					conditionOperation = Convert.ToString(cydalixParameter.Value);
				}
			}
			if (groupCountParameter != null)
			{
				// The parameter's state is changed in the caller's collection, so it persists
				// after rendering. For example, three enabled filters with "and" leave it enabled
				// with value 3, while one filter or "OR" leaves it disabled.
				groupCountParameter.IsEnabled = false;
				if (enabledCount > 1 && string.Compare(conditionOperation, "AND", true) == 0)
				{
					groupCountParameter.IsEnabled = true;
					groupCountParameter.Value = enabledCount;
				}
			}
			return base.VirtGetText(sqlQuery, parameters, forExec);
		}
	}
}
