/*
 * Turns a report parameter into the arguments of the named save procedure, which also handles
 * deletion through the Deleted flag. The constructor copies each value once, maps a report ID of
 * -1 to 0, and packs eleven expression strings into Query. ID is input-output so the procedure can
 * return the stored ID. Any failure while copying is rethrown with the parameter's name.
 */
using System;
using System.Data;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.OraException;
using QUARATOR.ViewModel.Core;
using Type = System.Type;
namespace QUARATOR.Business.TypeManager.Report
{
	[RServiceName("REPORT_MANAGER.Save_Report_Parameter", AutoAddErrorParam = true)]
	internal class SaveReportParameterAdapter : RExecServiceAdapter
	{
		[RServiceProperty("ParameterName")]
		internal string Name
		{
			get;
			private set;
		}
		[RServiceProperty("GeneralParameterName")]
		internal string GeneralParameterName
		{
			get;
			private set;
		}
		[RServiceProperty("Deleted")]
		public bool Deleted
		{
			get;
			set;
		}
		[RServiceProperty("New")]
		public bool New
		{
			get;
			private set;
		}
		[RServiceProperty("ReportID")]
		public decimal ReportID
		{
			get;
			set;
		}
		/// <summary>
		/// On save, the procedure writes the assigned ID back into this property.
		/// </summary>
		[RServiceProperty("ReportParameterID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal ID
		{
			get;
			private set;
		}
		[RServiceProperty("ParameterType")]
		public int ParameterType
		{
			get;
			private set;
		}
		[RServiceProperty("Caption")]
		public string Caption
		{
			get;
			private set;
		}
		[RServiceProperty("Query")]
		public string Query
		{
			get;
			private set;
		}
		[RServiceProperty("ObjectIDColumnName")]
		public string ObjectIDColumnName
		{
			get;
			private set;
		}
		[RServiceProperty("OrderNumber")]
		public int OrderNumber
		{
			get;
			private set;
		}
		[RServiceProperty("Flags", OutDbType = DbParameterType.Int32)]
		public int Flags
		{
			get;
			private set;
		}
		[RServiceProperty("DEFV")]
		public string DEFV
		{
			get;
			private set;
		}
		[RServiceProperty("ParameterGroup")]
		public string ParameterGroup
		{
			get;
			private set;
		}
		[RServiceProperty("GeneralID")]
		public decimal GeneralID
		{
			get;
			private set;
		}
		[RServiceProperty("Mask")]
		public string Mask
		{
			get;
			set;
		}
		[RServiceProperty("ParamReport")]
		public string ParamReport
		{
			get;
			set;
		}
		public SaveReportParameterAdapter(RReportParameter reportParameter)
		{
			try
			{
				Deleted = reportParameter.Deleted;
				ReportID = reportParameter.Report.ID;
				// A report ID of -1 is sent as 0.
				if (ReportID == -1m)
				{
					ReportID = 0m;
				}
				ID = reportParameter.ID;
				Flags = (int)reportParameter.Flags;
				ParameterType = (int)reportParameter.ParameterType;
				Caption = reportParameter.Caption;
				// Eleven parts joined by ten '¤' separators, so a reader must keep this order.
				// Only the possible-values expression gets its newlines converted. With only that
				// expression set to "X", Query is "X" followed by ten '¤'. A null possible-values
				// expression throws here and is wrapped below.
				Query = string.Concat(reportParameter.PossibleValuesExpression.Replace(CydaLixReport.CSharpNewLine, CydaLixReport.CenturaNewLine), '¤', reportParameter.DefaultValueExpression, '¤', reportParameter.MinValueExpression, '¤', reportParameter.MaxValueExpression, '¤', reportParameter.SelectValuesReportName, '¤', reportParameter.SelectValuesReportColumnName, '¤', reportParameter.SignParameterComment, '¤', reportParameter.SelectValuesReportParameterString, '¤', reportParameter.MandatoryCondition, '¤', reportParameter.VisibleCondition, '¤', reportParameter.EditableCondition);
				ObjectIDColumnName = reportParameter.ObjectIDColumnName;
				OrderNumber = reportParameter.OrderNumber;
				DEFV = reportParameter.CenturaPresentation;
				ParameterGroup = reportParameter.ParameterGroup;
				GeneralID = reportParameter.GeneralId;
				Name = reportParameter.Name;
				GeneralParameterName = reportParameter.GeneralParamName;
				Mask = reportParameter.Mask;
				ParamReport = reportParameter.ParamReportShortNameOrTypeId;
				New = reportParameter.New;
			}
			catch (Exception ex)
			{
				// The message names the failing parameter, and the original exception is kept as
				// the inner one.
				throw new Exception("Ошибка параметра " + reportParameter.Name, ex);
			}
		}
	}
}
