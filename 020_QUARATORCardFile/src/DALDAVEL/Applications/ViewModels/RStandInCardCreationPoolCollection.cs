namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Common;

    /// <summary>
    /// Typed collection of batch view models.
    /// </summary>
    public class RStandInCardCreationPoolCollection : RBaseObjectCollection<RStandInCardCreationPool>
    {
    }
}
