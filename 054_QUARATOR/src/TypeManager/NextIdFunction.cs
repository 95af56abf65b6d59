namespace QUARATOR.TypeManager
{
    /// <summary>
    /// One entry of NextIdFunctions.xml: how the next identifier of a type is obtained
    /// (a sequence or a function name), or the error found while reading the entry.
    /// </summary>
    internal class NextIdFunction
    {
        public NextIdFunctionTypes Tup { get; set; }

        public string Function { get; set; }

        public string Error { get; set; }
    }
}
