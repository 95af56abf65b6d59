/*
 * Backs a screen that manages the identity document types of an external system, and fixes at
 * start which stoplist, if any, it works on. OnStarting reads the script's operation documents:
 * when there is exactly one, it must point to a stoplist, which is loaded into Stoplist. Errors
 * found there are copied into the script's error collection and the activity is terminated, and
 * the base start still runs afterwards. The view model receives this activity, so it can read
 * Stoplist and ExternalReferenceSystemName.
 */
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.External_System;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Import_Export;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность управления типами документов внешней системы
    /// </summary>
    public class ExternalIdentDocTypeManagerActivity : RBasePhaseActivity
    {
        public ExternalIdentDocTypeManagerActivity(IScriptState scriptState)
            : base(scriptState)
        {                        
        }

        /// <summary>
        /// Системное имя внешнего справочника
        /// </summary>
        [ActivityParameter(AlternativeName = "СистемноеИмяВнешнегоСправочника")]
        public StringWrapper ExternalReferenceSystemNameProperty { get; set; }
        public string ExternalReferenceSystemName
        {
            get
            {
                return ExternalReferenceSystemNameProperty.Value;
            }
        }

        /// <summary>
        /// Стоплист
        /// </summary>
        public IStoplist Stoplist { get; private set; }

        public bool IsExternalReferenceSet
        {
            // True when there is exactly one operation document, or when the external reference
            // name parameter was given.
            get { return ScriptState.OperationDocuments.Count == 1 || !ExternalReferenceSystemNameProperty.IsNull; }
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            try
            {
                // если внешний справочник задан, а также найден один объект. ненормальная ситуация
                if(IsExternalReferenceSet && ScriptState.OperationDocuments.Count > 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                if (ScriptState.OperationDocuments.Count == 1)
                {
                    // The primary object ID is read through the draft document interface, and the
                    // stoplist is fetched by that ID.
                    if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID == (long)RObjectStandardTypes.Stoplist)
                        Stoplist = RBusinessObjectFactory.Current.GetObject<IStoplist>(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);
                    else
                        throw new RGeneralException("Не поддерживаемый тип объекта");
                }
            }
            catch (RGeneralException ex)
            {
                // Only RGeneralException is caught here. Any other exception leaves OnStarting
                // before the base call.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Terminate();
            }
            // This runs after Terminate too, so the base start happens on both paths.
            base.OnStarting(activityParameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ExternalIdentDocTypeManagerViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new ExternalIdentDocTypeManagerView();
        }
    }
}
