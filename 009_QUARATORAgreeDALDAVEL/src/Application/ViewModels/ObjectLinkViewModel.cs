/*
 * Loads a business object through the object factory from the activity's ID and type, and looks up
 * its typical link by the activity's link type. It exposes both, plus a read-only flag, to a link
 * form. Saving just saves that object through the given provider.
 */
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    class ObjectLinkViewModel : RBaseEditablePhaseViewModel
    {
        public ObjectLinkViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            base.ConfirmQuestionOnOk = false;

            ObjectLinkActivity act = (ObjectLinkActivity)activity;
            Object = RBusinessObjectFactory.Current.GetObject((decimal)act.ID.Value, (decimal)act.TypeID.Value);
            TypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID((StandardTypicalLink)(int)act.LinkTypeID.Value);
            // A null IsReadOnly on the activity counts as editable.
            IsReadOnly = !act.IsReadOnly.IsNull && act.IsReadOnly.Value.Value;
        }

        public IObject Object { get; set; }
        public ITypicalLink TypicalLink { get; set; }
        public bool IsReadOnly { get; set; }

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            Object.Save(provider);
        }
    }
}
