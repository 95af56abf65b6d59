/*
 * Keeps a list of activities that have been started. It subscribes to each one's Terminated event,
 * so that when an activity ends it is unsubscribed, reported to the callback given to the
 * constructor and removed from the list. Dispose unsubscribes from every activity still in the
 * list.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    internal class RStartedActivites
    {
        List<IActivity> startedActivityes;
        OnActivityTerminated onTerminated;

        public RStartedActivites(OnActivityTerminated onTerminatedDelegate)
        {
            startedActivityes = new List<IActivity>();
            onTerminated = onTerminatedDelegate;
        }

        public void Add(IActivity activity)
        {
            startedActivityes.Add(activity);
            // Adding the same activity twice puts it in the list twice and subscribes twice.
            activity.Terminated += new TerminateEventHandler(activity_Terminated);
        }

        public void Dispose()
        {
            foreach (IActivity a in startedActivityes)
            {
                // Removing with a new delegate works because delegates compare equal when their
                // target and method match.
                a.Terminated -= new TerminateEventHandler(activity_Terminated);
            }
        }

        void activity_Terminated(IActivity sender)
        {
            IActivity a = sender;
            if (a != null)
            {
                a.Terminated -= new TerminateEventHandler(activity_Terminated);
                // The callback runs before the activity leaves the list, and only if a callback
                // was given.
                if (onTerminated != null)
                {
                    onTerminated(a);
                }
                startedActivityes.Remove(a);
            }
        }

        public delegate void OnActivityTerminated(IActivity sender);
    }
}
