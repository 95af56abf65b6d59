using QUARATOR.Protocol.Core;
using QUARATOR.Common;

namespace QUARATOR.View.Core.Services
{
    /// <summary>
    /// Позволяет работать в контексте модели представления, не имея ссылки на представление,
    /// выполняет вывод сообщения и ошибки в протокол.
    /// </summary>
    public class NotInterfaсeMessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Show(string) logs with this type, so a value left by an icon overload carries over to
        /// later calls.
        /// </summary>
        private RProtocolMessageTypes _messageType = RProtocolMessageTypes.InformationMessage;

        public RProtocolMessageTypes MessageType {
            get { return _messageType; }
            set { _messageType = value; }
        }

        #region IMessageBoxService Members

        public MessageBoxServiceResult Show(string messageBoxText)
        {
            // Logs the text instead of showing a dialog and always answers Ok.
            REnvironment.Current.Protocol.PutMessage(MessageType, messageBoxText);
            return MessageBoxServiceResult.OK;
        }

        /// <summary>
        /// Функция выводит сообщение об ошибке в протокол.
        /// </summary>
        /// <param name="messageBoxText">Текст сообщения об ошибке.</param>
        /// <param name="caption">Заглавие сообщения об ошибке.</param>
        public MessageBoxServiceResult Show(string messageBoxText, string caption)
        {
            // The caption is not logged; the text goes out with the type that MessageType holds.
            REnvironment.Current.Protocol.PutMessage(MessageType, messageBoxText);
            return MessageBoxServiceResult.OK;
        }

        /// <summary>
        /// Функция выводит сообщение об ошибке в протокол.
        /// </summary>
        /// <param name="messageBoxText">Текст сообщения об ошибке.</param>
        /// <param name="caption">Заглавие сообщения об ошибке.</param>
        /// <param name="button">Отображены кнопки сообщения об ошибке.</param>
        public MessageBoxServiceResult Show(string messageBoxText, string caption,
                                            MessageBoxServiceButton button)
        {
            this.Show(messageBoxText, caption);
            MessageBoxServiceResult result = MessageBoxServiceResult.OK;
            // With no user to ask, the affirmative answer is chosen: Ok for Ok buttons, Yes for
            // Yes/No sets.
            switch (button)
            {
                case MessageBoxServiceButton.OK:
                case MessageBoxServiceButton.OKCancel:
                    result = MessageBoxServiceResult.OK;
                    break;
                case MessageBoxServiceButton.YesNo:
                case MessageBoxServiceButton.YesNoCancel:
                    result = MessageBoxServiceResult.Yes;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Функция выводит сообщение об ошибке в протокол.
        /// </summary>
        /// <param name="messageBoxText">Текст сообщения об ошибке.</param>
        /// <param name="caption">Заглавие сообщения об ошибке.</param>
        /// <param name="button">Отображены кнопки сообщения об ошибке.</param>
        /// <param name="icon">Отображен иконка сообщения об ошибке.</param>
        public MessageBoxServiceResult Show(string messageBoxText, string caption,
                                          MessageBoxServiceButton button,
                                          MessageBoxServiceImage icon)
        {
            // The icon sets MessageType and it stays set after the call.
            switch (icon)
            {
                case MessageBoxServiceImage.Error:
                    MessageType = RProtocolMessageTypes.Error;
                    break;
                case MessageBoxServiceImage.Warning:
                    MessageType = RProtocolMessageTypes.Warning;
                    break;
                case MessageBoxServiceImage.Information:
                    MessageType = RProtocolMessageTypes.InformationMessage;
                    break;
                default:
                    MessageType = RProtocolMessageTypes.Debug;
                    break;
            }
            return this.Show(messageBoxText, caption, button);
        }

        /// <summary>
        /// Функция выводит сообщение об ошибке в протокол.
        /// </summary>
        /// <param name="messageBoxText">Текст сообщения об ошибке.</param>
        /// <param name="caption">Заглавие сообщения об ошибке.</param>
        /// <param name="button">Отображены кнопки сообщения об ошибке.</param>
        /// <param name="icon">Отображен иконка сообщения об ошибке.</param>
        /// <param name="defaultResult">Возвращаемое значение сообщения об ошибке.</param>
        public MessageBoxServiceResult Show(string messageBoxText, string caption,
                                          MessageBoxServiceButton button,
                                          MessageBoxServiceImage icon,
                                          MessageBoxServiceResult defaultResult)
        {
            this.Show(messageBoxText, caption, button, icon);
            // The result is discarded in favour of the caller's default.
            return defaultResult;
        }

        /// <summary>
        /// Функция выводит сообщение об ошибке в протокол.
        /// </summary>
        public MessageBoxServiceResult Show(string messageBoxText, string caption,
                                          MessageBoxServiceButton button,
                                          MessageBoxServiceImage icon,
                                          MessageBoxServiceResult defaultResult,
                                          MessageBoxServiceOptions options)
        {
            return this.Show(messageBoxText, caption, button, icon, defaultResult);
        }
        #endregion
    }
}
