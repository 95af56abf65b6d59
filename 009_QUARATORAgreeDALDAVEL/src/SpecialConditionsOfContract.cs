/*
 * Special contract conditions: a plain contract for residents (0) or non-residents (1), or a
 * special bank account of a lettered type. For those accounts, the display label names both the
 * type and its account code.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public enum SpecialConditionsOfContract
    {
        [DisplayString("договор для резидентов")]
        Residents = 0,
        [DisplayString("договор для НЕ резидентов")]
        NonResidents = 1,
        /// <summary>
        /// Member names embed the account type letter, and Ф is Cyrillic, so code that names these
        /// members must use the same characters.
        /// </summary>
        [DisplayString("Специальный банковский счет типа \"Ф\" для резидентов (код счета 11)")]
        SpecialBankAccountOfTheType_Ф_forResidents_account_code_11 = 2,
        [DisplayString("Специальный банковский счет типа \"С\" для нерезидентов (код счета 14)")]
        SpecialBankAccountOfTheType_C_forNonResidents_account_code_14 = 3,
        [DisplayString("Специальный банковский счет типа \"А\" для нерезидентов (код счета 15)")]
        SpecialBankAccountOfTheType_А_forNonResidents_account_code_15 = 4,
        [DisplayString("Специальный банковский счет типа \"О\" для нерезидентов (код счета 16)")]
        SpecialBankAccountOfTheType_О_forNonResidents_account_code_16 = 5,
        [DisplayString("Специальный банковский счет типа \"В1\" для нерезидентов (код счета 17)")]
        SpecialBankAccountOfTheType_В1_forNonResidents_account_code_17 = 6,
        [DisplayString("Специальный банковский счет типа \"В2\" для нерезидентов (код счета 18)")]
        SpecialBankAccountOfTheType_В2_forNonResidents_account_code_18 = 7,
        /// <summary>
        /// Member values are not account codes: code 11 is value 2, and codes 12 and 13 are values
        /// 8 and 9, after codes 14 to 18 at values 3 to 7.
        /// </summary>
        [DisplayString("Специальный банковский счет типа \"Р1\" для резидентов (код счета 12)")]
        SpecialBankAccountOfTheType_Р1_forResidents_account_code_12 = 8,
        [DisplayString("Специальный банковский счет типа \"Р2\" для резидентов (код счета 13)")]
        SpecialBankAccountOfTheType_Р2_forResidents_account_code_13 = 9,
    }
}
