using QUARATOR.Common;
using QUARATOR.Business.Bank;
using QUARATOR.BankTopology;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Customer.Topology;

namespace QUARATOR.Business.Agree.LegalAgree
    {
    /// <summary>
    /// Режим проводки по счетам агентских операций
    /// </summary>
    public enum RPaymentModes : uint
        {
        /// <summary>
        /// Не задан
        /// </summary>
        [DisplayString("<Не задано>")]
        NoSet = 0,
        /// <summary>
        /// Единичный (по каждому платежу,транзакции - отдельно)
        /// </summary>
        [DisplayString("Единичный (по каждому платежу,транзакции - отдельно)")]
        Unit = 1,
        /// <summary>
        /// С накоплением, раздельно по видам платежа
        /// </summary>
        [DisplayString("С накоплением, раздельно по видам платежа")]
        Separated = 2,
        /// <summary>
        /// С накоплением, по всем видам платежа
        /// </summary>
        [DisplayString("С накоплением, по всем видам платежа")]
        OnAll = 3
        }
    }
