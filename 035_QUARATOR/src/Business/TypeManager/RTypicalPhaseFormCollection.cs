using System;
using QUARATOR.Collection;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Forms of a typical phase.
    /// </summary>
    public class RTypicalPhaseFormCollection : ObservableCollectionWithViewFactory<ITypicalPhaseForm>, ITypicalPhaseFormCollection
    {
        /// <summary>
        /// Returns the form with the given ID, or null.
        /// </summary>
        public ITypicalPhaseForm FindByID(decimal id)
        {
            foreach (ITypicalPhaseForm form in this)
            {
                if (form.ID == id)
                    return form;
            }
            return null;
        }

        /// <summary>
        /// Returns the first form with the given name, or null. Case is ignored.
        /// </summary>
        public ITypicalPhaseForm FindByName(string name)
        {
            foreach (ITypicalPhaseForm form in this)
            {
                if (string.Equals(form.Name, name, StringComparison.OrdinalIgnoreCase))
                    return form;
            }
            return null;
        }
    }
}
