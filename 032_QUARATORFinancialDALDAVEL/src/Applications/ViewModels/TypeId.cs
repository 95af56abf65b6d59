namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Type identifiers of the objects that the register turnover screens work with; each name
    /// carries its identifier (the registers of a user account are of type 110, those of a
    /// treasurer's workstation of type 100).
    /// </summary>
    public static class TypeId
    {
        public const long T17treasure = 17;
        public const long T100treasurerWorkstation = 100;
        public const long T110userAccount = 110;
        public const long T132department = 132;
        public const long T1068treasureComplexTurnover = 1068;
    }
}
