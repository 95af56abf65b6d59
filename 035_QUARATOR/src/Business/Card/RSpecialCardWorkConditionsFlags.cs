using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Bit flags stored as a sum; for example FastRegistation with PrepaidCardIssue gives 10.
    /// Values must stay powers of two.
    /// </summary>
    [Flags]
    public enum RSpecialCardWorkConditionsFlags
    {
        /// <summary>
        /// The display text says actualisation is forbidden without personalisation, while the
        /// member is named ActualisationIsPossible; the flag set means the ban applies.
        /// </summary>
        [DisplayString("Запрет актуализации без персонализации")]
        ActualisationIsPossible = 1,
        [DisplayString("Моментальная регистрация неперсонифицированных карт")]
        FastRegistation = 2,
        [DisplayString("Используется для выпуска карт экстренной замены")]
        EmergencyCardIssue = 4,
        [DisplayString("Используется только для выпуска предоплаченных карт")]
        PrepaidCardIssue = 8,
        [DisplayString("Центр авторизации является центром персонализации")]
        AuthorizationCenterIsPersonalization = 16,
        [DisplayString("Выпуск карт без PIN конвертов")]
        NotUseEnvelopePIN = 32,
        // Pre-injection, allowed on a prepared range only; its bit is not given in the code, so it
        // takes one that no member uses
        PreINJ = 0x40000000,
    }
}
