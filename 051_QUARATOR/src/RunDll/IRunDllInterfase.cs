namespace RunDll
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Интерфейс доступа к методам запуска клиентских библиотек.
    /// </summary>
    [CLSCompliant(false)]
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Design", "CA1060:MoveDllImportsToNativeMethodsClass", Justification = "Интерфейс. Смотреть в bases.h.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Интерфейс. Смотреть в bases.h.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Интерфейс. Смотреть в bases.h.")]
    public interface IRunDllInterfase
    {
        /// <summary>
        /// Инициализация «Bridge to Gupta».
        /// </summary>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        /// <param name="sConfigFile">
        /// Конфигурационный файл.
        /// </param>
        /// <param name="login">
        /// Имя пользователя.
        /// </param>
        /// <param name="nGuptaMDI">
        /// Идентификатор Gupta.MDI.
        /// </param>
        /// <param name="nGuptaMDIClient">
        /// Идентификатор Gupta.MDIClient.
        /// </param>
        /// <param name="dbName">
        /// Имя базы Gupta.
        /// </param>
        /// <param name="udpGroupAddress">
        /// Адрес группы UDP для сообщений с клиентских методов.
        /// </param>
        bool InitializeGupta2NetBridge(string sConfigFile, string login, int nGuptaMDI, int nGuptaMDIClient, string dbName, string udpGroupAddress);

        /// <summary>
        /// Инициализация «Bridge to Gupta».
        /// </summary>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        /// <param name="sConfigFile">
        /// Конфигурационный файл.
        /// </param>
        /// <param name="login">
        /// Имя пользователя.
        /// </param>
        /// <param name="nGuptaMDI">
        /// Идентификатор Gupta.MDI.
        /// </param>
        /// <param name="nGuptaMDIClient">
        /// Идентификатор Gupta.MDIClient.
        /// </param>
        /// <param name="dbName">
        /// Имя базы Gupta.
        /// </param>
        /// <param name="udpGroupAddress">
        /// Адрес группы UDP для сообщений с клиентских методов.
        /// </param>
        /// <param name="disableUDPMessages">
        /// Отключить UDP-сообщения.
        /// </param>
        bool InitializeGupta2NetBridge2(string sConfigFile, string login, int nGuptaMDI, int nGuptaMDIClient, string dbName, string udpGroupAddress, string disableUDPMessages);

        /// <summary>
        /// Закрытие «Bridge to Gupta».
        /// </summary>
        void CloseGupta2NetBridge();

        /// <summary>
        /// Инициализация сессии для работы с SQL-сервером.
        /// </summary>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        /// <param name="sConfigFile">
        /// Конфигурационный файл.
        /// </param>
        /// <param name="login">
        /// Имя пользователя.
        /// </param>
        /// <param name="password">
        /// Пароль.
        /// </param>
        /// <param name="nWaitInitializeFinish">
        /// Таймаут завершения.
        /// </param>
        bool InitializeSQLSession(string sConfigFile, string login, string password, int nWaitInitializeFinish);

        /// <summary>
        /// Обновление SQL-пользователя.
        /// </summary>
        void RefreshSQLSession();

        /// <summary>
        /// Запуск формы.
        /// </summary>
        /// <returns>
        /// Код выполнения.
        /// </returns>
        /// <param name="nameDll">
        /// Имя библиотеки.
        /// </param>
        /// <param name="nameClass">
        /// Имя класса.
        /// </param>
        /// <param name="nameMethod">
        /// Имя метода.
        /// </param>
        /// <param name="SS">
        /// Строка подключения к SQL.
        /// </param>
        /// <param name="param">
        /// Параметры для передачи клиенту. Формат: A0NameParam: ‘=’ A0ValueParam ‘|’ A1NameParam: ‘=’ A1ValueParam | ....
        /// </param>
        /// <param name="bResizeable">
        /// Возможность менять размеры формы.
        /// </param>
        /// <param name="nWidth">
        /// Ширина формы.
        /// </param>
        /// <param name="nHeight">
        /// Высота формы.
        /// </param>
        int StartForm(string nameDll, string nameClass, string nameMethod, string SS, string param, out bool bResizeable, out int nWidth, out int nHeight);

        /// <summary>
        /// Запуск подпрограммы.
        /// </summary>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        /// <param name="nameDll">
        /// Имя библиотеки.
        /// </param>
        /// <param name="nameClass">
        /// Имя класса.
        /// </param>
        /// <param name="nameMetod">
        /// Имя метода.
        /// </param>
        /// <param name="SS">
        /// Строка подключения к SQL.
        /// </param>
        /// <param name="param">
        /// Параметры для передачи клиенту. Формат: A0NameParam: ‘=’ A0ValueParam ‘|’ A1NameParam: ‘=’ A1ValueParam | ....
        /// </param>
        bool Start(string nameDll, string nameClass, string nameMetod, string SS, string param);

        /// <summary>
        /// Получение результата.
        /// </summary>
        /// <returns>
        /// Результат выполнения.
        /// </returns>
        /// <param name="param">
        /// Параметры-результат выполнения. 
        /// Формат: A0NameParam : ‘=’ A0ValueParam ‘|’ A1NameParam : ‘=’ A1ValueParam | ....
        /// </param>
        /// <param name="error">
        /// Ошибка выполнения.
        /// </param>
        /// <param name="errorParams">
        /// Параметры ошибки выполнения.
        /// Формат: A0NameParam : ‘=’ A0ValueParam - ‘|’ A1NameParam : ‘=’ A1ValueParam | ....
        /// </param>
        bool GetRezult(ref string param, ref string error, ref string errorParams);

        /// <summary>
        /// Dispose.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Установка события операции.
        /// </summary>
        /// <param name="opid">ID операции</param>
        /// <param name="prid">ID процесса</param>
        /// <param name="phaseNumber">Номер фазы</param>
        /// <param name="operationState">Состояние операции</param>
        /// <param name="phaseState">Состояние фазы</param>
        /// <param name="stopped">Остановлена</param>
        /// <param name="error">Ошибки</param>
        /// <param name="errorParams">Параметры ошибок</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1011:ConsiderPassingBaseTypesAsParameters",
            MessageId = "11#",
            Justification = "Типы используются явно для более простой передачи данных посредством механизма COM-QI.")]
        void SetOperationEvent(
            double opid, 
            double prid, 
            int phaseNumber, 
            int operationState, 
            int phaseState, 
            bool stopped, 
            string error, 
            string errorParams);

        /// <summary>
        /// Установка события операции.
        /// </summary>
        /// <param name="opid">ID операции</param>
        /// <param name="seid">ID документа</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1011:ConsiderPassingBaseTypesAsParameters",
            MessageId = "11#",
            Justification = "Типы используются явно для более простой передачи данных посредством механизма COM-QI.")]
        void SetOperationDocumentEvent(
            double opid, 
            double seid);

        /// <summary>
        /// Установка локальной операционной даты.
        /// </summary>
        /// <param name="operDate">локальная операционная дата</param>
        void SetLocalOperDate(System.DateTime operDate);

        /// <summary>
        /// Сброс локальной операционной даты.
        /// </summary>
        void ClearLocalOperDate();

        /// <summary>
        /// Отправка UDP-сообщения.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        void SendUDPMessage(string message);

        /// <summary>
        /// Отправка UDP-сообщения операциям.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        void SendUDPOperationsMessage(string message);

        /// <summary>
        /// Подсчет хэша.
        /// </summary>
        /// <param name="str">Входящая строка.</param>
        /// <param name="errorMessage">Сообщение об ошибке.</param>
        string CalculateMD5Hash(string str, ref string errorMessage);

        /// <summary>
        /// Включение/отключение из клиентского модуля отладочного журнала вызовов Oracle.
        /// </summary>
        /// <param name="value">Трассировочный режим.</param>
        void SetSQLTrace(bool value);

        /// <summary>
        /// Получение свойств режима отладочного протокола для областей выполнения ПЛ Oracle.
        /// </summary>
        /// <param name="isCanChange">Можно ли менять режим протокола.</param>
        /// <param name="isDebugProtocol">Режим отладочного протокола.</param>
        void GetDebugProtocolProperties(out bool isCanChange, out bool isDebugProtocol);

        /// <summary>
        /// Смена режима отладочного протокола для областей выполнения ПЛ Oracle.
        /// </summary>
        void ExchangeDebugProtocolMode();

        /// <summary>
        /// Получение версии просмоторщика отчетности.
        /// </summary>
        /// <returns>Версия</returns>
        string GetSAPWPFViewerVersion();
    }
}
