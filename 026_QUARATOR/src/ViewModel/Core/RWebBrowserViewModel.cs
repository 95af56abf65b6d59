/*
 * View model for the web browser phase. It holds the absolute page address prepared by the
 * activity and raises a change notification whenever the address is replaced.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;

namespace QUARATOR.ViewModel.Core
{
    public class RWebBrowserViewModel : RBasePhaseViewModel
    {
        #region RWebBrowserViewModel Members

        public RWebBrowserViewModel(IActivity activity) :
            base(activity)
        {
        }

        private Uri m_Source;

        public Uri Source 
        { 
            get
            {
                return m_Source;
            }
            set
            {
                m_Source = value;
                // Notifies bindings each time the value is set, even when the Uri is the same.
                RaisePropertyChanged("Source");
            }
        }


        #endregion

    }
}
