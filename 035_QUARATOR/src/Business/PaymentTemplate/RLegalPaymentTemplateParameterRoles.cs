using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Explicit values 0 to 14 fix each role, so renumbering or reusing a value changes the meaning
    /// of any int already held for it. NoRole is 0, so an unset field of this type reads as no
    /// role. DisplayString texts are what users see; the GIS_GKX_ members repeat the "ГИС ЖКХ:"
    /// prefix in their text so they stay grouped in lists.
    /// </summary>
    public enum RLegalPaymentTemplateParameterRoles
    {

        /// <summary>
        /// <Не задана>
        /// </summary>
        [DisplayString("<Не задана>")]
        NoRole = 0,
        /// <summary>
        /// Сумма платежа
        /// </summary>
        [DisplayString("Сумма платежа")]
        PaymentAmount = 1,
        /// <summary>
        /// Комиссия с получателя
        /// </summary>
        [DisplayString("Комиссия с получателя")]
        PayerFee = 2,
        /// <summary>
        /// Комиссия с плательщика
        /// </summary>
        [DisplayString("Комиссия с плательщика")]
        RecipientFee = 3,
        /// <summary>
        /// Пени
        /// </summary>
        [DisplayString("Пени")]
        Peni = 4,
        /// <summary>
        /// ГИС ЖКХ: Идентификатор платежного документа
        /// </summary>
        [DisplayString("ГИС ЖКХ: Идентификатор платежного документа")]
        GIS_GKX_PaymentDocumentID = 5,
        /// <summary>
        /// ГИС ЖКХ: Номер платежного документа
        /// </summary>
        [DisplayString("ГИС ЖКХ: Номер платежного документа")]
        GIS_GKX_PaymentDocumentNumber = 6,
        /// <summary>
        /// ГИС ЖКХ: Платежный период
        /// </summary>
        [DisplayString("ГИС ЖКХ: Платежный период")]
        GIS_GKX_PaymentPeriod = 7,
        /// <summary>
        /// ГИС ЖКХ: Единый лицевой счет
        /// </summary>
        [DisplayString("ГИС ЖКХ: Единый лицевой счет")]
        GIS_GKX_UnifiedAccountNumber = 8,
        /// <summary>
        /// ГИС ЖКХ: Глобальный уникальный идентификатор дома по ФИАС
        /// </summary>
        [DisplayString("ГИС ЖКХ: Глобальный уникальный идентификатор дома по ФИАС")]
        GIS_GKX_FIASHouseGuid = 9,
        /// <summary>
        /// ГИС ЖКХ: Номер жилого помещения
        /// </summary>
        [DisplayString("ГИС ЖКХ: Номер жилого помещения")]
        GIS_GKX_Apartment = 10,
        /// <summary>
        /// ГИС ЖКХ: Номер комнаты жилого помещения
        /// </summary>
        [DisplayString("ГИС ЖКХ: Номер комнаты жилого помещения")]
        GIS_GKX_Placement = 11,
        /// <summary>
        /// ГИС ЖКХ: Номер нежилого помещения
        /// </summary>
        [DisplayString("ГИС ЖКХ: Номер нежилого помещения")]
        GIS_GKX_NonLivingApartment = 12,
        /// <summary>
        /// ГИС ЖКХ: Идентификатор ЖКУ
        /// </summary>
        [DisplayString("ГИС ЖКХ: Идентификатор ЖКУ")]
        GIS_GKX_ServiceID = 13,
        /// <summary>
        /// ГИС ЖКХ: Номер лицевого счета или иной идентификатор плательщика у исполнителя
        /// </summary>
        [DisplayString("ГИС ЖКХ: Номер лицевого счета или иной идентификатор плательщика у исполнителя")]
        GIS_GKX_AccountNumber = 14
    }
}
