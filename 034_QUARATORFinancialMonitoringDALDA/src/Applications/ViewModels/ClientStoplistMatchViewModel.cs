/*
 * Wraps one client-to-stoplist match for data binding, together with the action chosen for it and
 * a flag for whether that action is applied. Most displayed values have no fields of their own and
 * are read through the match object on each get. Replacing the match raises change notifications
 * for those values, and Remark writes straight back into the match.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class ClientStoplistMatchViewModel : ObservableObject
    {
        #region Construction and Initialization

        /// <summary>
        /// The explicit cast requires slm to be an RStoplistMatchExtended at run time, so any other
        /// implementation of the interface throws InvalidCastException here; a null passes the cast
        /// but makes every derived getter throw.
        /// </summary>
        public ClientStoplistMatchViewModel(Boolean bApplyAction, ClientStoplistMatchAction action, IStoplistMatchExtended slm)                                
        {
            ApplyAction = bApplyAction;
            Action = action;
            ClientStoplistMatch = ((RStoplistMatchExtended)slm);
        }
        
        #endregion Construction and Initialization

        #region Public members

        /// <summary>
        /// Action.
        /// </summary>
        public ClientStoplistMatchAction Action
        {
            get { return m_Action; }
            set
            {
                m_Action = value;
                RaisePropertyChanged(() => Action);
            }
        }

        public Boolean ApplyAction
        {
            get { return m_ApplyAction; }
            set
            {
                m_ApplyAction = value;
                RaisePropertyChanged(() => ApplyAction);
            }
        }

        /// <summary>
        /// Announces changes for StoplistID through Remark because those values are read from the
        /// match, and bindings would otherwise keep showing the previous match's data.
        /// </summary>
        public RStoplistMatchExtended ClientStoplistMatch
        {
            get { return m_ClientStoplistMatch; }
            set
            {
                m_ClientStoplistMatch = value;

                RaisePropertyChanged(() => StoplistID);
                RaisePropertyChanged(() => StoplistSubjectNumber);
                RaisePropertyChanged(() => StoplistSubjectName);
                RaisePropertyChanged(() => InclusionDate);
                RaisePropertyChanged(() => Mask);
                RaisePropertyChanged(() => ByDocumentsRange);
                RaisePropertyChanged(() => Coefficient);
                RaisePropertyChanged(() => Remark);
            }
        }

        /// <summary>
        /// Reads through StoplistEntry and its Stoplist on every call, so the match needs both
        /// loaded.
        /// </summary>
        public Decimal StoplistID
        {
            get { return ClientStoplistMatch.StoplistEntry.Stoplist.ID; }
        }

        public Decimal StoplistSubjectNumber
        {
            get { return ClientStoplistMatch.StoplistEntry.Number; }
        }

        public String StoplistSubjectName
        {
            get { return ClientStoplistMatch.StoplistEntry.Names.MainName.Name; }
        }

        public Nullable<DateTime> InclusionDate
        {
            get { return ClientStoplistMatch.StoplistEntry.InclusionDate; }
        }

        public StoplistSearchMaskForRegisteredCientFlags Mask
        {
            // Reinterprets the match's raw mask value as the flags enum, so several flags may be
            // set at once.
            get { return ((StoplistSearchMaskForRegisteredCientFlags)ClientStoplistMatch.Mask); }
        }

        public Boolean ByDocumentsRange
        {
            // Only a stored value of exactly 1 counts as true, so 0 and 2 both give false.
            get { return ClientStoplistMatch.ByDocumentsRange == 1; }
        }

        public Nullable<Single> Coefficient
        {
            get { return ClientStoplistMatch.MatchingCoefficient; }
        }

        public String Remark
        {
            get { return ClientStoplistMatch.Remark; }
            set
            {
                // Writes into the match object itself, so anything holding that same instance sees
                // the new remark.
                ClientStoplistMatch.Remark = value;

                RaisePropertyChanged(() => Remark);
            }
        }

        public Boolean IsInEditMode
        {
            get { return m_bIsInEditMode; }
            set
            {
                m_bIsInEditMode = value;

                RaisePropertyChanged(() => IsInEditMode);
            }
        }

        public Boolean IsCanEditRemark
        {
            // Only matches whose action is Added allow remark editing.
            get { return (Action == ClientStoplistMatchAction.Added); }
        }

        public RObjectStandardTypes ClientType
        {
            get { return ((RObjectStandardTypes)ClientStoplistMatch.Client.TypeID); }
        }

        #endregion Public members

        #region Private members

        private ClientStoplistMatchAction m_Action;

        public Boolean m_ApplyAction;

        private RStoplistMatchExtended m_ClientStoplistMatch;

        private Boolean m_bIsInEditMode;

        #endregion Private members
    }
}
