using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core.Security;
using QUARATOR.Core;
using QUARATOR.Core.DocBase.Library;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Money;
using QUARATOR.Core.DocBase;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Firm or branch general information.
    /// </summary>
    public interface IFirmAndFilialGeneralInfo
        : IObject
    {
        /// <summary>
        /// InitialProperty of P032
        /// </summary>		
        decimal? MemberId
        {
            get;
            set;
        }


        /// <summary>
        /// InitialProperty of STATUS_FIRM
        /// </summary>		
        RFirmStatus Status
        {
			// Status uses RFirmStatus, whose default value zero is NotBlocked.
			get;
			set;
        }

        /// <summary>
        /// InitialProperty of EN"
        /// </summary>		
        string CardAcceptorEName
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of POST_ID_CODE_PERS
        /// </summary>		
        decimal? JuridicalPersonID
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DATE_REGISTR
        /// </summary>		
        DateTime? RegistrationDate
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of CHANGE_DATE
        /// </summary>		
        DateTime? ChangeDate
        {
            get;
            set;
        }

        /// <summary>
        /// Getter only; limits are edited through the returned object.
        /// </summary>
        IListSpecialLimitsUnAuthOperationFirm ListSpecialLimitsUnAuthOperation
        {
            get;
        }

    }
}
