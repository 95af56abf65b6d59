using System.Collections.Generic;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The stop-list of the stop-list editing step: a new one in insert mode, otherwise the one of
    /// the step's ID; saved when the step is confirmed, or deleted in delete mode.
    /// </summary>
    public class StoplistEditViewModel : RBaseEditablePhaseViewModel
    {
        private readonly StoplistEditActivity m_Activity;
        private IStoplist m_Stoplist;

        public StoplistEditViewModel(StoplistEditActivity activity)
            : base(activity)
        {
            m_Activity = activity;
            EditMode = activity.WorkingMode;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
        }

        /// <summary>
        /// Редактируемый стоп-лист
        /// </summary>
        public IStoplist Stoplist
        {
            get
            {
                if (m_Stoplist == null)
                {
                    m_Stoplist = EditMode == ViewModelEditMode.Insert
                        ? new RStoplist { New = true }
                        : RBusinessObjectFactory.Current.GetObject<IStoplist>(m_Activity.StoplistId.Value);
                }
                return m_Stoplist;
            }
        }

        /// <summary>
        /// Разрешено задание диапазонов серий и номеров документов
        /// </summary>
        public bool CanUseDocumentSeriesAndNumberRange
        {
            get { return GetFlag(RStoplistFlags.CanUseDocumentSeriesAndNumberRange); }
            set { SetFlag(RStoplistFlags.CanUseDocumentSeriesAndNumberRange, value); }
        }

        /// <summary>
        /// Наименование субъекта стоп-листа можно не задавать
        /// </summary>
        public bool IsStoplistSubjectNameNonMandatory
        {
            get { return GetFlag(RStoplistFlags.IsStoplistSubjectNameNonMandatory); }
            set { SetFlag(RStoplistFlags.IsStoplistSubjectNameNonMandatory, value); }
        }

        /// <summary>
        /// Сохранять историю изменения записей стоп-листа
        /// </summary>
        public bool IsSaveEntryHistory
        {
            get { return GetFlag(RStoplistFlags.SaveEntryHistory); }
            set { SetFlag(RStoplistFlags.SaveEntryHistory, value); }
        }

        /// <summary>
        /// Уровни реакции на найденную запись при проверке участников операции
        /// </summary>
        public IDictionary<RStoplistOperPhaseRecipientFlags, string> RecipientErrorLevels
        {
            get { return EnumUtility.GetDictionary<RStoplistOperPhaseRecipientFlags>(); }
        }

        /// <summary>
        /// Уровни проверки ранее проверенных клиентов после изменения стоп-листа
        /// </summary>
        public IDictionary<RStoplistCheckClientFlags, string> CheckClientErrorLevels
        {
            get { return EnumUtility.GetDictionary<RStoplistCheckClientFlags>(); }
        }

        private bool GetFlag(RStoplistFlags flag)
        {
            return ((RStoplist)Stoplist).FlagsEnum.BitGet(flag);
        }

        private void SetFlag(RStoplistFlags flag, bool value)
        {
            RStoplist stoplist = (RStoplist)Stoplist;
            stoplist.FlagsEnum = value ? stoplist.FlagsEnum.BitSet(flag) : stoplist.FlagsEnum.BitClear(flag);
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            RObject stoplist = (RObject)Stoplist;
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                stoplist.Delete(provider);
            }
            else
            {
                stoplist.Save(provider);
                if (m_Activity.StoplistIdProperty != null)
                    m_Activity.StoplistId = stoplist.ID;
            }
        }
    }
}
