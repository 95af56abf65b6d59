/*
 * Parameter set for the REPORT_MANAGER.Save_Report_Form service. Each property is bound by its
 * RServiceProperty attribute to a named service parameter, and the constructor copies a snapshot
 * of the form's state. ReportFormID is both sent and read back, so a new form can receive its
 * identifier from the call. The XAML parameter carries the combined XamlOrInstr text, which holds
 * both the XAML and instruction parts.
 */
using System;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Print;
using QUARATOR.Unity.Core;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
	[RServiceName("REPORT_MANAGER.Save_Report_Form",AutoAddErrorParam=true)]
    internal class SaveReportFormAdapter : RExecServiceAdapter
    {
		[RServiceProperty("Guid")]
		internal string Guid { get; private set; }
        /// <summary>
        /// импортируем только name
        /// </summary>
        [RServiceProperty("FormName")]
        internal string Name { get; private set; }
        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; set; }       
		/// <summary>
		/// Версия крестала
		/// </summary>
		[RServiceProperty("CrystalVersion")]
		private string PreferredCrystalVersion { get; set; }
        [RServiceProperty("ReportID")]
        public decimal ReportID { get; set;}

        /// <summary>
        /// Input-output identifier: the value taken from the form is sent, and the service's
        /// returned value is read back.
        /// </summary>
        [RServiceProperty("ReportFormID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Identifier)]
        public decimal ID { get; private set; }

        [RServiceProperty("TemplateFileName")]
        public string TemplateFileName { get;private set; }
              
        [RServiceProperty("Xaml", OutDbType = DbParameterType.LongString)]
        public string XAML { get; private set; }

		[RServiceProperty("Flags", OutDbType = DbParameterType.Integer)]
        public RReportFormFlags Flags { get; private set; }
       
        /// <summary>
        /// Values are read once here, so later changes to the form are not reflected until a new
        /// adapter is created.
        /// </summary>
        public SaveReportFormAdapter(RReportForm reportForm)
           {
            Guid = reportForm.Guid;        
            Name = reportForm.Name;
            New = reportForm.New;
            Deleted = reportForm.Deleted;
            ReportID = reportForm.Report.ID;
            ID = reportForm.ID;
            Flags = reportForm.Flags;
			TemplateFileName = reportForm.templateFileName;
			XAML = reportForm.XamlOrInstr;
			PreferredCrystalVersion = reportForm.m_sPreferredCrystalVersion;
          
         
        }
	}
}
