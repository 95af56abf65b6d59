using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation.Objects;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of <see cref="CorrespondingIdentDocTypesActivity"/>: one checked item for each
    /// of the bank's document types, checked where the type corresponds to the external one. Ok
    /// writes the checked types back to the external type and ends with the Ok result.
    /// </summary>
    public class CorrespondingIdentDocTypesViewModel : RBaseEditablePhaseViewModel
    {
        private readonly List<INaturalIdentDocType> m_DocumentTypes;

        public CorrespondingIdentDocTypesViewModel(IActivity activity)
            : base(activity)
        {
            Title = "Сопоставленные стандартные документы: " + PhaseActivity.SelectedExternalClientIdentDocType.Name;
            m_DocumentTypes = ServiceLocator.Instance.Resolve<IClientIdentDocTypeManager>().ClientIdentDocTypeCollection;
            var corresponding = PhaseActivity.SelectedExternalClientIdentDocType.CorrespondingClientIdentDocTypes;
            Items = m_DocumentTypes
                .Select(type => new CheckedItem(type.Name, !PhaseActivity.IsReadOnly, corresponding.Any(c => c.ID == type.ID), type.ID))
                .ToList();
        }

        private CorrespondingIdentDocTypesActivity PhaseActivity
        {
            get { return Activity as CorrespondingIdentDocTypesActivity; }
        }

        /// <summary>
        /// The bank's document types, checked where they correspond.
        /// </summary>
        public IList<CheckedItem> Items { get; private set; }

        protected override void OnOkCommand()
        {
            if (!PhaseActivity.IsReadOnly)
            {
                var corresponding = PhaseActivity.SelectedExternalClientIdentDocType.CorrespondingClientIdentDocTypes;
                foreach (CheckedItem item in Items)
                {
                    INaturalIdentDocType current = corresponding.FirstOrDefault(c => c.ID == item.ID);
                    if (item.Checked && current == null)
                    {
                        corresponding.Add(m_DocumentTypes.First(type => type.ID == item.ID));
                    }
                    else if (!item.Checked && current != null)
                    {
                        corresponding.Remove(current);
                    }
                }
                SetResult(RActivityResult.Ok);
            }
            base.OnOkCommand();
        }
    }
}
