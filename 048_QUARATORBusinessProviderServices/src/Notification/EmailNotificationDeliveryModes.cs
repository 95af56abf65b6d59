namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Режимы прикрепления файла на конверт
    /// </summary>
    public enum EmailNotificationDeliveryModes
    {
        /// <summary>
        /// Вкладывание в качестве аттачмента
        /// </summary>
        AttachedFile,
        /// <summary>
        /// Помещение в тело сообщения
        /// </summary>
        MailBody,
        /// <summary>
        /// Unknown is set far from the implicit values 0 (AttachedFile) and 1 (MailBody), so new
        /// modes can be added before it without a clash.
        /// </summary>
        Unknown = 999,
        // Shown in the view and sent by the bank's system; its code is not given in the code
        ViewAndSBS = -22402,
        // Saved by the bank's system without being shown; its code is not given in the code
        Save = -22809
    }
}
