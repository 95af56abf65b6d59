namespace QUARATOR.Payment.DALDAVEL.Activities
{
    /// <summary>
    /// The work regime of a Migom remittance phase, as its WorkRegimeID parameter gives it
    /// </summary>
    public enum WorkRegime
    {
        /// <summary>
        /// Registration of the remittance; the view model of the phase reads 1 as registration too
        /// </summary>
        Registration = 1
    }
}
