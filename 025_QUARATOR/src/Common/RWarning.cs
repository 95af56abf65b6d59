namespace QUARATOR.Common
{
    /// <summary>
    /// Предупреждение.
    /// </summary>
    public class RWarning : RError
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="sErrorCode">Код ошибки.</param>
        public RWarning(string sErrorCode) : this(sErrorCode, string.Empty) { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="sErrorCode">Код ошибки.</param>
        /// <param name="sErrorParams">Параметры ошибки.</param>
        public RWarning(string sErrorCode, string sErrorParams) : base(sErrorCode, sErrorParams) { }

        #region Новые свойства, специфичные для эклемпляра ошибок
        /// <summary>
        /// A warning still derives from RError, so callers must read this flag rather than test the
        /// type to tell it from an error.
        /// </summary>
        public override bool IsError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True only here; the info message subclass turns it off again.
        /// </summary>
        public override bool IsWarning
        {
            get
            {
                return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Информационное сообщение.
    /// </summary>
    public class RInfoMessage : RWarning
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="sErrorCode">Код ошибки.</param>
        public RInfoMessage(string sErrorCode) : this(sErrorCode, string.Empty) { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="sErrorCode">Код ошибки.</param>
        /// <param name="sErrorParams">Параметры ошибки.</param>
        public RInfoMessage(string sErrorCode, string sErrorParams) : base(sErrorCode, sErrorParams) { }

        #region Новые свойства, специфичные для эклемпляра ошибок
        public override bool IsError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Overrides the inherited true back to false, so an info message sets neither flag yet
        /// still passes a type check for RWarning and RError.
        /// </summary>
        public override bool IsWarning
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
