/*
 * View model behind the progress-bar view. Progress, MaxValue and the two text lines each raise a
 * property-change notification on every set, so the bound view refreshes as code updates them.
 * Subclasses override the empty onStarting hook, which RProgressBarActivity calls once the
 * activity has started.
 */
#region

using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.CoreActivities.ProgressBar
{
    public class RProgressBarModel : RBaseViewModel
    {

        private int progress;

        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                // The notification is raised even when the new value equals the old one.
                RaisePropertyChanged(() => Progress);
            }
        }

        private string text1;

        public string Text1
        {
            get { return text1; }
            set
            {
                text1 = value;
                RaisePropertyChanged(() => Text1);
            }
        }

        private string text2;

        public string Text2
        {
            get { return text2; }
            set
            {
                text2 = value;
                RaisePropertyChanged(() => Text2);
            }
        }

        private int maxValue;

        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        public RProgressBarModel(IActivity activity)
            : base(activity)
        {
            // This is the default window title for every progress-bar model.
            Title = "ProgressBar";
        }

        public virtual void onStarting(){}
    }
}
