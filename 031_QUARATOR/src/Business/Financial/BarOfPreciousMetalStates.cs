namespace QUARATOR.Business.Financial
{
    public enum BarOfPreciousMetalStates
    {
        /// <summary>
        /// Only 1 is defined, so 0, the default of the enum, has no name.
        /// </summary>
        Reserved = 1, // Зарезервированы
        // Picked for a deal; its database code is not given in the code
        Pick = -23807
    }
}
