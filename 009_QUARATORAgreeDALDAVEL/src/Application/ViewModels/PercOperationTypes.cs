namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Groups of standard schedules the interest and commission selections read
    /// (0 all, 1 debt schedules, 2 commissions, 3 interest).
    /// </summary>
    internal static class PercOperationTypes
    {
        public const int Comission = 2;
        public const int Percent = 3;
    }
}
