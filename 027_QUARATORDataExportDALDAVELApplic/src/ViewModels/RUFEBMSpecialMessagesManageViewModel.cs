/*
 * Builds and sends outgoing messages about one EPD, its pocket, or the system, for the operation
 * day of that EPD. The constructor takes the EPD ID from the owning activity, and CurrentEPD and
 * the system message list are then built lazily from it. Boolean flags bound to the screen choose
 * the message group and query kind, and the query-kind setters open or close the matching
 * parameter panel. The Export methods build a new OutcomingESID from those flags and parameters,
 * save it through SaveESID and then start a child operation to send it. Object events of certain
 * type IDs make reloadAll refresh the data and the bindings.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.CoreActivities.BusinessObject;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.Factory;
using QUARATOR.Param;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;
using Microsoft.Win32;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Every field below is reached through a property that raises a change notification, so the
    /// screen binds to the properties, not the fields. The query-kind flags are not cleared when
    /// another one is set, so the Export methods settle overlaps by checking them in a fixed order.
    /// </summary>
    public class RUFEBMSpecialMessagesManageViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// Cached EPD, null until CurrentEPD is first read.
        /// </summary>
        private RUFEBMElectronicDocument m_CurrentEPD;
        /// <summary>
        /// ID of the EPD this screen works on; Decimal.MinusOne when the activity gives none.
        /// </summary>
        private decimal m_EPDID;
        /// <summary>
        /// Message selected on the screen, read by showClob, ExportShowMessageInfo and the context
        /// menu builder.
        /// </summary>
        private IUFEBMED m_CurrentESID;
        /// <summary>
        /// System message list for the EPD's operation day, built and loaded on first read.
        /// </summary>
        private SystemESIDsOnOperDayDateCollection m_SystemESIDsOnDateCollection;

        /// <summary>
        /// Which of the three message groups is chosen: the EPD's own messages, its pocket's, or
        /// system messages.
        /// </summary>
        private bool m_IsEPDMesSelected;
        private bool m_IsPocketMesSelected;
        private bool m_IsSystemMesSelected;

        /// <summary>
        /// Query kinds for a message about the EPD itself; ExportMessageESID checks status, then
        /// copy, then cancel.
        /// </summary>
        private bool m_IsStatusMesQuery;
        private bool m_IsCopyMesQuery;
        private bool m_IsCancelMesQuery;

        /// <summary>
        /// Query kinds for the EPD's pocket; ExportPocketESID reads the cancel and result-control
        /// flags, cancel first.
        /// </summary>
        private bool m_IsStatusPocketQuery;
        private bool m_IsCopyPocketQuery;
        private bool m_IsCancelPocketQuery;
        private bool m_IsResultControlPocketQuery;

        /// <summary>
        /// Query kinds for system messages; ExportSystemESID acts on the first one set, in its own
        /// order.
        /// </summary>
        private bool m_IsExitFormQuery;
        private bool m_IsBackDocExchangeQuery;
        private bool m_IsNSIDataQuery;
        private bool m_IsBASPParticipantsInfoQuery;
        private bool m_IsQueryForAccountExtract;

        /// <summary>
        /// Exit-form query parameters; the decimals back the enum-typed En properties.
        /// </summary>
        private decimal m_ExitFormMakingStatusCode;
        private DateTime m_ExitFormDate;
        private decimal m_ExitFormNumber;
        /// <summary>
        /// Each ...Showed flag controls whether one query's parameter panel is visible.
        /// </summary>
        private bool m_IsExitFormMesParametersShowed;

        /// <summary>
        /// Back-document query parameters: the period goes into AdditionalInfoString and the type
        /// code into TypeCode.
        /// </summary>
        private decimal m_BackDocQueryPeriod;
        private decimal m_BackDocQueryTypeCode;
        private bool m_IsBackDocQueryMesParametersShowed;

        /// <summary>
        /// BASP participants query parameters: the type goes into TypeCode and the other seven into
        /// AdditionalInfoString.
        /// </summary>
        private decimal m_BASPParticipantsInfoQueryType;
        private decimal m_BASPParticipantsInfoQueryTUCode;
        private decimal m_BASPParticipantsInfoQueryParticipation;
        private decimal m_BASPParticipantsInfoQueryMemberType;
        private decimal m_BASPParticipantsInfoQueryOURBIC;
        private decimal m_BASPParticipantsInfoQueryBIC;
        private decimal m_BASPParticipantsInfoQueryRegistrationMode;
        private decimal m_BASPParticipantsInfoQueryStoppageMode;
        private bool m_IsBASPParticipantsInfoQueryMesParametersShowed;

        /// <summary>
        /// Account extract query: the date, a begin and end time, the account and the extract type.
        /// </summary>
        private DateTime m_QueryForAccountExtractAbstractDate;
        private TimeSpan m_QueryForAccountExtractBeginTime;
        private TimeSpan m_QueryForAccountExtractEndTime;
        private decimal m_QueryForAccountExtractAccount;
        private decimal m_QueryForAccountExtractType;
        private bool m_IsQueryForAccountExtractMesParametersShowed;

        /// <summary>
        /// Document export query state: the chosen file's path and bytes, whether the last SaveFile
        /// committed, and the receiver BIK.
        /// </summary>
        private bool m_IsDocExportQueryShowed;
        private bool m_IsDocExportQuery;
        private string m_FileName;
        private byte[] m_FileBody;
        private bool m_IsFileSaved;
        private string m_DocExportQueryReceiverBIK;

        /// <summary>
        /// Liquidity order query: BIC, sum and transaction kind code.
        /// </summary>
        private bool m_IsQueryOrderForManagementOfLiquidity;
        private string m_QueryOrderForManagementOfLiquidityBIC;
        private decimal m_QueryOrderForManagementOfLiquiditySum;
        private decimal m_QueryOrderForManagementOfLiquidityLiquidityTransKind;
        private bool m_IsQueryOrderForManagementOfLiquidityShowed;

        /// <summary>
        /// EPD group query; all five parts are kept as strings and joined as typed.
        /// </summary>
        private bool m_IsQueryForEPDsGroup;
        private string m_QueryForEPDsGroupAccount;
        private string m_QueryForEPDsGroupPayerBIC;
        private string m_QueryForEPDsGroupPayerPersonalAccount;
        private string m_QueryForEPDsGroupSum;
        private string m_QueryForEPDsGroupPayeePersonalAccount;
        private bool m_IsQueryForEPDsGroupShowed;

        /// <summary>
        /// Set through IsQueryForIncome, which forwards its value to one of two other query flags.
        /// </summary>
        private bool m_IsQueryForIncome;

        /// <summary>
        /// The cast below needs the activity to be a RUFEBMSpecialMessagesManageActivity; any other
        /// activity type makes it throw InvalidCastException.
        /// </summary>
        public RUFEBMSpecialMessagesManageViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            RUFEBMSpecialMessagesManageActivity RUFEBMSpecialMessagesManageActivity = (RUFEBMSpecialMessagesManageActivity)(this.Activity);

            // EPDID is a wrapper whose Value is itself nullable, so both levels are checked; a
            // missing ID at either level becomes -1, and CurrentEPD is later built from that
            // value.
            m_EPDID = (RUFEBMSpecialMessagesManageActivity.EPDID == null) || (RUFEBMSpecialMessagesManageActivity.EPDID.Value == null) ? Decimal.MinusOne : RUFEBMSpecialMessagesManageActivity.EPDID.Value.Value;

            this.Title = "Управление сообщениями по ЭПД";

            // Runs after m_EPDID is set, so anything added to Initialize may already rely on the
            // ID.
            this.Initialize();
        }

        /// <summary>
        /// Puts the screen in its starting state with the EPD message group chosen and no query
        /// kind chosen.
        /// </summary>
        private void Initialize()
        {
            this.IsEPDMesSelected = true;
        }

        #region Properties
        /// <summary>
        /// Built from m_EPDID on first read and cached. Assigning null clears the cache, so the
        /// next read builds a fresh object from the same ID. Only the setter raises a change
        /// notification, not the lazy build.
        /// </summary>
        public RUFEBMElectronicDocument CurrentEPD
        {
            get
            {
                if (m_CurrentEPD == null)
                {
                    m_CurrentEPD = new RUFEBMElectronicDocument(m_EPDID);
                }

                return m_CurrentEPD;
            }
            set
            {
                m_CurrentEPD = value;
                RaisePropertyChanged(() => this.CurrentEPD);
            }
        }

        public IUFEBMED CurrentESID
        {
            get
            {
                return m_CurrentESID;
            }
            set
            {
                m_CurrentESID = value;
                RaisePropertyChanged(() => this.CurrentESID);
            }
        }

        /// <summary>
        /// The first read creates CurrentEPD if needed, takes its OperDayDate and loads the list
        /// once. Later reads return the cached list until reloadAll calls Load again or a new list
        /// is assigned.
        /// </summary>
        public SystemESIDsOnOperDayDateCollection SystemESIDsOnDateCollection
        {
            get
            {
                if (m_SystemESIDsOnDateCollection == null)
                {
                    m_SystemESIDsOnDateCollection = new SystemESIDsOnOperDayDateCollection(this.CurrentEPD.OperDayDate);
                    m_SystemESIDsOnDateCollection.Load();
                }

                return m_SystemESIDsOnDateCollection;
            }
            set
            {
                m_SystemESIDsOnDateCollection = value;
                RaisePropertyChanged(() => this.SystemESIDsOnDateCollection);
            }
        }

        /// <summary>
        /// Reads through to the EPD's own message list on every get. The setter ignores its value
        /// and only raises a change notification, which reloadAll uses by assigning the property to
        /// itself.
        /// </summary>
        public ChildrenESIDsCollection CurrentEPDPocketsESIDs
        {
            get
            {
                return this.CurrentEPD.ESIDs;
            }
            set
            {
                RaisePropertyChanged(() => this.CurrentEPDPocketsESIDs);
            }
        }

        /// <summary>
        /// Reads all messages of the EPD's pocket through CurrentEPD.EPDPocket; like
        /// CurrentEPDPocketsESIDs, setting it only refreshes the binding.
        /// </summary>
        public ChildrenESIDsCollection CurrentEPDEPDPocketESIDs
        {
            get
            {
                return this.CurrentEPD.EPDPocket.AllESIDs;
            }
            set
            {
                RaisePropertyChanged(() => this.CurrentEPDEPDPocketESIDs);
            }
        }

        /// <summary>
        /// Set to true by Initialize. Its setter does not change the other two group flags.
        /// </summary>
        public Boolean IsEPDMesSelected
        {
            get
            {
                return m_IsEPDMesSelected;
            }
            set
            {
                m_IsEPDMesSelected = value;
                RaisePropertyChanged(() => this.IsEPDMesSelected);
            }
        }

        public Boolean IsStatusMesQuery
        {
            get
            {
                return m_IsStatusMesQuery;
            }
            set
            {
                m_IsStatusMesQuery = value;
                RaisePropertyChanged(() => this.IsStatusMesQuery);
            }
        }

        public Boolean IsCopyMesQuery
        {
            get
            {
                return m_IsCopyMesQuery;
            }
            set
            {
                m_IsCopyMesQuery = value;
                RaisePropertyChanged(() => this.IsCopyMesQuery);
            }
        }

        public Boolean IsCancelMesQuery
        {
            get
            {
                return m_IsCancelMesQuery;
            }
            set
            {
                m_IsCancelMesQuery = value;
                RaisePropertyChanged(() => this.IsCancelMesQuery);
            }
        }

        public Boolean IsPocketMesSelected
        {
            get
            {
                return m_IsPocketMesSelected;
            }
            set
            {
                m_IsPocketMesSelected = value;
                RaisePropertyChanged(() => this.IsPocketMesSelected);
            }
        }

        public Boolean IsStatusPocketQuery
        {
            get
            {
                return m_IsStatusPocketQuery;
            }
            set
            {
                m_IsStatusPocketQuery = value;
                RaisePropertyChanged(() => this.IsStatusPocketQuery);
            }
        }

        public Boolean IsCopyPocketQuery
        {
            get
            {
                return m_IsCopyPocketQuery;
            }
            set
            {
                m_IsCopyPocketQuery = value;
                RaisePropertyChanged(() => this.IsCopyPocketQuery);
            }
        }

        public Boolean IsCancelPocketQuery
        {
            get
            {
                return m_IsCancelPocketQuery;
            }
            set
            {
                m_IsCancelPocketQuery = value;
                RaisePropertyChanged(() => this.IsCancelPocketQuery);
            }
        }

        public Boolean IsResultControlPocketQuery
        {
            get
            {
                return m_IsResultControlPocketQuery;
            }
            set
            {
                m_IsResultControlPocketQuery = value;
                RaisePropertyChanged(() => this.IsResultControlPocketQuery);
            }
        }

        /// <summary>
        /// Choosing the system group reopens the panel of a query kind chosen earlier. Leaving it
        /// hides all seven panels but keeps the query flags, so coming back restores one panel.
        /// </summary>
        public Boolean IsSystemMesSelected
        {
            get
            {
                return m_IsSystemMesSelected;
            }
            set
            {
                m_IsSystemMesSelected = value;

                // Only the first set flag in this order gets its panel shown. For example, with
                // both IsBackDocExchangeQuery and IsQueryForEPDsGroup true, only the back-document
                // panel opens. IsNSIDataQuery has no panel and is not checked here.
                if (m_IsSystemMesSelected)
                {
                    if (IsExitFormQuery)
                    {
                        IsExitFormMesParametersShowed = true;
                    }
                    else if (IsBackDocExchangeQuery)
                    {
                        IsBackDocQueryMesParametersShowed = true;
                    }
                    else if (IsBASPParticipantsInfoQuery)
                    {
                        IsBASPParticipantsInfoQueryMesParametersShowed = true;
                    }
                    else if (IsQueryForAccountExtract)
                    {
                        IsQueryForAccountExtractMesParametersShowed = true;
                    }
                    else if (IsDocExportQuery)
                    {
                        IsDocExportQueryShowed = true;
                    }
                    else if (IsQueryOrderForManagementOfLiquidity)
                    {
                        IsQueryOrderForManagementOfLiquidityShowed = true;
                    }
                    else if (IsQueryForEPDsGroup)
                    {
                        IsQueryForEPDsGroupShowed = true;
                    }
                }
                else
                {
                    // The query-kind flags keep their values; only the panel flags are cleared.
                    IsExitFormMesParametersShowed = false;
                    IsBackDocQueryMesParametersShowed = false;
                    IsBASPParticipantsInfoQueryMesParametersShowed = false;
                    IsQueryForAccountExtractMesParametersShowed = false;
                    IsDocExportQueryShowed = false;
                    IsQueryOrderForManagementOfLiquidityShowed = false;
                    IsQueryForEPDsGroupShowed = false;
                }

                RaisePropertyChanged(() => this.IsSystemMesSelected);
            }
        }

        /// <summary>
        /// The setters of the seven system query kinds that have a panel each copy their value into
        /// the matching panel flag. So choosing a kind opens its panel and clearing it closes it,
        /// whatever the group flag is.
        /// </summary>
        public Boolean IsExitFormQuery
        {
            get
            {
                return m_IsExitFormQuery;
            }
            set
            {
                m_IsExitFormQuery = value;
                IsExitFormMesParametersShowed = m_IsExitFormQuery;
                RaisePropertyChanged(() => this.IsExitFormQuery);
            }
        }

        public Boolean IsBackDocExchangeQuery
        {
            get
            {
                return m_IsBackDocExchangeQuery;
            }
            set
            {
                m_IsBackDocExchangeQuery = value;
                IsBackDocQueryMesParametersShowed = m_IsBackDocExchangeQuery;
                RaisePropertyChanged(() => this.IsBackDocExchangeQuery);
            }
        }

        /// <summary>
        /// The NSI data query has no parameters, so its setter changes no panel flag.
        /// </summary>
        public Boolean IsNSIDataQuery
        {
            get
            {
                return m_IsNSIDataQuery;
            }
            set
            {
                m_IsNSIDataQuery = value;
                RaisePropertyChanged(() => this.IsNSIDataQuery);
            }
        }

        public Boolean IsBASPParticipantsInfoQuery
        {
            get
            {
                return m_IsBASPParticipantsInfoQuery;
            }
            set
            {
                m_IsBASPParticipantsInfoQuery = value;
                IsBASPParticipantsInfoQueryMesParametersShowed = m_IsBASPParticipantsInfoQuery;
                RaisePropertyChanged(() => this.IsBASPParticipantsInfoQuery);
            }
        }

        public Boolean IsQueryForAccountExtract
        {
            get
            {
                return m_IsQueryForAccountExtract;
            }
            set
            {
                m_IsQueryForAccountExtract = value;
                IsQueryForAccountExtractMesParametersShowed = m_IsQueryForAccountExtract;
                RaisePropertyChanged(() => this.IsQueryForAccountExtract);
            }
        }

        public Boolean IsDocExportQuery
        {
            get
            {
                return m_IsDocExportQuery;
            }
            set
            {
                m_IsDocExportQuery = value;
                IsDocExportQueryShowed = m_IsDocExportQuery;
                RaisePropertyChanged(() => this.IsDocExportQuery);
            }
        }

        public Boolean IsQueryOrderForManagementOfLiquidity
        {
            get
            {
                return m_IsQueryOrderForManagementOfLiquidity;
            }
            set
            {
                m_IsQueryOrderForManagementOfLiquidity = value;
                IsQueryOrderForManagementOfLiquidityShowed = m_IsQueryOrderForManagementOfLiquidity;
                RaisePropertyChanged(() => this.IsQueryOrderForManagementOfLiquidity);
            }
        }

        public Boolean IsQueryForEPDsGroup
        {
            get
            {
                return m_IsQueryForEPDsGroup;
            }
            set
            {
                m_IsQueryForEPDsGroup = value;
                IsQueryForEPDsGroupShowed = m_IsQueryForEPDsGroup;
                RaisePropertyChanged(() => this.IsQueryForEPDsGroup);
            }
        }

        /// <summary>
        /// Forwards the value to IsBackDocExchangeQuery when the department bank counts as in the
        /// capital, otherwise to IsQueryForEPDsGroup, so one switch drives two different message
        /// kinds. The test is made again on each set, and clearing this flag clears whichever flag
        /// that test picks.
        /// </summary>
        public Boolean IsQueryForIncome
        {
            get
            {
                return m_IsQueryForIncome;
            }
            set
            {
                m_IsQueryForIncome = value;
                if (IsDepartmentBankInCapital)
                {
                    IsBackDocExchangeQuery = value;
                }
                else
                {
                    IsQueryForEPDsGroup = value;
                }

                RaisePropertyChanged(() => this.IsQueryForIncome);
            }
        }

        /// <summary>
        /// Computed on every read from the current environment's department bank: true when its
        /// BIK, turned into text, begins with "0445" under an ordinal comparison.
        /// </summary>
        public Boolean IsDepartmentBankInCapital
        {
            get
            {
                return REnvironment.Current.Department.Bank.BIK.ToString().StartsWith("0445", StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Computed from the EPD's current status on every read. reloadAll raises its change
        /// notification, because a status change does not go through any setter here.
        /// </summary>
        public Boolean IsEnabledCancelMesQuery
        {
            get
            {
                return (CurrentEPD.EPDStatus == EPDStatuses.PutToCardFile) || (CurrentEPD.EPDStatus == EPDStatuses.PostponedToAccept);
            }
        }

        /// <summary>
        /// True only when every EPD in the pocket has status PutToCardFile, PostponedToAccept or
        /// Exported. The loop stops at the first EPD with another status, and an empty pocket keeps
        /// the starting true. Example: statuses Exported, PutToCardFile and then any other give
        /// true, true, false, so the result is false.
        /// </summary>
        public Boolean IsEnabledCancelPocketQuery
        {
            get
            {
                Boolean result = true;
                foreach (RUFEBMElectronicDocument epd in CurrentEPD.EPDPocket.EPDs)
                {
                    result = (epd.EPDStatus == EPDStatuses.PutToCardFile) || (epd.EPDStatus == EPDStatuses.PostponedToAccept) || (epd.EPDStatus == EPDStatuses.Exported);
                    if (!result)
                    {
                        break;
                    }
                }
                return result;
            }
        }

        public decimal ExitFormMakingStatusCode
        {
            get
            {
                return m_ExitFormMakingStatusCode;
            }
            set
            {
                m_ExitFormMakingStatusCode = value;
                RaisePropertyChanged(() => this.ExitFormMakingStatusCode);
            }
        }

        /// <summary>
        /// Enum view of ExitFormMakingStatusCode. The decimal is cast to int and then to the enum,
        /// so a fractional part is dropped (3.7 reads as 3), and a value outside the int range
        /// throws OverflowException. Setting it goes through the decimal setter, so both properties
        /// raise change notifications.
        /// </summary>
        public RMakingStatusCodes ExitFormMakingStatusCodeEn
        {
            get
            {
                return (RMakingStatusCodes)((int)this.ExitFormMakingStatusCode);
            }
            set
            {
                this.ExitFormMakingStatusCode = (decimal)((int)value);
                RaisePropertyChanged(() => this.ExitFormMakingStatusCodeEn);
            }
        }

        public DateTime ExitFormDate
        {
            get
            {
                return m_ExitFormDate;
            }
            set
            {
                m_ExitFormDate = value;
                RaisePropertyChanged(() => this.ExitFormDate);
            }
        }

        public decimal ExitFormNumber
        {
            get
            {
                return m_ExitFormNumber;
            }
            set
            {
                m_ExitFormNumber = value;
                RaisePropertyChanged(() => this.ExitFormNumber);
            }
        }

        /// <summary>
        /// Same decimal-to-enum pattern as ExitFormMakingStatusCodeEn. ExportSystemESID writes a
        /// number of 0 as an empty first field.
        /// </summary>
        public RUFEBMExitFormsNumbers ExitFormNumberEn
        {
            get
            {
                return (RUFEBMExitFormsNumbers)((int)this.ExitFormNumber);
            }
            set
            {
                this.ExitFormNumber = (decimal)((int)value);
                RaisePropertyChanged(() => this.ExitFormNumberEn);
            }
        }

        public Boolean IsExitFormMesParametersShowed
        {
            get
            {
                return m_IsExitFormMesParametersShowed;
            }
            set
            {
                m_IsExitFormMesParametersShowed = value;
                RaisePropertyChanged(() => this.IsExitFormMesParametersShowed);
            }
        }

        public decimal BackDocQueryPeriod
        {
            get
            {
                return m_BackDocQueryPeriod;
            }
            set
            {
                m_BackDocQueryPeriod = value;
                RaisePropertyChanged(() => this.BackDocQueryPeriod);
            }
        }

        public decimal BackDocQueryTypeCode
        {
            get
            {
                return m_BackDocQueryTypeCode;
            }
            set
            {
                m_BackDocQueryTypeCode = value;
                RaisePropertyChanged(() => this.BackDocQueryTypeCode);
            }
        }

        /// <summary>
        /// Same decimal-to-enum pattern; ExportSystemESID puts the decimal value into TypeCode.
        /// </summary>
        public REDTypeCodes BackDocQueryTypeCodeEn
        {
            get
            {
                return (REDTypeCodes)((int)this.BackDocQueryTypeCode);
            }
            set
            {
                this.BackDocQueryTypeCode = (decimal)((int)value);
                RaisePropertyChanged(() => this.BackDocQueryTypeCodeEn);
            }
        }

        public Boolean IsBackDocQueryMesParametersShowed
        {
            get
            {
                return m_IsBackDocQueryMesParametersShowed;
            }
            set
            {
                m_IsBackDocQueryMesParametersShowed = value;
                RaisePropertyChanged(() => this.IsBackDocQueryMesParametersShowed);
            }
        }

        public decimal BASPParticipantsInfoQueryType
        {
            get
            {
                return m_BASPParticipantsInfoQueryType;
            }
            set
            {
                m_BASPParticipantsInfoQueryType = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryType);
            }
        }

        /// <summary>
        /// Same pattern; the decimal BASPParticipantsInfoQueryType is the value ExportSystemESID
        /// puts into TypeCode.
        /// </summary>
        public RDictionRequests BASPParticipantsInfoQueryTypeEn
        {
            get
            {
                return (RDictionRequests)((int)this.BASPParticipantsInfoQueryType);
            }
            set
            {
                this.BASPParticipantsInfoQueryType = (decimal)((int)value);
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryTypeEn);
            }
        }

        /// <summary>
        /// ExportSystemESID sends zero here as an empty first field of the BASP message.
        /// </summary>
        public decimal BASPParticipantsInfoQueryTUCode
        {
            get
            {
                return m_BASPParticipantsInfoQueryTUCode;
            }
            set
            {
                m_BASPParticipantsInfoQueryTUCode = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryTUCode);
            }
        }

        public decimal BASPParticipantsInfoQueryParticipation
        {
            get
            {
                return m_BASPParticipantsInfoQueryParticipation;
            }
            set
            {
                m_BASPParticipantsInfoQueryParticipation = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryParticipation);
            }
        }

        /// <summary>
        /// Same decimal-to-enum pattern. Unlike the TU code and the BICs, participation is written
        /// as a number even when it is 0.
        /// </summary>
        public RParticipations BASPParticipantsInfoQueryParticipationEn
        {
            get
            {
                return (RParticipations)((int)this.BASPParticipantsInfoQueryParticipation);
            }
            set
            {
                this.BASPParticipantsInfoQueryParticipation = (decimal)((int)value);
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryParticipationEn);
            }
        }

        public decimal BASPParticipantsInfoQueryMemberType
        {
            get
            {
                return m_BASPParticipantsInfoQueryMemberType;
            }
            set
            {
                m_BASPParticipantsInfoQueryMemberType = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryMemberType);
            }
        }

        public RMemberTypes BASPParticipantsInfoQueryMemberTypeEn
        {
            get
            {
                return (RMemberTypes)((int)this.BASPParticipantsInfoQueryMemberType);
            }
            set
            {
                this.BASPParticipantsInfoQueryMemberType = (decimal)((int)value);
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryMemberTypeEn);
            }
        }

        /// <summary>
        /// Written as the fourth BASP field and left empty when zero; BASPParticipantsInfoQueryBIC
        /// below, the fifth field, follows the same rule.
        /// </summary>
        public decimal BASPParticipantsInfoQueryOURBIC
        {
            get
            {
                return m_BASPParticipantsInfoQueryOURBIC;
            }
            set
            {
                m_BASPParticipantsInfoQueryOURBIC = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryOURBIC);
            }
        }

        public decimal BASPParticipantsInfoQueryBIC
        {
            get
            {
                return m_BASPParticipantsInfoQueryBIC;
            }
            set
            {
                m_BASPParticipantsInfoQueryBIC = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryBIC);
            }
        }

        public decimal BASPParticipantsInfoQueryRegistrationMode
        {
            get
            {
                return m_BASPParticipantsInfoQueryRegistrationMode;
            }
            set
            {
                m_BASPParticipantsInfoQueryRegistrationMode = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryRegistrationMode);
            }
        }

        /// <summary>
        /// Same decimal-to-enum pattern; registration mode is the sixth BASP field and is written
        /// even when 0.
        /// </summary>
        public RRegistrationModes BASPParticipantsInfoQueryRegistrationModeEn
        {
            get
            {
                return (RRegistrationModes)((int)this.BASPParticipantsInfoQueryRegistrationMode);
            }
            set
            {
                this.BASPParticipantsInfoQueryRegistrationMode = (decimal)((int)value);
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryRegistrationModeEn);
            }
        }

        public decimal BASPParticipantsInfoQueryStoppageMode
        {
            get
            {
                return m_BASPParticipantsInfoQueryStoppageMode;
            }
            set
            {
                m_BASPParticipantsInfoQueryStoppageMode = value;
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryStoppageMode);
            }
        }

        /// <summary>
        /// Same pattern; stoppage mode is the last BASP field and is written even when 0.
        /// </summary>
        public RStoppageModes BASPParticipantsInfoQueryStoppageModeEn
        {
            get
            {
                return (RStoppageModes)((int)this.BASPParticipantsInfoQueryStoppageMode);
            }
            set
            {
                this.BASPParticipantsInfoQueryStoppageMode = (decimal)((int)value);
                RaisePropertyChanged(() => this.BASPParticipantsInfoQueryStoppageModeEn);
            }
        }

        public Boolean IsBASPParticipantsInfoQueryMesParametersShowed
        {
            get
            {
                return m_IsBASPParticipantsInfoQueryMesParametersShowed;
            }
            set
            {
                m_IsBASPParticipantsInfoQueryMesParametersShowed = value;
                RaisePropertyChanged(() => this.IsBASPParticipantsInfoQueryMesParametersShowed);
            }
        }

        /// <summary>
        /// The date is sent with DateTime.ToString(), so its text follows the current culture. The
        /// two TimeSpan values use the invariant constant format.
        /// </summary>
        public DateTime QueryForAccountExtractAbstractDate
        {
            get
            {
                return m_QueryForAccountExtractAbstractDate;
            }
            set
            {
                m_QueryForAccountExtractAbstractDate = value;
                RaisePropertyChanged(() => this.QueryForAccountExtractAbstractDate);
            }
        }

        public TimeSpan QueryForAccountExtractBeginTime
        {
            get
            {
                return m_QueryForAccountExtractBeginTime;
            }
            set
            {
                m_QueryForAccountExtractBeginTime = value;
                RaisePropertyChanged(() => this.QueryForAccountExtractBeginTime);
            }
        }

        public TimeSpan QueryForAccountExtractEndTime
        {
            get
            {
                return m_QueryForAccountExtractEndTime;
            }
            set
            {
                m_QueryForAccountExtractEndTime = value;
                RaisePropertyChanged(() => this.QueryForAccountExtractEndTime);
            }
        }

        /// <summary>
        /// Kept as a decimal and written without zero blanking, so 0 is sent as "0".
        /// </summary>
        public decimal QueryForAccountExtractAccount
        {
            get
            {
                return m_QueryForAccountExtractAccount;
            }
            set
            {
                m_QueryForAccountExtractAccount = value;
                RaisePropertyChanged(() => this.QueryForAccountExtractAccount);
            }
        }

        public decimal QueryForAccountExtractType
        {
            get
            {
                return m_QueryForAccountExtractType;
            }
            set
            {
                m_QueryForAccountExtractType = value;
                RaisePropertyChanged(() => this.QueryForAccountExtractType);
            }
        }

        public RUFEBMExtractCodes QueryForAccountExtractTypeEn
        {
            get
            {
                return (RUFEBMExtractCodes)((int)this.QueryForAccountExtractType);
            }
            set
            {
                this.QueryForAccountExtractType = (decimal)((int)value);
                RaisePropertyChanged(() => this.QueryForAccountExtractTypeEn);
            }
        }

        public Boolean IsQueryForAccountExtractMesParametersShowed
        {
            get
            {
                return m_IsQueryForAccountExtractMesParametersShowed;
            }
            set
            {
                m_IsQueryForAccountExtractMesParametersShowed = value;
                RaisePropertyChanged(() => this.IsQueryForAccountExtractMesParametersShowed);
            }
        }

        /// <summary>
        /// Path set by NewDocFromFile. SaveFile reads m_FileName, and NewDocFromFile reads the file
        /// body only when this is not empty.
        /// </summary>
        public string FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
                RaisePropertyChanged(() => this.FileName);
            }
        }

        public string DocExportQueryReceiverBIK
        {
            get
            {
                return m_DocExportQueryReceiverBIK;
            }
            set
            {
                m_DocExportQueryReceiverBIK = value;
                RaisePropertyChanged(() => this.DocExportQueryReceiverBIK);
            }
        }

        public Boolean IsDocExportQueryShowed
        {
            get
            {
                return m_IsDocExportQueryShowed;
            }
            set
            {
                m_IsDocExportQueryShowed = value;
                RaisePropertyChanged(() => this.IsDocExportQueryShowed);
            }
        }

        /// <summary>
        /// Written as the first liquidity field exactly as typed; a null value becomes an empty
        /// field in the concatenation.
        /// </summary>
        public string QueryOrderForManagementOfLiquidityBIC
        {
            get
            {
                return m_QueryOrderForManagementOfLiquidityBIC;
            }
            set
            {
                m_QueryOrderForManagementOfLiquidityBIC = value;
                RaisePropertyChanged(() => this.QueryOrderForManagementOfLiquidityBIC);
            }
        }

        /// <summary>
        /// A sum of 0 is sent as an empty second field.
        /// </summary>
        public decimal QueryOrderForManagementOfLiquiditySum
        {
            get
            {
                return m_QueryOrderForManagementOfLiquiditySum;
            }
            set
            {
                m_QueryOrderForManagementOfLiquiditySum = value;
                RaisePropertyChanged(() => this.QueryOrderForManagementOfLiquiditySum);
            }
        }

        public decimal QueryOrderForManagementOfLiquidityLiquidityTransKind
        {
            get
            {
                return m_QueryOrderForManagementOfLiquidityLiquidityTransKind;
            }
            set
            {
                m_QueryOrderForManagementOfLiquidityLiquidityTransKind = value;
                RaisePropertyChanged(() => this.QueryOrderForManagementOfLiquidityLiquidityTransKind);
            }
        }

        public RUFEBMLiquidityManageCodes QueryOrderForManagementOfLiquidityLiquidityTransKindEn
        {
            get
            {
                return (RUFEBMLiquidityManageCodes)((int)this.QueryOrderForManagementOfLiquidityLiquidityTransKind);
            }
            set
            {
                this.QueryOrderForManagementOfLiquidityLiquidityTransKind = (decimal)((int)value);
                RaisePropertyChanged(() => this.QueryOrderForManagementOfLiquidityLiquidityTransKindEn);
            }
        }

        public Boolean IsQueryOrderForManagementOfLiquidityShowed
        {
            get
            {
                return m_IsQueryOrderForManagementOfLiquidityShowed;
            }
            set
            {
                m_IsQueryOrderForManagementOfLiquidityShowed = value;
                RaisePropertyChanged(() => this.IsQueryOrderForManagementOfLiquidityShowed);
            }
        }

        /// <summary>
        /// The five EPD group strings are joined as typed, without checks, and a null one becomes
        /// an empty field.
        /// </summary>
        public string QueryForEPDsGroupAccount
        {
            get
            {
                return m_QueryForEPDsGroupAccount;
            }
            set
            {
                m_QueryForEPDsGroupAccount = value;
                RaisePropertyChanged(() => this.QueryForEPDsGroupAccount);
            }
        }

        public string QueryForEPDsGroupPayerBIC
        {
            get
            {
                return m_QueryForEPDsGroupPayerBIC;
            }
            set
            {
                m_QueryForEPDsGroupPayerBIC = value;
                RaisePropertyChanged(() => this.QueryForEPDsGroupPayerBIC);
            }
        }

        public string QueryForEPDsGroupPayerPersonalAccount
        {
            get
            {
                return m_QueryForEPDsGroupPayerPersonalAccount;
            }
            set
            {
                m_QueryForEPDsGroupPayerPersonalAccount = value;
                RaisePropertyChanged(() => this.QueryForEPDsGroupPayerPersonalAccount);
            }
        }

        public string QueryForEPDsGroupSum
        {
            get
            {
                return m_QueryForEPDsGroupSum;
            }
            set
            {
                m_QueryForEPDsGroupSum = value;
                RaisePropertyChanged(() => this.QueryForEPDsGroupSum);
            }
        }

        public string QueryForEPDsGroupPayeePersonalAccount
        {
            get
            {
                return m_QueryForEPDsGroupPayeePersonalAccount;
            }
            set
            {
                m_QueryForEPDsGroupPayeePersonalAccount = value;
                RaisePropertyChanged(() => this.QueryForEPDsGroupPayeePersonalAccount);
            }
        }

        public Boolean IsQueryForEPDsGroupShowed
        {
            get
            {
                return m_IsQueryForEPDsGroupShowed;
            }
            set
            {
                m_IsQueryForEPDsGroupShowed = value;
                RaisePropertyChanged(() => this.IsQueryForEPDsGroupShowed);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command getter returns a new RDelegateCommand wrapping the matching private method,
        /// so two reads give two distinct command objects.
        /// </summary>
        public ICommand ShowClobCommand
        {
            get
            {
                return new RDelegateCommand(() => this.showClob());
            }
        }

        /// <summary>
        /// Closes the screen through the base class's OnCloseCommand.
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() => OnCloseCommand());
            }
        }

        /// <summary>
        /// Sends the system query chosen by the query-kind flags.
        /// </summary>
        public ICommand ExportSystemESIDCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ExportSystemESID());
            }
        }

        /// <summary>
        /// Sends the chosen pocket query for the EPD's pocket.
        /// </summary>
        public ICommand ExportPocketESIDCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ExportPocketESID());
            }
        }

        /// <summary>
        /// Sends the chosen query about the EPD itself.
        /// </summary>
        public ICommand ExportMessageESIDCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ExportMessageESID());
            }
        }

        /// <summary>
        /// Hides every parameter panel; the method covers all seven, not only the exit form.
        /// </summary>
        public ICommand CloseExitFormFormCommand
        {
            get
            {
                return new RDelegateCommand(() => this.CloseExitFormForm());
            }
        }

        /// <summary>
        /// Bound to the context menu item that non-input messages get.
        /// </summary>
        public ICommand ExportShowMessageInfoCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ExportShowMessageInfo());
            }
        }

        /// <summary>
        /// Lets the user pick the file for a document export query.
        /// </summary>
        public ICommand NewDocFromFileCommand
        {
            get
            {
                return new RDelegateCommand(() => this.NewDocFromFile());
            }
        }

        /// <summary>
        /// Re-announces the visible panels; see MovePopupsByShowFlagManipulation.
        /// </summary>
        public ICommand MovePopupsByShowFlagManipulationCommand
        {
            get
            {
                return new RDelegateCommand(() => this.MovePopupsByShowFlagManipulation());
            }
        }

        /// <summary>
        /// Refreshes on demand everything an object event would refresh.
        /// </summary>
        public ICommand ReloadAllCommand
        {
            get
            {
                return new RDelegateCommand(() => this.reloadAll());
            }
        }
        #endregion

        #region OperationsButtons

        /// <summary>
        /// Opens the text of the selected message in a child ShowClob operation, and does nothing
        /// when no message is selected. A ClobId of zero or less is not passed, so the child then
        /// gets a null parameter list. Errors are shown to the user, not rethrown.
        /// </summary>
        private void showClob()
        {
            if (this.CurrentESID != null)
            {
                try
                {
                    RNamedNullableValueList RNamedNullableValueList = null;
                    if (this.CurrentESID.ClobId > 0)
                    {
                        RNamedNullableValueList = new RNamedNullableValueList();
                        RNamedNullableValueList.Add(new RNamedNullableValue("ClobId", new NumberWrapper(this.CurrentESID.ClobId)));
                    }
                    this.StartChildOperation(TypicalOperationSystemName.ShowClob, null, RNamedNullableValueList);
                }
                catch (RGeneralException exc)
                {
                    ShowErrors(exc.ErrorCollection);
                }
                catch (Exception exc)
                {
                    // Other exceptions are wrapped with their full ToString text, stack trace
                    // included, for display.
                    ShowErrors((new RGeneralException(exc.ToString())).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Builds one system message of TypeID 10053 from the first query kind set, checked in the
        /// order exit form, back document, EPD group, NSI, BASP, account extract, document export,
        /// liquidity. It then saves the message and sends it without a pocket. Multi-part
        /// parameters go into AdditionalInfoString separated by '^'.
        /// </summary>
        private void ExportSystemESID()
        {
            OutcomingESID OutcomingESID = new OutcomingESID();
            OutcomingESID.New = true;
            OutcomingESID.TypeID = 10053;

            if (this.IsExitFormQuery)
            {
                OutcomingESID.TypeCode = ExitFormMakingStatusCode;
                // A number of 0 leaves the first field empty. Example: number 5 gives "5^"
                // followed by the date text, and number 0 gives "^" followed by the date.
                OutcomingESID.AdditionalInfoString = (ExitFormNumber == 0 ? "" : ExitFormNumber.ToString()) + '^' + ExitFormDate.ToString();
                OutcomingESID.MessageTypeNumber = 218;
            }
            else if (this.IsBackDocExchangeQuery)
            {
                OutcomingESID.TypeCode = BackDocQueryTypeCode;
                // Only the period goes into AdditionalInfoString, left empty when 0.
                OutcomingESID.AdditionalInfoString = (BackDocQueryPeriod == 0 ? "" : BackDocQueryPeriod.ToString());
                OutcomingESID.MessageTypeNumber = 220;
            }
            else if (this.IsQueryForEPDsGroup)
            {
                // Fixed TypeCode 12; five fields in the order account, payer BIC, payer personal
                // account, sum, payee personal account.
                OutcomingESID.TypeCode = 12;
                OutcomingESID.AdditionalInfoString = QueryForEPDsGroupAccount + '^' + QueryForEPDsGroupPayerBIC + '^' + QueryForEPDsGroupPayerPersonalAccount + '^' + QueryForEPDsGroupSum + '^' + QueryForEPDsGroupPayeePersonalAccount;
                OutcomingESID.MessageTypeNumber = 203;
            }
            else if (this.IsNSIDataQuery)
            {
                // Only the message type number is set; TypeCode and AdditionalInfoString keep the
                // values a new OutcomingESID starts with.
                OutcomingESID.MessageTypeNumber = 230;
            }
            else if (this.IsBASPParticipantsInfoQuery)
            {
                OutcomingESID.TypeCode = BASPParticipantsInfoQueryType;
                // Seven '^'-separated fields: TU code, participation, member type, our BIC, BIC,
                // registration mode, stoppage mode. Only the TU code and the two BICs are blanked
                // when zero. Example: TU code 0, participation 1 and all others 0 give
                // "^1^0^^^0^0".
                OutcomingESID.AdditionalInfoString = (BASPParticipantsInfoQueryTUCode == 0 ? "" : BASPParticipantsInfoQueryTUCode.ToString()) + '^' + BASPParticipantsInfoQueryParticipation + '^' + BASPParticipantsInfoQueryMemberType + '^' + (BASPParticipantsInfoQueryOURBIC == 0 ? "" : BASPParticipantsInfoQueryOURBIC.ToString()) + '^' + (BASPParticipantsInfoQueryBIC == 0 ? "" : BASPParticipantsInfoQueryBIC.ToString()) + '^' + BASPParticipantsInfoQueryRegistrationMode + '^' + BASPParticipantsInfoQueryStoppageMode;
                OutcomingESID.MessageTypeNumber = 373;
            }
            else if (this.IsQueryForAccountExtract)
            {
                OutcomingESID.TypeCode = QueryForAccountExtractType;
                // Four fields: date, begin time, end time and account; none is blanked when zero.
                OutcomingESID.AdditionalInfoString = QueryForAccountExtractAbstractDate.ToString() + '^' + QueryForAccountExtractBeginTime.ToString() + '^' + QueryForAccountExtractEndTime.ToString() + '^' + QueryForAccountExtractAccount.ToString();
                OutcomingESID.MessageTypeNumber = 210;
            }
            else if (this.IsDocExportQuery)
            {
                // SaveFile runs before the message is built, and the saved file's ID becomes the
                // TypeCode. If that save fails, the errors are shown and no message is saved or sent.
                OutcomingESID.TypeCode = SaveFile();
                if (!m_IsFileSaved)
                {
                    return;
                }
                OutcomingESID.MessageTypeNumber = 501;
                // DocExportQueryReceiverBIK is set only from the screen, which sends the document
                // once it and the file are given.
                OutcomingESID.AdditionalInfoString = DocExportQueryReceiverBIK.ToString();
            }
            else if (this.IsQueryOrderForManagementOfLiquidity)
            {
                // TypeCode is the transaction kind; AdditionalInfoString holds the BIC and the
                // sum, with the sum left empty when 0.
                OutcomingESID.TypeCode = QueryOrderForManagementOfLiquidityLiquidityTransKind;
                OutcomingESID.AdditionalInfoString = QueryOrderForManagementOfLiquidityBIC + '^' + (QueryOrderForManagementOfLiquiditySum == 0 ? "" : QueryOrderForManagementOfLiquiditySum.ToString());
                OutcomingESID.MessageTypeNumber = 301;
            }

            // Ties the message to the current operation's script state.
            OutcomingESID.OperationID = this.ScriptState.OPID;

            // SaveESID reports failures itself and returns normally, so control reaches the send
            // step either way.
            SaveESID(OutcomingESID);

            // System and info messages go through the ClobMessageNoPackageExchange child
            // operation, not SaveAndSendESID.
            exportESIDWithoutPocketESID();
        }

        /// <summary>
        /// Builds a pocket message of TypeID 10051. Cancel is checked before result control: cancel
        /// gives TypeCode 1 with message type 204, and result control gives TypeCode 3 with 202.
        /// </summary>
        private void ExportPocketESID()
        {
            OutcomingESID OutcomingESID = new OutcomingESID();
            OutcomingESID.New = true;
            OutcomingESID.TypeID = 10051;

            if (this.IsCancelPocketQuery)
            {
                OutcomingESID.TypeCode = 1;
                OutcomingESID.MessageTypeNumber = 204;
            }
            else if (this.IsResultControlPocketQuery)
            {
                OutcomingESID.TypeCode = 3;
                OutcomingESID.MessageTypeNumber = 202;
            }

            // The pocket's EDNumber identifies the target pocket.
            OutcomingESID.AdditionalInfoString = CurrentEPD.EPDPocket.EDNumber.ToString();
            OutcomingESID.OperationID = this.ScriptState.OPID;

            SaveESID(OutcomingESID);

            // Pocket and EPD messages are sent through the SaveAndSendESID child operation.
            exportESID();
        }

        /// <summary>
        /// Builds a message about the EPD itself, TypeID 10051, checking status, then copy, then
        /// cancel. Status gives TypeCode 1 and copy gives TypeCode 2, both with message type 202;
        /// cancel gives TypeCode 0 with 204.
        /// </summary>
        private void ExportMessageESID()
        {
            OutcomingESID OutcomingESID = new OutcomingESID();
            OutcomingESID.New = true;
            OutcomingESID.TypeID = 10051;
            if (this.IsStatusMesQuery)
            {
                OutcomingESID.TypeCode = 1;
                OutcomingESID.MessageTypeNumber = 202;
            }
            else if (this.IsCopyMesQuery)
            {
                OutcomingESID.TypeCode = 2;
                OutcomingESID.MessageTypeNumber = 202;
            }
            else if (this.IsCancelMesQuery)
            {
                OutcomingESID.TypeCode = 0;
                OutcomingESID.MessageTypeNumber = 204;
            }

            // The EPD number is already text and goes in as it is.
            OutcomingESID.AdditionalInfoString = this.CurrentEPD.EPDNumber;
            OutcomingESID.OperationID = this.ScriptState.OPID;

            SaveESID(OutcomingESID);

            exportESID();
        }

        /// <summary>
        /// Requests information about the message picked in the context menu, so CurrentESID must
        /// be set. AdditionalInfoString joins that message's EDNumber and the operation day of
        /// CurrentEPD, not of the selected message, with '^'.
        /// </summary>
        private void ExportShowMessageInfo()
        {
            OutcomingESID OutcomingESID = new OutcomingESID();
            OutcomingESID.New = true;
            OutcomingESID.TypeID = 10051;
            OutcomingESID.MessageTypeNumber = 240;
            OutcomingESID.AdditionalInfoString = this.CurrentESID.EDNumber.ToString() + '^' + CurrentEPD.OperDayDate.ToString();
            OutcomingESID.OperationID = this.ScriptState.OPID;

            SaveESID(OutcomingESID);

            exportESIDWithoutPocketESID();
        }

        /// <summary>
        /// Saves one message in its own transaction, using a provider from the environment's save
        /// provider pool. On any exception the transaction is rolled back and the errors are shown.
        /// Nothing is rethrown, so callers carry on whether or not the save committed.
        /// </summary>
        private void SaveESID(RBaseED esid)
        {
            IRSaveProvider SaveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                SaveProvider.BeginTransaction(this.ScriptState);

                esid.Save(SaveProvider);

                SaveProvider.Commit();
            }
            catch (RGeneralException ex)
            {
                SaveProvider.Rollback();
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                SaveProvider.Rollback();
                // Other exceptions are wrapped with an empty message and the original as inner
                // exception, so ShowErrors gets an RGeneralException error collection.
                RGeneralException exc = new RGeneralException(String.Empty, ex);
                ShowErrors(exc.ErrorCollection);
            }
        }

        /// <summary>
        /// Starts the SaveAndSendESID child operation with no parameters, after SaveESID has stored
        /// the message. A failure to start is shown, not thrown.
        /// </summary>
        private void exportESID()
        {
            try
            {
                this.StartChildOperation(TypicalOperationSystemName.SaveAndSendESID, null, null);
            }
            catch (RGeneralException exc)
            {
                ShowErrors(exc.ErrorCollection);
            }
            catch (Exception exc)
            {
                ShowErrors((new RGeneralException(exc.ToString())).ErrorCollection);
            }
        }

        /// <summary>
        /// Same as exportESID, but starts ClobMessageNoPackageExchange, which system and info
        /// messages use.
        /// </summary>
        private void exportESIDWithoutPocketESID()
        {
            try
            {
                this.StartChildOperation(TypicalOperationSystemName.ClobMessageNoPackageExchange, null, null);
            }
            catch (RGeneralException exc)
            {
                ShowErrors(exc.ErrorCollection);
            }
            catch (Exception exc)
            {
                ShowErrors((new RGeneralException(exc.ToString())).ErrorCollection);
            }
        }

        /// <summary>
        /// Asks the user for a file and keeps its path and full contents in memory for SaveFile. If
        /// the dialog is cancelled, both stay as they were.
        /// </summary>
        private void NewDocFromFile()
        {
            // The working directory is saved here and restored below, whatever the dialog leaves
            // it as.
            string dir = System.Environment.CurrentDirectory;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Выберите документ для отправки";

            // ShowDialog returns a nullable bool, and .Value is false when the user cancels.
            if (ofd.ShowDialog().Value)
            {
                FileName = ofd.FileName;

                if (!m_FileName.Equals(""))
                {
                    // The whole file is read into memory in one call.
                    m_FileBody = System.IO.File.ReadAllBytes(FileName);
                }
            }
            
            System.Environment.CurrentDirectory = dir;
        }

        /// <summary>
        /// Saves the chosen file as a file object of TypeID 128 owned by the current bank
        /// operation, in its own transaction. It returns the object's ID for ExportSystemESID to
        /// use as TypeCode. m_IsFileSaved is cleared before the save and set only after Commit, so
        /// the caller checks it, not the ID.
        /// </summary>
        private decimal SaveFile()
        {
            RFileObject objFileType = new RFileObject();
            objFileType.New = true;

            // LoadFile is given the stored path, and FileBodyBytes is then set to the bytes
            // NewDocFromFile read.
            objFileType.LoadFile(m_FileName);
            objFileType.FileBodyBytes = m_FileBody;

            // The as cast leaves the owner null when the script state's bank operation is not an
            // RBankOperation.
            objFileType.CurrentOwner = this.ScriptState.BankOperation as RBankOperation;
            objFileType.TypeID = 128;
            // The name is the full path the dialog returned.
            objFileType.Name = m_FileName;
            objFileType.DataCoding = RFileObject.RFileDataCoding.Plaine;

            IRSaveProvider SaveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            m_IsFileSaved = false;
            try
            {
                SaveProvider.BeginTransaction(this.ScriptState);
                objFileType.Save(SaveProvider);
                SaveProvider.Commit();
                m_IsFileSaved = true;
            }
            catch (RGeneralException ex)
            {
                SaveProvider.Rollback();
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                SaveProvider.Rollback();
                RGeneralException exc = new RGeneralException(String.Empty, ex);
                ShowErrors(exc.ErrorCollection);
            }

            // Returned even when the save failed; ExportSystemESID checks m_IsFileSaved first.
            return objFileType.ID;
        }
        #endregion OperationsButtons

        /// <summary>
        /// Reloads the EPD, the system message list, the EPD's message pockets and the pocket's
        /// children, then raises change notifications so bindings reread them. The self-assignments
        /// work because those setters only notify. The two IsEnabled properties are computed, so
        /// they are announced here explicitly.
        /// </summary>
        private void reloadAll()
        {
            // If the EPD was not built yet, the getter first builds it from m_EPDID and then it is
            // loaded.
            this.CurrentEPD.Load();
            // If the list was not built yet, the getter loads it and this line loads it a second
            // time.
            this.SystemESIDsOnDateCollection.Load();
            this.CurrentEPD.EPDESIDPockets.Load();
            this.CurrentEPD.EPDPocket.ChildrenPockets.Load();
            this.CurrentEPDEPDPocketESIDs = this.CurrentEPDEPDPocketESIDs;
            this.CurrentEPDPocketsESIDs = this.CurrentEPDPocketsESIDs;

            RaisePropertyChanged(() => this.IsEnabledCancelMesQuery);
            RaisePropertyChanged(() => this.IsEnabledCancelPocketQuery);
        }

        /// <summary>
        /// Refreshes the whole screen when an object of one of five type IDs is created, deleted or
        /// modified; other events are ignored. 10051, which is in the list, is also the TypeID this
        /// class gives pocket, EPD and info messages, while 10053, used by ExportSystemESID, is not
        /// in it.
        /// </summary>
        protected override void ContextMenuOnEvent(IEvent e)
        {
            if (e.EventType == REventType.New || e.EventType == REventType.Delete || e.EventType == REventType.ObjectModified)
            {
                if
                    ((decimal)e.ObjectTypeID == 10050 || (decimal)e.ObjectTypeID == 10052 ||
                     (decimal)e.ObjectTypeID == 10048 || (decimal)e.ObjectTypeID == 10047 ||
                     (decimal)e.ObjectTypeID == 10051)
                {
                    this.reloadAll();
                }
            }
        }

        /// <summary>
        /// The query-kind flags keep their values, so choosing the system group again reopens a
        /// panel.
        /// </summary>
        private void CloseExitFormForm()
        {
            IsExitFormMesParametersShowed = false;
            IsBASPParticipantsInfoQueryMesParametersShowed = false;
            IsBackDocQueryMesParametersShowed = false;
            IsQueryForAccountExtractMesParametersShowed = false;
            IsDocExportQueryShowed = false;
            IsQueryOrderForManagementOfLiquidityShowed = false;
            IsQueryForEPDsGroupShowed = false;
        }

        /// <summary>
        /// Replaces the base class's transition items with message-specific ones, chosen by whether
        /// the selected message is an input message. The cast needs CurrentESID to be an RBaseED.
        /// Both branches offer the message text, and non-input messages also get the information
        /// request.
        /// </summary>
        protected override System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
        {
            System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> ObservableCollection = base.GetBusinessObjectTransitionsContextMenuItems();

            ObservableCollection.Clear();

            if ((this.CurrentESID as RBaseED).IsInputMessage)
            {
                // Показать сообщение 
                RBaseVisualViewModelTreeItem RBaseVisualViewModelTreeItem = new RBaseVisualViewModelTreeItem();
                RBaseVisualViewModelTreeItem.Header = "Показать текст сообщения";
                RBaseVisualViewModelTreeItem.ItemCommand = ShowClobCommand;
                ObservableCollection.Add(RBaseVisualViewModelTreeItem);
            }
            else
            {
                // Показать сообщение 
                RBaseVisualViewModelTreeItem RBaseVisualViewModelTreeItem = new RBaseVisualViewModelTreeItem();
                RBaseVisualViewModelTreeItem.Header = "Показать текст сообщения";
                RBaseVisualViewModelTreeItem.ItemCommand = ShowClobCommand;
                ObservableCollection.Add(RBaseVisualViewModelTreeItem);
                // Показать информацию о сообщении 
                RBaseVisualViewModelTreeItem RBaseVisualViewModelTreeItem1 = new RBaseVisualViewModelTreeItem();
                RBaseVisualViewModelTreeItem1.Header = "Информация о электронном сообщении";
                RBaseVisualViewModelTreeItem1.ItemCommand = ExportShowMessageInfoCommand;
                ObservableCollection.Add(RBaseVisualViewModelTreeItem1);
            }
            
            return ObservableCollection;
        }

        /// <summary>
        /// For each panel that is showing, sets its flag to false and back to true, which raises
        /// two change notifications. Hidden panels are left alone. Bound elements see a close and a
        /// reopen, and the visible state is the same at the end.
        /// </summary>
        private void MovePopupsByShowFlagManipulation()
        {
            if (IsExitFormMesParametersShowed)
            {
                IsExitFormMesParametersShowed = false;
                IsExitFormMesParametersShowed = true;
            }

            if (IsBackDocQueryMesParametersShowed)
            {
                IsBackDocQueryMesParametersShowed = false;
                IsBackDocQueryMesParametersShowed = true;
            }

            if (IsBASPParticipantsInfoQueryMesParametersShowed)
            {
                IsBASPParticipantsInfoQueryMesParametersShowed = false;
                IsBASPParticipantsInfoQueryMesParametersShowed = true;
            }

            if (IsQueryForAccountExtractMesParametersShowed)
            {
                IsQueryForAccountExtractMesParametersShowed = false;
                IsQueryForAccountExtractMesParametersShowed = true;
            }

            if (IsDocExportQueryShowed)
            {
                IsDocExportQueryShowed = false;
                IsDocExportQueryShowed = true;
            }

            if (IsQueryOrderForManagementOfLiquidityShowed)
            {
                IsQueryOrderForManagementOfLiquidityShowed = false;
                IsQueryOrderForManagementOfLiquidityShowed = true;
            }

            if (IsQueryForEPDsGroupShowed)
            {
                IsQueryForEPDsGroupShowed = false;
                IsQueryForEPDsGroupShowed = true;
            }
        }
    }
}
