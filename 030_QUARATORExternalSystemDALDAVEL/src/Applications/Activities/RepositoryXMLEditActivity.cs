/*
 * Runs an interactive phase that opens RepositoryXMLEditView with a RepositoryXMLEditViewModel
 * built on this activity. Its two flags come from the script parameters 'РежимПросмотра' and
 * 'ДобавитьКопированием'. The activity itself neither defaults nor checks them, so either wrapper
 * may be unset when read.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    public class RepositoryXMLEditActivity : RBasePhaseActivity
    {
        #region Инициализация и финализация

        public RepositoryXMLEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RepositoryXMLEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RepositoryXMLEditViewModel(this);
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Режим просмотра
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public BoolWrapper IsReadOnlyMode { get; set; }

        /// <summary>
        /// Добавить копированием из существующего
        /// </summary>
        [ActivityParameter(AlternativeName = "ДобавитьКопированием")]
        public BoolWrapper IsNewAsCopy { get; set; }

        #endregion
    }
}
