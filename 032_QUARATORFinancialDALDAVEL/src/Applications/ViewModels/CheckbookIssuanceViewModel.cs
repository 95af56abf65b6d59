using System;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the checkbook application (Mode 1) and of the checkbook issuance (Mode 2):
    /// the client's source document, the operation document, the application date and the
    /// department that issues the checkbook.
    /// </summary>
    public class CheckbookIssuanceViewModel : RBaseEditablePhaseViewModel
    {
        public CheckbookIssuanceViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// 1 - заявление на выдачу чековой книжки, 2 - выдача чековой книжки
        /// </summary>
        public int Mode { get; set; }

        private DateTime? appDate;
        /// <summary>
        /// Дата заявления
        /// </summary>
        public DateTime? AppDate
        {
            get { return appDate; }
            set
            {
                appDate = value;
                RaisePropertyChanged(() => AppDate);
            }
        }

        public ROperationDocument OperationDocument { get; set; }

        private RClientSourceDoc clientDoc;
        /// <summary>
        /// Исходный документ клиента
        /// </summary>
        public RClientSourceDoc ClientDoc
        {
            get { return clientDoc; }
            set
            {
                clientDoc = value;
                RaisePropertyChanged(() => ClientDoc);
            }
        }

        /// <summary>
        /// Подразделение, выдающее чековую книжку, и его статус
        /// </summary>
        public decimal MemberId { get; set; }
        public long MemberStatusCode { get; set; }

        /// <summary>
        /// Checks that the department keeps a register of treasures, from which the checkbook is
        /// issued; when it has none, records the error and answers false.
        /// </summary>
        public bool RegistersTreasureCheck(decimal memberId, decimal memberStatusCode)
        {
            var states = new RRegistersTreasureStates(memberId, memberStatusCode);
            states.Load();
            if (states.Count > 0)
            {
                return true;
            }
            ScriptState.AddError("ERROR_PARAMS", "У подразделения нет регистра ценностей");
            return false;
        }
    }
}
