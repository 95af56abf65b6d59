using System;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Определяет кнопки, отображаемые в окне сообщения.
    /// </summary>
    public enum MessageBoxServiceButton
    {
        /// <summary>
        /// Окно сообщений отображает кнопку "Ok".
        /// </summary>
        OK = 0x0,
        /// <summary>
        /// Окно сообщения отображает кнопки "Ok" и "Cancel".
        /// </summary>
        OKCancel = 0x1,
        /// <summary>
        /// Окно сообщений отображает кнопки "Abort", "Retry" и "Ignore".
        /// </summary>
        AbortRetryIgnore = 0x2,
        /// <summary>
        /// Окно сообщений отображает кнопки "Yes", "No" и "Cancel".
        /// </summary>
        YesNoCancel = 0x3,
        /// <summary>
        /// Окно сообщений отображает кнопки "Yes" и "No".
        /// </summary>
        YesNo = 0x4,
        /// <summary>
        /// Окно сообщения отображает кнопки "Retry" и "Cancel".
        /// </summary>
        RetryCancel = 0x5,
        // Other names of the same buttons
        Ok = OK,
        OkCancel = OKCancel,
    }

    /// <summary>
    /// Определяет изображение, появляющиеся в окне сообщения.
    /// </summary>
    public enum MessageBoxServiceImage
    {
        /// <summary>
        /// Окно сообщения не содержит  изображения.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из белой буквы X в круге красного фона.
        /// </summary>
        Error = 0x10,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из белой буквы X в круге красного фона.
        /// </summary>
        Hand = 0x10,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из белой буквы X в круге красного фона.
        /// </summary>
        Stop = 0x10,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из узнаваемой question mark в круге.
        /// </summary>
        Question = 0x20,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из символа восклицательного знака в желтом треугольнике.
        /// </summary>
        Exclamation = 0x30,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из символа восклицательного знака в желтом треугольнике.
        /// </summary>
        Warning = 0x30,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из строчный букв i в синем круге.
        /// </summary>
        Information = 0x40,
        /// <summary>
        /// Окно сообщения содержит изображение, состоящее из строчный букв i в синем круге.
        /// </summary>
        Asterisk = 0x40,
    }

    /// <summary>
    /// Определяет, какая кнопка пользователь нажал в окне сообщения.
    /// </summary>
    public enum MessageBoxServiceResult
    {
        /// <summary>
        /// Окно сообщения не возвращает результат.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Возвращается, если пользователь нажимает клавишу OK.
        /// </summary>
        OK = 0x1,
        /// <summary>
        /// Возвращается, если пользователь нажимает клавишу "Cancel".
        /// </summary>
        Cancel = 0x2,
        /// <summary>
        ///Возвращается, если пользователь нажимает кнопку "Abort".
        /// </summary>
        Abort = 0x3,
        /// <summary>
        /// Возвращается, если пользователь нажимает кнопку "Retry".
        /// </summary>
        Retry = 0x4,
        /// <summary>
        /// Возвращается, если пользователь нажимает кнопку "Ignore".
        /// </summary>
        Ignore = 0x5,
        /// <summary>
        /// Возвращается, если пользователь нажимает кнопку "Yes".
        /// </summary>
        Yes = 0x6,
        /// <summary>
        /// Возвращается, если пользователь нажимает кнопку "No".
        /// </summary>
        No = 0x7,
        Ok = OK,

    }

    /// <summary>
    /// For compatibility with wpf toolkit message box enum
    /// Определяет параметры для окна сообщения.
    /// </summary>
    [Flags]
    public enum MessageBoxServiceOptions
    {
        /// <summary>
        /// Параметры не заданы.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// The numeric values of this enum match the Win32 and Windows Forms message box option
        /// flags, so a value can be cast straight to those types. Shows the box on the default
        /// desktop only.
        /// </summary>
        DefaultDesktopOnly = 0x00020000, //131 072

        /// <summary>
        /// Окно сообщения выравнивается по правому краю по умолчанию в приложениях, которые поддерживают читатели справа налево если задано Arabic или Hebrew в качестве языка отображения, то текст в окне сообщения должен выравниваться по правому краю. поддерживать такие настройки.
        /// </summary>
        RightAlign = 0x00080000, //524 288

        /// <summary>
        /// Окно сообщения отображает содержимое свойства Text текстура на правой стороне, если RightAlign параметр также заданы.
        /// </summary>
        RtlReading = 0x00100000, //1 048 576

        /// <summary>
        /// Shows the box as a service notification, even when no user is logged on.
        /// </summary>
        ServiceNotification = 0x00200000 //2 097 152

    }

    /// <summary>
    /// Signature of a replaceable message box routine; it matches the four-argument Show overload
    /// so an implementation can delegate to it.
    /// </summary>
    public delegate MessageBoxServiceResult ShowMessageDelegate(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon);


    /// <summary>
    /// Abstraction over the message box so view models can ask the user without touching the UI
    /// layer. The button, image and result values match the standard Win32 message box codes:
    /// Error, Hand and Stop are all 0x10 and pick the same icon, as do Exclamation and Warning at
    /// 0x30 and Information and Asterisk at 0x40. A switch over MessageBoxServiceImage therefore
    /// cannot have a separate case for each alias. Each overload adds one argument to the one
    /// before it.
    /// </summary>
    public interface IMessageBoxService
    {
        MessageBoxServiceResult Show(string messageBoxText);

        MessageBoxServiceResult Show(string messageBoxText, string caption);

        MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button);

        MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon);

        /// <summary>
        /// defaultResult picks the button that has focus when the box opens.
        /// </summary>
        MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon, MessageBoxServiceResult defaultResult);

        /// <summary>
        /// Options is a flag set, so values combine with bitwise OR, for example RightAlign |
        /// RtlReading gives 0x00180000.
        /// </summary>
        MessageBoxServiceResult Show(string messageBoxText, string caption, MessageBoxServiceButton button, MessageBoxServiceImage icon, MessageBoxServiceResult defaultResult, MessageBoxServiceOptions options);
    }
}
