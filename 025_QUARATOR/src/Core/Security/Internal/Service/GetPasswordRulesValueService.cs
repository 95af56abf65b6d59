/*
 * Calls the procedure SESSION_UTIL.GetPasswordRulesValue, with AutoAddErrorParam set to false, and
 * receives the password rules through output parameters: five integer minimums and a string of
 * forbidden words. The constructor takes nothing. PasswordRules runs Execute and then reads these
 * properties to decide which constraints to build and with which limits.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Security.Internal.Service
{
    [RServiceName("SESSION_UTIL.GetPasswordRulesValue", AutoAddErrorParam = false)]
    internal class GetPasswordRulesValueService : RExecServiceAdapter
    {
        /// <summary>
        /// The fields are zero and null until the call returns. PasswordRules skips a count rule
        /// whose value is zero, and it uses the minimum length only when it is above 4.
        /// </summary>
        int m_nMinLength;
        int m_nMinCountLowerLetter;
        int m_nMinCountUpperLetter;
        int m_nMinCountDigit;
        int m_nMinCountSpecialSymbol;
        string m_sIllegalWords;

        public GetPasswordRulesValueService()
        {
        }


        /// <summary>
        ///     Минимальное количество специальных символов
        /// </summary>
        [RServiceProperty("p_nMinCountSpecialSymbol", Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.DataTypeInt)]
        public int MinCountSpecialSymbol
        {
            // All setters are private, so outside code can only read the values the procedure
            // returned.
            get { return m_nMinCountSpecialSymbol; }
            private set { m_nMinCountSpecialSymbol = value; }
        }
        /// <summary>
        ///     Минимальное количество циыр
        /// </summary>
        [RServiceProperty("p_nMinCountDigit", Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.DataTypeInt)]
        public int MinCountDigit
        {
            get { return m_nMinCountDigit; }
            private set { m_nMinCountDigit = value; }
        }
        /// <summary>
        ///     Минимальная длина
        /// </summary>
        [RServiceProperty("p_nMinLength", Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.DataTypeInt)]
        public int MinLength
        {
            get { return m_nMinLength; }
            private set { m_nMinLength = value; }
        }
        /// <summary>
        ///     Минимальное количество строчных букв
        /// </summary>
        [RServiceProperty("p_nMinCountLowerLetter",Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.DataTypeInt)]
        public int MinCountLowerLetter
        {
            get { return m_nMinCountLowerLetter; }
            private set { m_nMinCountLowerLetter = value; }
        }
        /// <summary>
        ///     Минимальное количество прописных букв
        /// </summary>
        [RServiceProperty("p_nMinCountUpperLetter",Direction=System.Data.ParameterDirection.Output, OutDbType=DbParameterType.DataTypeInt)]
        public int MinCountUpperLetter
        {
            get { return m_nMinCountUpperLetter; }
            private set { m_nMinCountUpperLetter = value; }
        }
        /// <summary>
        ///     Список запрещенных слов
        /// </summary>
        [RServiceProperty("p_sForbidenList",Direction=System.Data.ParameterDirection.Output, OutDbType = DbParameterType.DataTypeString, Size=32000)]
        public string IllegalWords
        {
            // The output parameter allows up to 32000 characters. IllegalWordsPasswordConstraint
            // splits this string on ';' into separate words.
            get { return m_sIllegalWords; }
            private set { m_sIllegalWords = value; }
        }
    }
}
