namespace QUARATOR.Common
{
    /// <summary>
    /// Предупреждение о том, что были ошибки, описанные в протоколе
    /// </summary>
    internal class RWARN0Warning : RWarning
    {
        /// <summary>
        /// Always code TEXT with a fixed message, so all such warnings are equal to each other and
        /// one set keeps only one.
        /// </summary>
        public RWARN0Warning()
            : base(RError.TEXT, "Были ошибки. Смотри протокол")
        {
        }
    }
}
