using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of a step that works with a natural person.
    /// </summary>
    public class PhysicalPersonViewModel : RBaseEditablePhaseViewModel
    {
        private RBaseClient objPhysicalPerson;

        public PhysicalPersonViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// The natural person. Unless set, it is loaded by the ID and type from the step parameters
        /// (<see cref="IPhysicalPersonActivity"/>); with no ID it stays null.
        /// </summary>
        protected virtual RBaseClient PhysicalPerson
        {
            get
            {
                if (objPhysicalPerson == null)
                {
                    IPhysicalPersonActivity activity = Activity as IPhysicalPersonActivity;
                    if (activity != null && activity.PhysicalPersonId.HasValue)
                    {
                        objPhysicalPerson = RBusinessObjectFactory.Current.GetObject(
                            activity.PhysicalPersonId.Value, activity.PhysicalPersonTypeId.Value) as RBaseClient;
                    }
                }
                return objPhysicalPerson;
            }
            set
            {
                objPhysicalPerson = value;
                RaisePropertyChanged(() => PhysicalPerson);
            }
        }
    }
}
