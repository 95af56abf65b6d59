/*
 * Runs an interactive phase that shows RWriteFilesToBDView with an RWriteDBFFilesToBDViewModel
 * built on this activity. It takes a numeric load type and a load directory from the script
 * parameters 'ТипЗагрузки' and 'Директория'. Before the phase starts, it replaces a null directory
 * with an empty string.
 */
using System.Windows.Controls;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation.AttachmentOperation;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Configuration.Core.Expertise;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.enums;
using Entity.QUARATORCommon;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    public class RWriteDBFFilesToBDActivity : RBasePhaseActivity
    {
        public RWriteDBFFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Normalising null to empty means the directory Value is never null once the phase has
            // started.
            if (LoadDirectory.IsNull)
                LoadDirectory.Value = string.Empty;
            base.OnStarting(activityParameters);
        }

        protected override IView OnGetView()
        {
            return new RWriteFilesToBDView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWriteDBFFilesToBDViewModel(this);
        }

        #region Свойства
        /// <summary>
        /// LoadType is passed through as given; unlike the directory, it gets no default.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипЗагрузки")]
        public NumberWrapper LoadType { get; set; }

        [ActivityParameter(AlternativeName = "Директория")]
        public StringWrapper LoadDirectory { get; set; }

        #endregion Свойства
    }
}
