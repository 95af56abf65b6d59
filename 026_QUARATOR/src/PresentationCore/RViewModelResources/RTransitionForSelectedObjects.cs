namespace QUARATOR.PresentationCore.RViewModelResources
{
    /// <summary>
    /// What a view hands to a context menu command of the selected objects: the menu element that
    /// was chosen (a transition menu item), so that the command runs its transition.
    /// </summary>
    public class RTransitionForSelectedObjects
    {
        public RTransitionForSelectedObjects(object contMenuElement)
        {
            ContMenuElement = contMenuElement;
        }

        /// <summary>
        /// The chosen menu element.
        /// </summary>
        public object ContMenuElement { get; private set; }
    }
}
