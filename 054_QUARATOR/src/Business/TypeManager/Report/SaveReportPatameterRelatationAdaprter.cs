/*
 * Converts one of three kinds of report relation (a parameter relation, a transition mapping or a
 * report-to-report mapping) into one flat set of properties. Each property is tied by its
 * RServiceProperty attribute to a parameter of the REPORT_MANAGER.Save_Parameter_Relatation
 * service. Each constructor fills the same properties from its own source, so the saved row shows
 * which kind it came from. ReportTransition is null for parameter relations, the transition ID for
 * transition mappings, and 0 for report mappings. An exception raised while reading the source is
 * rethrown as a new Exception whose message ends with the source's name.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// The service name is given here; the properties below supply its parameters, and the class
    /// holds no logic beyond its three constructors.
    /// </summary>
    [RServiceName("REPORT_MANAGER.Save_Parameter_Relatation", AutoAddErrorParam = true)]
    internal class SaveReportPatameterRelatationAdaprter : RExecServiceAdapter
    {
        /// <summary>Наименование отношения</summary>
        [RServiceProperty("RelatationName")]
        internal string Name { get; private set; }
        /// <summary>Параметр из которого строится отношение</summary>
        [RServiceProperty("ParameterID")]
        public decimal ReportParameter { get; private set; }
        /// <summary>Флаг удаления</summary>
        [RServiceProperty("Deleted")]
        public bool Deleted { get; set; }
        /// <summary>Новое отношение</summary>
        [RServiceProperty("New")]
        public bool New { get; private set; }
        /// <summary>Параметр\Отчет первый  параметр</summary>
        [RServiceProperty("ParentID")]
        public decimal ParentID { get; set; }
        /// <summary>Уникальный код отношения</summary>
        [RServiceProperty("ReportRelatationID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal ID { get; private set; }
        /// <summary>Тип отношения параметров</summary>
        [RServiceProperty("RelatationType")]
        public int ParameterRelatationType { get; private set;}
        /// <summary>Условие перехода или зацени отношения</summary>
        [RServiceProperty("Condition")]
        public string Condition { get; private set; }
        /// <summary>Поиск параметра для перехода сделанный пользователем</summary>
        [RServiceProperty("FieldName")]
        public string FieldName { get; private set; }
        /// <summary>Флаги отношения</summary>
        /// <remarks>Сейчас применяя для подтипизации параметра, какой параметр может быть подставлен в параметр</remarks>
        [RServiceProperty("Flags")]
        public int Flags { get; private set; }
        /// <summary>Ссылка на переход</summary>
        [RServiceProperty("TransitionID")]
        public decimal? ReportTransition { get; private set; }

        /// <summary>
        /// Builds the service parameters from a parameter relation; ReportTransition is set to null
        /// so the row is not tied to any transition.
        /// </summary>
        public SaveReportPatameterRelatationAdaprter(RReportParameterRelatation reportParameterRelatation)
        {
            try
            {
                Name = reportParameterRelatation.Name;
                New = reportParameterRelatation.New;
                Deleted = reportParameterRelatation.Deleted;
                // For an RDependedParameterLabel the two IDs swap roles: the label's own parameter
                // goes to ParentID and the parameter it depends on goes to ReportParameter. For
                // example, a label on parameter 10 that depends on parameter 5 gives ParentID 10
                // and ReportParameter 5.
                if (reportParameterRelatation is RDependedParameterLabel)
                {
                    this.ParentID = reportParameterRelatation.ReportParameter.ID;
                    if (reportParameterRelatation.Parent != null)
                    {
                        ReportParameter = reportParameterRelatation.Parent.ID;
                    }
                    else
                    {
                        // The error is only shown, not thrown, so construction goes on and
                        // ReportParameter keeps its default of 0.
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка описания параметра\n  Не указан парамер от которого зависит Параметр" + reportParameterRelatation.Name));

                    }
                }
                else
                {
                   // Here Parent is read without a null check; a null Parent throws, and the catch
                   // below wraps that exception with the relation's name.
                   this.ParentID = reportParameterRelatation.Parent.ID;
                   this.ReportParameter = reportParameterRelatation.ReportParameter.ID;
                }
               
                this.ID = reportParameterRelatation.ID;
                // Flags and RelatationType are enums cast to int to match the service parameters.
                this.Flags = (int)reportParameterRelatation.Flags;
                this.ParameterRelatationType = (int)reportParameterRelatation.RelatationType;
                this.Condition = reportParameterRelatation.Condition;
                this.FieldName = reportParameterRelatation.FieldName;
                this.ReportTransition = null;
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка установки Зависимости параметра" + reportParameterRelatation.Name, ex);
            }
        }

        /// <summary>
        /// Builds the service parameters from a transition mapping, which belongs to a report
        /// rather than to a parameter.
        /// </summary>
        public SaveReportPatameterRelatationAdaprter(RReportTransitionMapping reportTransitionMapping)
        {
            try
            {
                // Name takes only the text before the first '¤' in the transition target, so
                // "Sales¤2" becomes "Sales". When Target is null, Name stays null.
                if(reportTransitionMapping.Transition.Target!=null)
                Name = reportTransitionMapping.Transition.Target.Split('¤')[0];
                New = reportTransitionMapping.New;
                Deleted = reportTransitionMapping.Deleted;
                // The relation type is chosen from two inputs: the transition kind picks report
                // versus parameter transition, and the mapping source picks report value versus
                // saved value (no source), as RReportTransitionMapping.SourceType sets MappingType.
                if (reportTransitionMapping.Transition.TransitionType == RTransitionType.ValidateFromPortAddress)
                {

                if (reportTransitionMapping.SourceType == ReportMappingSourceType.None)
                    this.ParameterRelatationType =(int) RelatationReportParameterType.ReportTransitionFromSavedValue;
                else
                    this.ParameterRelatationType = (int)RelatationReportParameterType.ReportTransitionFromReportValue; 
                }
                else
                {
                    if (reportTransitionMapping.SourceType == ReportMappingSourceType.None)
                        this.ParameterRelatationType = (int)RelatationReportParameterType.ParameterTransitionFromSavedValue;
                    else
                        this.ParameterRelatationType = (int)RelatationReportParameterType.ParameterTransitionFromReportValue; 
                }
                // ParentID is the owning report here, and ReportParameter is 0 because the mapping
                // is not tied to a parameter.
                this.ParentID = reportTransitionMapping.Report.ID;
                this.ID = reportTransitionMapping.ID;
                this.Flags = reportTransitionMapping.Flags;
                this.ReportParameter = 0;
               

                // Condition carries the mapping's source expression, and FieldName carries the
                // name of the destination parameter.
                this.Condition = reportTransitionMapping.Source;
                this.FieldName = reportTransitionMapping.DestinationParameterName;
                // The transition's ID links the saved mapping to its transition.
                this.ReportTransition = new decimal?(reportTransitionMapping.Transition.ID);
            }
            catch (Exception)
            {
                // The rethrown exception names the mapping and does not attach the original
                // exception.
                throw new Exception("Ошибка установки значения отношений параметра" + reportTransitionMapping.Name);
            }
        }

        /// <summary>
        /// Builds the service parameters from a report-to-report mapping, following the same layout
        /// as the transition mapping but without a transition.
        /// </summary>
        public SaveReportPatameterRelatationAdaprter(RReportReportMapping reportReportMapping)
        {
            try
            {
                Name = reportReportMapping.Name;
                New = reportReportMapping.New;
                Deleted = reportReportMapping.Deleted;
                this.ParentID = reportReportMapping.Report.ID;
                this.ID = reportReportMapping.ID;
                this.Flags = reportReportMapping.Flags;
                this.ReportParameter = 0;
                // MappingType is already an int and is passed on as it is, with no choice made
                // from the source type.
                this.ParameterRelatationType = reportReportMapping.MappingType;
                this.Condition = reportReportMapping.Source;
                this.FieldName = reportReportMapping.DestinationParameterName;
                // ReportTransition is set to 0 here rather than null, which is how report mappings
                // differ from parameter relations.
                this.ReportTransition = new decimal?(0);
            }
            catch (Exception)
            {
                throw new Exception("Ошибка установки значения отношений параметра" + reportReportMapping.Name);
            }
            
        }
        
    }

}
