/*
 * Wraps a stoplist for display, reading its ID, name and last modification date through the
 * wrapped IStoplist on every get. A subclass pairs the stoplist with a status of its content
 * changes. Replacing the stoplist raises notifications for the name and date so that bound views
 * refresh. The subclass orders instances by stoplist ID so that collections of them can be sorted.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class StoplistViewModel : ObservableObject
    {
        #region Construction and Initialization

        public StoplistViewModel(IStoplist stoplist)
        {
            // Assigning through the property rather than the field also raises the name and date
            // notifications.
            Stoplist = stoplist;
        }     

        #endregion Construction and Initialization

        #region Public members

        /// <summary>
        /// Stoplist.
        /// </summary>
        public IStoplist Stoplist
        {
            get { return m_Stoplist; }
            set
            {
                m_Stoplist = value;

                RaisePropertyChanged(() => StoplistName);
                RaisePropertyChanged(() => LastModificationDate);
            }
        }

        public Decimal StoplistID
        {
            // Like the other getters, this dereferences Stoplist, so a null stoplist throws
            // NullReferenceException on read.
            get { return Stoplist.ID; }
        }            

        public String StoplistName
        {
            get { return Stoplist.Name; }
        }

        public DateTime LastModificationDate
        {
            get { return Stoplist.LastModificationDate; }
        }

        #endregion Public members

        #region Private members

        private IStoplist m_Stoplist;

        #endregion Private members
    }

    public class StoplistWithChangesStatusViewModel : StoplistViewModel, IComparable<StoplistWithChangesStatusViewModel>
    {
        #region Construction, Initialization

        public StoplistWithChangesStatusViewModel(StoplistContentsChanges contentChanges, IStoplist stoplist)
            : base(stoplist)
        {
            ContentsChanges = contentChanges;
        }

        #endregion Construction, Initialization

        #region Public members

        /// <summary>
        /// Status of changes.
        /// </summary>
        public StoplistContentsChanges ContentsChanges
        {
            get { return m_ContentsChanges; }
            set
            {
                m_ContentsChanges = value;
                RaisePropertyChanged(() => ContentsChanges);
            }
        }

        #endregion Public members

        #region Private members

        private StoplistContentsChanges m_ContentsChanges;

        #endregion Private members

        #region IComparable<StoplistWithChangesStatusViewModel> members

        /// <summary>
        /// Orders by ascending StoplistID: for IDs 5 and 7 it returns -1, for 7 and 7 it returns 0,
        /// and for 7 and 5 it returns 1. The other instance must not be null, since its ID is read
        /// unconditionally.
        /// </summary>
        public Int32 CompareTo(StoplistWithChangesStatusViewModel other)
        {
            if (this.StoplistID < other.StoplistID)
            {
                return -1;
            }
            else if (this.StoplistID ==  other.StoplistID)
            {
                return 0;
            }

            return 1;
        }

        #endregion IComparable<StoplistWithChangesStatusViewModel> members
    }
}
