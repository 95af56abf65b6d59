using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления этапа работы с физическим лицом.
    /// </summary>
    public class PhysicalPersonViewModel : RBaseEditablePhaseViewModel
    {
        private RBaseClient objPhysicalPerson;

        public PhysicalPersonViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Физическое лицо. Если оно не задано, загружается по ИД и типу из параметров этапа
        /// (<see cref="IPhysicalPersonActivity"/>); без ИД остаётся null.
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
