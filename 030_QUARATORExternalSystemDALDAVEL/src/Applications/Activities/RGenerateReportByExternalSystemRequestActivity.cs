/*
 * Hosts the report view for the results of an external-system request in a script step. It pairs
 * RGenerateReportByExternalSystemRequestView with a view model that receives this activity. The
 * class only declares the activity parameters, under the alternative names shown, and creates the
 * view and view model; it reads none of the parameters itself.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using Microsoft.Win32;

    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Core;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.PLSQLEngine;


    /// <summary>
    /// Библиотека просмотра отчетв от включения внешней системы
    /// </summary> 
    public class RGenerateReportByExternalSystemRequestActivity 
        : RBasePhaseActivity
    {
      

        #region Attributes
        
        #endregion Attributes
        #region Constructors

        public RGenerateReportByExternalSystemRequestActivity(IScriptState scriptState)
            : base(scriptState)
        {
            
        }

        #endregion Constructors
        #region Activity parameters


        /// <summary>
        /// Every parameter is an auto-property with no default, so each is null until the script
        /// supplies it, and any reader must allow for that.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимВыбора")]
        public BoolWrapper IsChoiceMode
        {
            get;
            set;
        }
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public StringWrapper ReportParameters
        {
            get;
            set;
        }
  
        /// <summary>
        /// РезультатВыбора has a public setter, so a value can be written back through it as well
        /// as read.
        /// </summary>
        [ActivityParameter(AlternativeName = "РезультатВыбора")]
        public NumberWrapper ResultValueID
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "Автообработка")]
        public BoolWrapper IsAutoLoad
        {
            get;
            set;
        }


        [ActivityParameter(AlternativeName = "ИмяВнешнейСистемы")]
        public StringWrapper ExternalSystemName
        {
            get;
            set;
        }

        /// <summary>
        /// Both procedure names are held here as plain strings, and nothing in this class calls
        /// them.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПроцедураДляФормированияЗапросов")]
        public StringWrapper PLSQLProcedureName
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ПроцедураДляОчисткиРезультатовЗапросов")]
        public StringWrapper PLSQLClearProcedureName
        {
            get;
            set;
        }

        /// <summary>
        /// The refresh type and the refresh ID are separate parameters and are not checked against
        /// each other here.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипОбъектаДляОбновления")]
        public NumberWrapper ObjectTypeIDForRefresh
        {
            get;
            set;
        }
        [ActivityParameter(AlternativeName = "ИДОбъектаДляОбновления")]
        public NumberWrapper ObjectIDForRefresh
        {
            get;
            set;
        }

        #endregion Activity parameters

        #region Protected internal methods


        protected override IView OnGetView()
        {
            // A new view is created on each call.
            return new RGenerateReportByExternalSystemRequestView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity, so the view model can reach the public parameters above.
            return new RGenerateReportByExternalSystemRequestViewModel(this);
        }


        #endregion Protected internal methods

        #region Public properties



        #endregion Public properties

 
    }
}
