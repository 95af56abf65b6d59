using System;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Core.Data;
using QUARATOR.Core.Data.BusinessCommon;
using QUARATOR.Core.Queue.BusinessCommon;
using QUARATOR.Core.Data.Common;
using QUARATOR.Core.Data.Common.Selection;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Money;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ExternalSystem.Common;
using QUARATOR.Business.ExternalSystem.Selection;
using QUARATOR.Business.CardFile;
using QUARATOR.Business;
using QUARATOR.Interfaces.CardFile;

using QUARATOR.CardFile.Applications.Presenters;
using QUARATOR.CardFile.Applications.Activities;

using PelmeTec.QUARATOR.Base.Applications.ViewModels;
using QUARATOR.ExternalSystem.Common;
using QUARATOR.CydalixAPI;
using PelmeTec.QUARATOR.Base.Core;
using QUARATOR.Agree.Repositories;
using QUARATOR.Agree.DALDAVEL;
using QUARATOR.Agree;
using QUARATOR.Data.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Значения определяют какие условия принятия погашения действуют для документа - число сумма или сумма
    /// </summary>
    public enum RDocumentsCountForAcceptInAdvanceGivenOut
    {
        /// <summary>
        /// Необходимо поставить крыжик в чек бокс недостача
        /// </summary>
        UnlimitedCount,

        /// <summary>
        /// Необходимо ровно X документов
        /// </summary>
        ExactlyCount,
    }

    /// <summary>
    /// Значения определяют какие условия принятия погашения действуют для документа - число сумма или сумма
    /// </summary>
    public enum RDocumentsSumForAcceptInAdvanceGivenOut
    {
        /// <summary>
        /// Допустимы остатки на уровне допуска
        /// </summary>
        Range,

        /// <summary>
        /// Необходимо ровно одна сумма
        /// </summary>
        ExactlySumm
    }
}
