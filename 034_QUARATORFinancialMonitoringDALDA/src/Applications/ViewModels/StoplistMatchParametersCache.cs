/*
 * Keeps user-set check marks and remarks for stop-list matches in two static dictionaries shared
 * by the whole process. Entries are keyed by a string built from stop list, member, subject number
 * and mask. The get methods fall back to DefaultMatchCheckState or to the caller's remark when a
 * key is absent, and Init empties both dictionaries.
 */
using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Отметки и примечания, заданные пользователем для найденных совпадений. Модели совпадений
    /// строятся заново при каждом чтении списка, поэтому их состояние хранится здесь по ключу
    /// "стоп-лист^клиент^номер записи^маска".
    /// </summary>
    public static class StoplistMatchParametersCache
    {
        private static readonly Dictionary<string, bool> s_Checks = new Dictionary<string, bool>();
        private static readonly Dictionary<string, string> s_Remarks = new Dictionary<string, string>();

        /// <summary>
        /// Отметка совпадения, для которого в кэше ничего нет
        /// </summary>
        public static bool DefaultMatchCheckState { get; set; }

        /// <summary>
        /// Очищает кэш
        /// </summary>
        public static void Init()
        {
            s_Checks.Clear();
            s_Remarks.Clear();
        }

        public static void setMatchCheck(decimal stoplistID, decimal memberID, decimal stoplistSubjectNumber, decimal mask, bool isChecked)
        {
            // Setting the same key again overwrites the earlier mark.
            s_Checks[Key(stoplistID, memberID, stoplistSubjectNumber, mask)] = isChecked;
        }

        public static void setMatchRemark(decimal stoplistID, decimal memberID, decimal stoplistSubjectNumber, decimal mask, string remark)
        {
            s_Remarks[Key(stoplistID, memberID, stoplistSubjectNumber, mask)] = remark;
        }

        public static bool getMatchCheck(decimal stoplistID, decimal memberID, decimal stoplistSubjectNumber, decimal mask)
        {
            bool isChecked;
            return s_Checks.TryGetValue(Key(stoplistID, memberID, stoplistSubjectNumber, mask), out isChecked) ? isChecked : DefaultMatchCheckState;
        }

        public static string getMatchRemark(decimal stoplistID, decimal memberID, decimal stoplistSubjectNumber, decimal mask, string remark)
        {
            string cached;
            // A remark cached as null is returned as null, overriding the caller's remark.
            return s_Remarks.TryGetValue(Key(stoplistID, memberID, stoplistSubjectNumber, mask), out cached) ? cached : remark;
        }

        private static string Key(decimal stoplistID, decimal memberID, decimal stoplistSubjectNumber, decimal mask)
        {
            // For stop list 12, member 345, subject 7 and mask 3 the key is "12^345^7^3". Decimals
            // keep their scale, so a mask of 3.0 gives a different key ending in "3.0".
            return string.Format("{0}^{1}^{2}^{3}", stoplistID, memberID, stoplistSubjectNumber, mask);
        }
    }
}
