using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the export to the UFEBM step: the electronic payment documents of the step's
    /// correspondent account on the operating day, the messages of the chosen document, the next
    /// register number and the date of the last pocket received; a message's file is shown. A document is made not ready, and
    /// the day's documents are made not exported again once that is confirmed.
    /// </summary>
    public class RExportUFEBMViewModel : RBaseEditablePhaseViewModel
    {
        private readonly decimal m_CorrespondentAccountID;
        private readonly DateTime m_OperDayDate;
        private RUFEBMElectronicDocumentCollection m_Documents;
        private RUFEBMElectronicDocument m_SelectedDocument;
        private IUFEBMED m_SelectedESID;
        private decimal m_NextReestrNumber;
        private DateTime? m_LastIncomingPocketDate;
        private bool m_IsConfirmOpen;
        private ICommand m_RefreshCommand;
        private ICommand m_MakeUnreadyCommand;
        private ICommand m_MakeNotExportedCommand;
        private ICommand m_ConfirmMakeNotExportedCommand;
        private ICommand m_CloseConfirmCommand;
        private ICommand m_ShowESIDFileCommand;

        public RExportUFEBMViewModel(IActivity activity)
            : base(activity)
        {
            RExportUFEBMActivity exportActivity = (RExportUFEBMActivity)activity;
            // A missing account is -1, as the other screens of the correspondent account take it.
            m_CorrespondentAccountID = exportActivity.CorrespondentAccountID != null && exportActivity.CorrespondentAccountID.Value.HasValue
                ? exportActivity.CorrespondentAccountID.Value.Value : -1;
            m_OperDayDate = REnvironment.Current.OperDate;
            Title = "Выгрузка в УФЭБМ";
        }

        /// <summary>
        /// Операционный день
        /// </summary>
        public DateTime OperDayDate
        {
            get { return m_OperDayDate; }
        }

        /// <summary>
        /// ЭПД корреспондентского счёта за операционный день
        /// </summary>
        public RUFEBMElectronicDocumentCollection Documents
        {
            get
            {
                if (m_Documents == null)
                {
                    m_Documents = new RUFEBMElectronicDocumentCollection(m_CorrespondentAccountID, m_OperDayDate);
                    m_Documents.Load();
                    ReadNumbers();
                }
                return m_Documents;
            }
        }

        public RUFEBMElectronicDocument SelectedDocument
        {
            get { return m_SelectedDocument; }
            set
            {
                m_SelectedDocument = value;
                RaisePropertyChanged(() => SelectedDocument);
                RaisePropertyChanged(() => SelectedDocumentESIDs);
            }
        }

        /// <summary>
        /// Сообщения выбранного ЭПД
        /// </summary>
        public ChildrenESIDsCollection SelectedDocumentESIDs
        {
            get { return SelectedDocument == null ? null : SelectedDocument.ESIDs; }
        }

        public IUFEBMED SelectedESID
        {
            get { return m_SelectedESID; }
            set
            {
                m_SelectedESID = value;
                RaisePropertyChanged(() => SelectedESID);
            }
        }

        /// <summary>
        /// Номер следующего рейса
        /// </summary>
        public decimal NextReestrNumber
        {
            get { return m_NextReestrNumber; }
        }

        /// <summary>
        /// Дата последнего принятого пакета
        /// </summary>
        public DateTime? LastIncomingPocketDate
        {
            get { return m_LastIncomingPocketDate; }
        }

        /// <summary>
        /// Открыт запрос подтверждения повторной выгрузки
        /// </summary>
        public bool IsConfirmOpen
        {
            get { return m_IsConfirmOpen; }
            set
            {
                m_IsConfirmOpen = value;
                RaisePropertyChanged(() => IsConfirmOpen);
            }
        }

        public ICommand RefreshCommand
        {
            get { return m_RefreshCommand ?? (m_RefreshCommand = new RDelegateCommand(Refresh)); }
        }

        /// <summary>
        /// Перевод выбранного ЭПД в статус «не готов»
        /// </summary>
        public ICommand MakeUnreadyCommand
        {
            get
            {
                return m_MakeUnreadyCommand ?? (m_MakeUnreadyCommand = new RDelegateCommand(
                    () => Execute(new MakeEPDUnreadyAdapter(SelectedDocument.ID)),
                    () => SelectedDocument != null));
            }
        }

        /// <summary>
        /// Asks to confirm that the day's documents are to be exported again.
        /// </summary>
        public ICommand MakeNotExportedCommand
        {
            get { return m_MakeNotExportedCommand ?? (m_MakeNotExportedCommand = new RDelegateCommand(() => IsConfirmOpen = true)); }
        }

        public ICommand ConfirmMakeNotExportedCommand
        {
            get
            {
                return m_ConfirmMakeNotExportedCommand ?? (m_ConfirmMakeNotExportedCommand = new RDelegateCommand(() =>
                {
                    IsConfirmOpen = false;
                    Execute(new MakeNotExportedEPDUOnCurrentOperDayDateAdapter(m_CorrespondentAccountID));
                }));
            }
        }

        public ICommand CloseConfirmCommand
        {
            get { return m_CloseConfirmCommand ?? (m_CloseConfirmCommand = new RDelegateCommand(() => IsConfirmOpen = false)); }
        }

        /// <summary>
        /// Shows the chosen message's file, as the account's other screens show one.
        /// </summary>
        public ICommand ShowESIDFileCommand
        {
            get
            {
                return m_ShowESIDFileCommand ?? (m_ShowESIDFileCommand = new RDelegateCommand(
                    () =>
                    {
                        RNamedNullableValueList parameters = new RNamedNullableValueList();
                        parameters.Add(new RNamedNullableValue("ClobId", new NumberWrapper(SelectedESID.ClobId)));
                        StartChildOperation(TypicalOperationSystemName.ShowClob, null, parameters);
                    },
                    () => SelectedESID != null && SelectedESID.ClobId > 0));
            }
        }

        private void Execute(RExecServiceAdapter adapter)
        {
            try
            {
                adapter.Execute();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            Refresh();
        }

        private void Refresh()
        {
            m_Documents = null;
            SelectedDocument = null;
            RaisePropertyChanged(() => Documents);
        }

        private void ReadNumbers()
        {
            RGetNextReestrNumberAdapter reestr = new RGetNextReestrNumberAdapter(m_CorrespondentAccountID, m_OperDayDate);
            reestr.Execute();
            m_NextReestrNumber = reestr.ReisID;
            RGetUFEBMLastIncomingEPDPocketDateAdapter pocket = new RGetUFEBMLastIncomingEPDPocketDateAdapter(m_CorrespondentAccountID, m_OperDayDate);
            pocket.Execute();
            m_LastIncomingPocketDate = pocket.OpLastMesDate;
            RaisePropertyChanged(() => NextReestrNumber);
            RaisePropertyChanged(() => LastIncomingPocketDate);
        }
    }
}
