using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Менеджер списков проверок операций.
    /// </summary>
    public interface IStoplistManager
    {
        /// <summary>
        /// Коллекция стоплистов.
        /// </summary>
        IStoplistCollection StoplistCollection { get;}
        /// <summary>
        /// Список ссылок на КФМ.
        /// </summary>
        IStoplist KfmStoplist { get;}
    }

    /// <summary>
    /// Представляет срабатывания записей списков контроля операций (СКО) для отдельного
    /// клиента.
    /// </summary>
    public interface IClientStoplistInfo
    {
        /// <summary>
        /// Списки, в которых присутствует или потенциально может присутствовать клиент.
        /// </summary>
        IList<IStoplist> CurrentAndPotentialStoplists { get; }
        /// <summary>
        /// Существующие срабатывания.
        /// </summary>
        IStoplistMatchesList CurrentStoplistEntries { get; }
        /// <summary>
        /// Потенциальные срабатывания.
        /// </summary>
        IStoplistMatchesList PotentialStoplistEntries { get;}
        /// <summary>
        /// Срабатания, которые необходимо добавить.
        /// </summary>
        IList<IStoplistMatchExtended> MatchesToAdd { get;}
        /// <summary>
        /// Срабатания, которые необходимо удалить.
        /// </summary>
        IList<IStoplistMatchExtended> MatchesToDelete { get; }
        /// <summary>
        /// Срабатания, которые остаются без изменений - остаются в статусе потенциального или статус которых
        /// не требует изменения.
        /// </summary>
        IList<IStoplistMatchExtended> MatchesUnaffected { get;}
        /// <summary>
        /// Существуют ли различия между существующими и потенциальными срабатыванями.
        /// </summary>
        bool HasDifferences { get; }
        /// <summary>
        /// Выполняет сравнение срабатываний потенциально присутствующих в СКО с существующими
        /// срабатываниями и заполняет свойства сравнения.
        /// </summary>
        void Compare();
        /// <summary>
        /// Перезагружает информацию о существующих срабатываниях.
        /// </summary>
        void ReReadCurrentMatches();
        /// <summary>
        /// Перезагружает информацию потенциальных срабатываниях.
        /// </summary>
        void ReReadPotentialMatches();
    }

    /// <summary>
    /// Представляет на прикладном уровне функциональность менеджера
    /// информации о срабатыниях (проверках) записей списков контоля операций
    /// для конкретного клиента.
    /// </summary>
    public interface IClientStoplistInfoManager
    {
        /// <summary>
        /// Существуют ли различия между существующими и потенциальными срабатываниями.
        /// </summary>
        bool HasDifferences { get; }

        /// <summary>
        /// Отложить создание записей счетов.
        /// </summary>
        bool DelayedConfirm { get; set;}

        /// <summary>
        /// Сохранение изменеия срабатываний.
        /// </summary>
        /// <param name="provider">Поставщик сохранения.</param>
        void SaveStoplistChanges(IRSaveProvider provider);

        /// <summary>
        /// Сохранение истории для проверки клиента для изменения даты последней  проверки в отдельной транзакции клиента.
        /// </summary>
        /// <param name="provider">Поставщик сохранения.</param>
        /// <param name="client">Клиент.</param>
        void SaveClientStoplistHistory(IRSaveProvider provider, IClient client);
        /// <summary>
        /// Сохранение проверки.
        /// </summary>
        /// <param name="provider">Поставщик сохранения.</param>
        /// <param name="client">Клиент.</param>
        void StoplistCheckAddProtocol(IRSaveProvider provider, IClient client);
        /// <summary>
        /// Удаление записей.
        /// </summary>
        /// <param name="provider">Поставщик сохранения.</param>
        /// <param name="client">Клиент.</param>
        void PurgeStoplistMatches(IRSaveProvider provider, IClient client);
        /// <summary>
        /// Удаление записей.
        /// </summary>
        /// <param name="provider">Поставщик сохранения.</param>
        /// <param name="client">Клиент.</param>
        /// <param name="matchStatus">Статус срабатывания.</param>
        void PurgeStoplistMatches(IRSaveProvider provider, IClient client, StoplistMatchStatus matchStatus);
        /// <summary>
        /// Перезагружает из базы данных информацию о существующих срабатываниях.
        /// </summary>
        void ReReadCurrentMatches();
        /// <summary>
        /// Перезагружает из базы данных информацию потенциальных срабатываниях.
        /// </summary>
        void ReReadPotentialMatches();
        /// <summary>
        /// Возвращает срабатывания клиента в стоплистах, а также данные
        /// о соответствии текущего срабатывания и наличии потенциальных
        /// срабатываний.
        /// </summary>
        /// <returns>Срабатывания в стоплистах, а также данные
        /// о соответствии текущего срабатывания и наличии потенциальных
        /// срабатываний.</returns>
        IClientStoplistInfo GetClientStoplistInfo();

        /// <summary>
        ///  Загрузка записей стоплистов сравнением по клиенту.
        /// </summary>
        /// <param name="client">Клиент</param>
        void LoadClientStoplistEntries(IClient client);
    }

    /// <summary>
    /// Представляет запись стоплиста. Запись предоставляет информацию
    /// о физических лицах отношении которых по решению Росфинмониторинга были введены запреты
    /// на осуществление различных финансовых операций, об организациях, владельцами которых являются
    /// данные физические лица, а также ряд сведений о контрагентах по сделкам.
    /// </summary>
    public interface IStoplistEntry  : IBusinessObject<StoplistSubjectState>
    {
        /// <summary>
        /// Данная запись стоплиста является частью стоплиста.
        /// </summary>
        IStoplist Stoplist { get;}
        /// <summary>
        /// Номер персоны.
        /// </summary>
        decimal Number { get; }
        /// <summary>
        /// Тип персоны.
        /// </summary>
        StoplistSubjectType MemberType { get; }
        /// <summary>
        /// Описание причины включения субъекта в перечень. Для человека объединение полей DB8d.Comment из таблицы Person и
        /// DB8d.Description из таблицы Detail, для юридического лица – DB8d.Description из таблицы Organization.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// ИНН.
        /// </summary>
        string INN { get; }
        /// <summary>
        /// ОКПО.
        /// </summary>
        string OKPO { get; }
        /// <summary>
        /// ОГРН.
        /// </summary>
        string OGRN { get; }
        /// <summary>
        /// Информация о руководителях, в формате:
        /// {Код руководителя;ФИО руководителя;ОГРН ЮЛ, в котором руководитель замещает должность};
        /// где {Код руководителя} будет браться из полей DB8d.PersonID и DB8d.DirCODE,
        /// {ФИО руководителя} будет браться из полей DB8d.LastName, DB8d.FirstName,
        /// DB8d.MiddleName, в поле {ОГРН ЮЛ, в котором руководитель замещает должность}
        /// будет занесён ОГРН юридического лица из таблицы Organization.
        /// Объединение исходной строки с приведёнными значениями для {} будет происходить
        /// с помощью разделителя «#/»
        /// </summary>
        string DirectorsInfo { get; }
        /// <summary>
        /// Информация об учредителях.
        /// </summary>
        string FoundersInfo { get; }
        /// <summary>
        /// Гражданство.
        /// </summary>
        string Citizenship { get; }
        /// <summary>
        /// Национальность.
        /// </summary>
        string Nationality { get; }
        /// <summary>
        /// Программа санкций. Для человека это поле Program из таблицы detail, для юридического лица – DB8d.SanctionsProgramm из таблицы Organization.
        /// </summary>
        string SanctionsProgramm { get; }
        /// <summary>
        /// Решение о замораживании (блокировании) средств.
        /// </summary>
        string Resolution { get; }
        /// <summary>
        /// Признак террористической организации или террориста. Если флаг равен True, запрещены любые операции (кроме случаев, оговоренных в 115-ФЗ).
        /// </summary>
        bool IsTerror { get; }
        /// <summary>
        /// Дата включения в список.
        /// </summary>
        Nullable<DateTime> InclusionDate { get; }
        /// <summary>
        /// Дата исключения из списка.
        /// </summary>
        Nullable<DateTime> ExclusionDate { get; }
        /// <summary>
        /// Примечание.
        /// </summary>
        string Remark { get; }
        /// <summary>
        /// Внешний ИД в стоплист.
        /// </summary>
        string ExternalID { get; }
        /// <summary>
        /// Идентификатор записи в таблице DOCSYSTEM.dbo.FILERECIEVES, соответствующей файлу ifo,
        /// по которому в основную информацию о субъекте была загружена запись.
        /// </summary>
        Nullable<Decimal> FileRecieveID { get; }
        /// <summary>
        /// Дата и время последнего изменения данных в БД. Удовлетворяет SQL-типу данных datetime.
        /// </summary>
        DateTime ChangeDate { get; }
        /// <summary>
        /// Имена.
        /// </summary>
        IStoplistEntryNames Names { get; }
        /// <summary>
        /// Идентификационные документы.
        /// </summary>
        IStoplistEntryIdentDocs IdentDocs { get; }
        /// <summary>
        /// Диапазоны документов.
        /// </summary>
        IStoplistEntryIdentDocRanges IdentDocRanges { get; }
        /// <summary>
        /// Адреса.
        /// </summary>
        IStoplistEntryAddresses Addresses { get; }
        /// <summary>
        /// Даты рождения.
        /// </summary>
        IStoplistEntryBirthdates Birthdates { get;}
        /// <summary>
        /// Роли.
        /// </summary>
        IStoplistEntryRoles Roles { get; }
        /// <summary>
        /// Санкции.
        /// </summary>
        IStoplistEntrySanctions Sanctions { get; }
        /// <summary>
        /// Отображает наличие право на доступ к данной записи стоплиста.
        /// </summary>
        bool HasRight { get; }
        /// <summary>
        /// Операции с записями стоп-листов.
        /// </summary>
        IStopListEntryOperations Operations { get; }
        /// <summary>
        /// Решения в отношении записи.
        /// </summary>
        IStopListEntryDecisions Decisions { get; }

        /// <summary>
        /// Перезагружает запись стоплиста.
        /// </summary>
        /// <param name="stoplist"> Стоплист.</param>
        /// <param name="stoplistSubjectNumber">Номер записи стоплиста.</param>
        void Load(IStoplist stoplist, Decimal stoplistSubjectNumber);
    }

    /// <summary>
    /// Представляет запись справочника подразделений службы судебных приставов.
    /// </summary>
    public interface IOSPEntry : IBusinessObject<StoplistSubjectState>
    {
        /// <summary>
        /// Тип справочника.
        /// </summary>
        Nullable<OSPDictionaryTypes> DictionaryType { get; }
        /// <summary>
        /// Код региона.
        /// </summary>
        Nullable<Decimal> RegionCode { get; }
        /// <summary>
        /// Код подразделения в регионе.
        /// </summary>
        Nullable<Decimal> RegionDepartmentCode { get; }
        /// <summary>
        /// Почтовый адрес.
        /// </summary>
        string PostAddress { get; }
        /// <summary>
        /// ФИО руководителя.
        /// </summary>
        string BossFIO { get; }
        /// <summary>
        /// Телефон.
        /// </summary>
        string Phone { get; }
        /// <summary>
        /// Факс.
        /// </summary>
        string Fax { get; }
        /// <summary>
        /// Служебный телефон.
        /// </summary>
        string ServicePhone { get; }
        /// <summary>
        /// Второй служебный телефон.
        /// </summary>
        string ServicePhone2 { get; }
        /// <summary>
        /// Время работы.
        /// </summary>
        string WorkTime { get; }
        /// <summary>
        /// Обслуживаемая территория.
        /// </summary>
        string Territory { get; }
    }

    /// <summary>
    /// Представляет субъект решения в отношении записи списка контроля операций (СКО).
    /// </summary>
    public interface IStopListEntryDecisionSubject : IBaseObject
    {
        /// <summary>
        /// Номер в реестре контрагентов.
        /// </summary>
        string NumberInReestrOfTerrorSponsorCounterage { get; }
        /// <summary>
        /// Код результата по субъекту.
        /// </summary>
        Decimal SubjectResultCode { get; }
        /// <summary>
        /// Текст.
        /// </summary>
        string Text { get; }
        /// <summary>
        /// Описание.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Идентификатор записи стоплиста.
        /// </summary>
        Decimal StopListRecordID { get; }
        /// <summary>
        /// Идентификатор решения.
        /// </summary>
        Decimal StopListDecisionID { get; }
    }

    /// <summary>
    /// Представляет основание аннулирования операции <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStopListEntryOperationCancelReason : IBaseObject
    {
        /// <summary>
        /// Код основания.
        /// </summary>
        Decimal Code { get; }
    }

    /// <summary>
    /// Представляет атрибут <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryAttribute : IBaseObject
    {
        /// <summary>
        /// Идентификатор записи в стоплисте.
        /// </summary>
        Decimal StoplistEntryID { get; }
    }

    /// <summary>
    /// Представляет атрибут <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryAttributeObsolete : IBaseObject
    {
        /// <summary>
        /// Идентификатор списка контроля операций.
        /// </summary>
        [Obsolete("В связи с введением StoplistEntryID, его необходимость под вопросом и возможно будет подвергнута удалению")]
        Decimal StoplistID { get; }
        /// <summary>
        /// Субъект списка контроля операций.
        /// </summary>
        [Obsolete("В связи с введением StoplistEntryID, его необходимость под вопросом и возможно будет подвергнута удалению")]
        Decimal StoplistSubjectNumber { get; }
        /// <summary>
        /// Идентификатор записи в стоплисте.
        /// </summary>
        Decimal StoplistEntryID { get; }
    }

    /// <summary>
    /// Представляет адрес <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryAddress : IStoplistEntryAttributeObsolete
    {
        /// <summary>
        /// Тип адреса.
        /// </summary>
        IStoplistEntryAddressType AddressType { get; }
        /// <summary>
        /// Адрес субъекта. В формироемом файле поле не обязательно к заполнению, так как в каждом из
        /// формируемых файлов данные хранятся в разных полях
        /// (Croup_Type = 'I'), DB8dAdress.Address для адреса регистрации человека:
        /// {Почтовый индекс} + ' ' + {Страна} + ' ' + {Город} + ' ' + {Улица} + ' ' + {Дом} + ', кв. ' + {Квартира}.
        /// (Croup_Type = 'O'), DB8dAdress.Address для адреса организации:
        /// {Страна} + ' ' + {Почтовый индекс} + ' ' + {Город} + ' ' + {Улица} + ' ' + {Дом} + '.
        /// </summary>
        string Address { get; }
        /// <summary>
        /// Город. В формироемом файле поле не обязательно к заполнению,
        /// так как оставшиеся компоненты могут использоваться для формирования Address.
        /// </summary>
        string City { get; }
        /// <summary>
        /// Страна. Для человека поле AreaName таблицы PersonAddress или DB8dAdress.Country для адреса регистрации,
        /// для юридического лица - DB8d.Country из таблицы DB8dAdress.
        /// </summary>
        string Country { get; }
        /// <summary>
        /// Трехсимвольный код страны.
        /// </summary>
        string CountryCode { get; }
        /// <summary>
        /// Описание.
        /// </summary>
        string Remark { get; }
    }

    /// <summary>
    /// Представляет тип адреса <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryAddressType : IBaseObject
    {
        /// <summary>
        /// Идентификатор типа.
        /// </summary>
        int TypeID { get; }

        /// <summary>
        /// Наименование.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Тип члена записи.
        /// </summary>
        StoplistEntryAddressMemberType MemberType { get; }
    }

    /// <summary>
    /// Представляет дату рождения <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryBirthdate : IStoplistEntryAttributeObsolete
    {
        /// <summary>
        /// Дата рождения. В наборе данных, по которым строится, формируемый файл, 
        /// присутствуют даты рождения - дата, месяц и год, однако в типе данных SQL datetime 
        /// предусмотрено лишь задание этой информации, поэтому различные сочетания неполных 
        /// дат - только год, год и месяц, просто месяц и день рождения формируются 
        /// результирующей базой данных следующим образом:
        /// - Полная дата - стандартный тип datetime.
        /// - Дата выглядит как 'yyyy-00-00' - она записывается в тип datetime
        ///     как 'yyyy-01-01' и в поле BirtyYear записывается строка "yyyy".
        /// - Дата выглядит как 'yyyy-mm-00' - она записывается в тип datetime 
        ///     как 'yyyy-mm-01' и в поле BirtyYear записывается строка "yyyy.mm".
        /// - Дата выглядит как '9999-mm-dd' - она записывается в тип datetime 
        ///     как '1920-mm-dd' и в поле BirthYear записывается строка "****.mm.dd".
        /// Критерий, по которому выбирается год выглядит следующим образом:
        ///     {Разность между текущей датой и датой рождения} > 106 лет
        /// Для человека результирующую дату формирует конструктор, 
        /// принимающий на вход две компоненты - даты - месяц и год из полей 
        /// DB8d.BirthDayMonth и DB8d.BirthDayYear соответственно.
        /// Для организации результирующую дату формирует конструктор, 
        /// принимающий на вход две компоненты - даты - месяц и год из полей 
        /// DB8d.RegDateMonth и DB8d.RegDateYear соответственно.
        /// Для адреса регистрации человека результирующую дату формирует конструктор, 
        /// принимающий на вход три компоненты - даты - день, месяц и год из полей
        /// DB8d.DtOfBth_Day, DB8d.DtOfBth_Mnth и DB8d.DtOfBth_Year соответственно.
        /// </summary>
        Nullable<DateTime> BirthDate { get; }
        /// <summary>
        /// Строковое представление даты рождения - {Год} или {Год}.{Месяц} или {Год}.{Месяц}.{День}.
        /// Для человека результирующую строку формирует конструктор, 
        /// принимающий на вход три компоненты - даты - строку года рождения 
        /// и два целых числа - месяц и год из полей DB8d.BirthDayYear, DB8d.BirthDayMonth
        /// и DB8d.BirthDayYear соответственно.
        /// Для организации результирующую строку формирует конструктор, 
        /// принимающий на вход две компоненты - даты - два целых числа - месяц и год 
        /// из полей DB8d.RegDateYear и DB8d.RegDateMonth соответственно.
        /// Для адреса регистрации человека результирующую строку формирует конструктор, 
        /// принимающий на вход три компоненты - даты - три целых числа - день, месяц 
        /// и год из полей DB8d.DtOfBth_Day, DB8d.DtOfBth_Mnth и DB8d.DtOfBth_Year
        /// соответственно.
        /// </summary>
        string BirthYear { get; }
    }

    /// <summary>
    /// Представляет корреляцию данных, не предусмотренных в структуре <see cref="System.DateTime"/>.
    /// </summary>
    public interface IStoplistEntryDateTriplet
    {
        /// <summary>
        /// День.
        /// </summary>
        Nullable<Int32> Day { get;}
        /// <summary>
        /// Месяц.
        /// </summary>
        Nullable<Int32> Month { get;}
        /// <summary>
        /// Год.
        /// </summary>
        Nullable<Int32> Year { get;}
    }

    /// <summary>
    /// Представляет решение в отношении записи (субъекта) списка контроля операций (СКО).
    /// </summary>
    public interface IStoplistEntryDecision : IObject, IName
    {
        /// <summary>
        /// Номер решения.
        /// </summary>
        string Number { get;}
        /// <summary>
        /// Вид решения:
        /// null – прочее,
        /// 0 - о приостановлении операции,
        /// 1 - о непредставлении документов,
        /// 2 - о непредставлении справки,
        /// 3 - о непредставлении анкеты,
        /// 4 - о непредставлении информации,
        /// 5 - о замораживании,
        /// 6 - об отказе в исполнении,
        /// 7 - о возобновлении операции,
        /// 8 - о непредставлении прочих документов.
        /// </summary>
        Nullable<int> DecisionType { get;}
        /// <summary>
        /// Категория субъекта.
        /// </summary>
        Nullable<int> Kind { get;}
        /// <summary>
        /// Тип списка контроля операций:
        /// 0 - СКО Минфина,
        /// 1 - СКО Росфинмониторинга,
        /// 2 - СКО по решениям Росфинмониторинга.
        /// </summary>
        Nullable<int> ListType { get;}
        /// <summary>
        /// Дата решения.
        /// </summary>
        DateTime DecisionDate { get;}
    }

    /// <summary>
    /// Представляет операции бухгалтерского учета <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryOperation : IObject, IName
    {
        /// <summary>
        /// Номер.
        /// </summary>
        string Number { get;}
        /// <summary>
        /// Версия.
        /// </summary>
        string Version { get;}
        /// <summary>
        /// Вид операции: null – БО 53, 2 – БО 70, 3 – БО 103, 4 – Сделка ФФМС. 
        /// </summary>
        Nullable<int> Type { get; }
        /// <summary>
        /// Наименование вида операции.
        /// </summary>
        string TypeName { get; }
        /// <summary>
        /// Признак использования банком информации Банка России.
        /// </summary>
        bool CBInfoUsageSign { get; }
        /// <summary>
        /// Кодовое обозначение основания аннулирования. Код соответствует типу
        /// LIST=GroundCancel, в котором определяется соответствие кода одной из трёх групп
        /// причин прекращения операции (приостановления, возобновления, аннулирования).
        /// В соответствии с базой данных файл билдера принимает следующие коды (в числовые и 
        /// текстовые константы их преобразовывает сам билдер):
        ///     '1' - 'Отказ клиента',
        ///     '2' - 'Неверный шифр',
        ///     '3' - 'Лишние цифры',
        ///     '4' - 'Ошибка при кодировании операции подразделением',
        ///     '5' - 'Перенос в lot-файл',
        ///     '6' - 'Неустановленное основание для аннулирования',
        ///     '7' - 'Операция приостановлена',
        ///     '8' - 'Поручение отменено клиентом',
        ///     '9' - 'Ошибочное обозначение позиции 322',
        ///     '10' - 'Отсутствие информации на поступившую корректировку',
        ///     '99' - 'Прочие'.
        /// </summary>
        string CancelReasonCode { get;}
        /// <summary>
        /// Дата расторжения сделки. В файле формируется как строка, размер которой
        /// в каждом конкретной ситуации зависит от введённых в базу данных 
        /// компонент - месяца и года из полей DB8d.OpDateCancelMonth и DB8d.OpDateCancelYear:
        /// если заполнено только поле DB8d.OpDateCancelYear - строка формируется в формате 'си-маска'
        /// без знаков препинания, в формате si - 'yywwww',
        /// если оба поля заполнены - строка формируется в формате si - 'yymmww'.
        /// </summary>
        DateTime CancelDate { get; }
        /// <summary>
        /// Признак реализации сделки.
        /// </summary>
        Nullable<int> MoneySign { get; }
        /// <summary>
        /// Признак использования наличными.
        /// </summary>
        Nullable<int> CashSign { get; }
        /// <summary>
        /// Тип организации.
        /// </summary>
        Nullable<int> OrganizationType { get; }
    }

    /// <summary>
    /// Представляет первичный документ операции <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStoplistEntryOperationPrimaryDocument : IBaseObject
    {
        /// <summary>
        /// Тип документа.
        /// </summary>
        Decimal DocType { get; }
        /// <summary>
        /// Тип документа в текстовом представлении.
        /// </summary>
        string DocTypeName { get;}
        /// <summary>
        /// Дата создания.
        /// </summary>
        DateTime CreateDate { get; }
        /// <summary>
        /// Номер документа.
        /// </summary>
        string Number { get; }
    }

    /// <summary>
    /// Представляет категорию и код странной операции <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStoplistEntryOperationStrangeCode : IBaseObject
    {
        /// <summary>
        /// Код категории.
        /// </summary>
        Decimal Category { get; }
        /// <summary>
        /// Код само странной операции.
        /// </summary>
        Decimal Code { get; }
        /// <summary>
        /// Описание.
        /// </summary>
        string Description { get;}
    }

    /// <summary>
    /// Представляет группу имен <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryNames : IBaseObjectCollection<IStoplistEntryName>
    {
        /// <summary>
        /// Основное имя.
        /// </summary>
        IStoplistEntryName MainName { get;}
        /// <summary>
        /// Альтернативные имена.
        /// </summary>
        IList<IStoplistEntryName> AlternativeNames { get;}
    }

    /// <summary>
    /// Представляет имя <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryName : IStoplistEntryAttributeObsolete
    {
        /// <summary>
        /// Тип имени.
        /// </summary>
        StoplistEntryNameType NameType { get;}
        /// <summary>
        /// Тип имени организации (альтернативное имя):
        /// null – прочее,
        /// 7 – аббревиатура, 9 – наименование.
        /// </summary>
        Nullable<StoplistEntryAlternativeNameType> AlternativeNameType { get;}
        /// <summary>
        /// Описание.
        /// </summary>
        string Remark { get; }
        /// <summary>
        /// Строковое представление имени.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Представляет заголовок документа, удостоверяющего личность записи списка
    /// контроля операций (СКО).
    /// </summary>
    public interface IStoplistEntryIdentDocType: IBaseObject
    {
        /// <summary>
        /// Идентификатор типа.
        /// </summary>
        int TypeID { get; }
        /// <summary>
        /// Наименование.
        /// </summary>
        string TypeName { get; }
    }

    /// <summary>
    /// Представляет документ, удостоверяющий личность записи списка
    /// контроля операций (СКО).
    /// </summary>
    public interface IStoplistEntryIdentDoc: IBaseObject
    {
        /// <summary>
        /// Тип документа.
        /// </summary>
        IStoplistEntryIdentDocType DocumentType { get;}
        /// <summary>
        /// Серия документа.
        /// </summary>
        string Series { get;}
        /// <summary>
        /// Номер документа.
        /// </summary>
        string Number { get;}
        /// <summary>
        /// Место и дата выдачи документа.
        /// </summary>
        string PlaceAndDateOfIssue { get;}
    }

    /// <summary>
    /// Представляет номера различных документов, удостоверяющих личности 
    /// <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryIdentDocRange : IBaseObject
    {
        /// <summary>
        /// Тип документа.
        /// </summary>
        IStoplistEntryIdentDocType DocumentType { get; }
        /// <summary>
        /// Тип диапазона.
        /// </summary>
        StoplistEntryIdentDocRangeType RangeType { get; }
        /// <summary>
        /// Серия документа. Однако, всё же некоторые иностранцы используют что-то
        /// вроде "серии" как для своих документов, удостоверяющих личность, так и для прочих
        /// документов различных образцов (например, вида на жительство) - 
        /// заполняться может любое значение, на усмотрение Заказчика.
        /// </summary>
        string Series { get; }
        /// <summary>
        /// Номер, с которого начинается диапазон документов, удостоверяющих личность.
        /// </summary>
        string RangeStart { get; }
        /// <summary>
        /// Номер, которым заканчивается диапазон документов, удостоверяющих личность.
        /// </summary>
        string RangeEnd { get; }
        /// <summary>
        /// Информация о месте и дате выдачи документа.
        /// </summary>
        string PlaceAndDateOfIssue { get; }
    }

    /// <summary>
    /// Представляет роль <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryRole : IStoplistEntryAttribute
    {
        /// <summary>
        /// Тип роли.
        /// </summary>
        string Type { get; }
        /// <summary>
        /// Категория:
        /// для ссылки в поле PersonRelationOrganization.Program, STO.Note, MemberRelationLink.Category
        /// будет передаваться значение "CR_Pres" (Exec_Pres - для руководителя);
        /// для ссылки в поле PersonRelationOrganization.Program, MemberRelationLink.Category
        /// будет передаваться значение "BO_Fond" (Fonder - для учредителя).
        /// </summary>
        string Category { get; }
        /// <summary>
        /// Title - должность, она же позиция. Для человека берётся из строки table.Position,
        /// для организации подставляется стандартное значение.
        /// Существует ограничение на длину - 320 байт (см. типы данных) без завершающего нуля.
        /// </summary>
        string Title { get; }
        /// <summary>
        /// Comment - программа.
        /// Для человека в поле DB8d.PersonRelationOrganization.Program подстовляется курсор
        /// как ссылка с конструктом хранимой процедуры.
        /// Существует ограничение на длину - 80 байт (см. типы данных в коде) без завершающего нуля.
        /// </summary>
        string Comment { get; }
        /// <summary>
        /// День начала действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> FromDay { get; }
        /// <summary>
        /// Месяц начала действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> FromMonth { get; }
        /// <summary>
        /// Год начала действия. В core всегда заполняется.
        /// </summary>
        Nullable<int> FromYear { get; }
        /// <summary>
        /// День окончания действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> ToDay { get; }
        /// <summary>
        /// Месяц окончания действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> ToMonth { get; }
        /// <summary>
        /// Год окончания действия. Устанавливется, если определено.
        /// </summary>
        Nullable<int> ToYear { get; }
    }

    /// <summary>
    /// Представляет санкции, наложенные на <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntrySanction : IStoplistEntryAttribute
    {
        /// <summary>
        /// Idref - ссылка.
        /// Для человека берется из поля Person.BanceRef, для организации - из поля Organization.SanctionsList.
        /// Существует ограничение на длину - 36 байт (см. типы данных) без завершающего нуля.
        /// </summary>
        string ListReference { get; }
        /// <summary>
        /// Comment - дополнительная информация.
        /// Для человека это поле имеет тип memo и берется из поля Person.AdditionalInfo.
        /// Для организации заполняется вручную - это поле не обязательно к заполнению.
        /// Существует ограничение на длину - 320 байт (см. типы данных) без завершающего нуля.
        /// </summary>
        string Comment { get; }
        /// <summary>
        /// День начала действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> FromDay { get; }
        /// <summary>
        /// Месяц начала действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> FromMonth { get; }
        /// <summary>
        /// Год начала действия. В core всегда заполняется.
        /// </summary>
        Nullable<int> FromYear { get; }
        /// <summary>
        /// День окончания действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> ToDay { get; }
        /// <summary>
        /// Месяц окончания действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> ToMonth { get; }
        /// <summary>
        /// Год окончания действия. Заполняется, если определено.
        /// </summary>
        Nullable<int> ToYear { get; }
    }

    /// <summary>
    /// Представляет срабатывание записи стоплиста для клиента.
    /// </summary>
    public interface IStoplistMatch : IObject, IName
    {
        /// <summary>
        /// Ссылка на запись в стоплисте.
        /// </summary>
        Decimal StoplistEntryID { get; }
        /// <summary>
        /// Ссылка на идентификатор стоп-листа, в котором было найдено соответствие.
        /// </summary>
        Decimal StoplistID { get; }
        /// <summary>
        /// Порядковый номер записи в стоп-листе, для которого было зафиксировано
        /// соответствие.
        /// </summary>
        decimal StoplistSubjectNumber { get; }
        /// <summary>
        /// Идентификатор клиента, для которого было найдено соответствие.
        /// </summary>
        decimal MemberID { get; }
        /// <summary>
        /// Статус клиента.
        /// </summary>
        RObjectStandardTypes MemberStatus { get; }
        /// <summary>
        /// Дата проверки.
        /// </summary>
        DateTime MatchDate { get; }
        /// <summary>
        /// Комментарий.
        /// </summary>
        string Remark { get; }
        /// <summary>
        /// Битовая маска, описывающая как была найдена запись стоп-листа.
        /// </summary>
        decimal Mask { get; }
        /// <summary>
        /// Статус проверки.
        /// </summary>
        StoplistMatchStatus MatchStatus { get; }
        /// <summary>
        /// Не заполняется.
        /// </summary>
        Nullable<float> MatchingCoefficient { get; }
        /// <summary>
        /// ИД диапазона по которому сработала проверка.
        /// </summary>
        decimal ByDocumentsRange { get; }
    }

    /// <summary>
    /// Представляет дополненное срабатывание записи стоплиста для клиента.
    /// </summary>
    public interface IStoplistMatchExtended : QUARATOR.FinancialMonitoring.IStoplistMatch
    {
        /// <summary>
        /// Ссылка на запись в стоплисте.
        /// </summary>
        QUARATOR.FinancialMonitoring.IStoplistEntry StoplistEntry { get;}
        /// <summary>
        /// Ссылка на потенциального клиента или клиента, для которого 
        /// было найдено соответствия.
        /// </summary>
        QUARATOR.Business.Client.INatural Client { get;}
    }

    /// <summary>
    /// Представляет коллекцию срабатываний.
    /// </summary>
    public  interface IStoplistMatchesList : IList<IStoplistMatchExtended>
    {
        /// <summary>
        /// Коллекция СКО.
        /// </summary>
        IList<IStoplist> Stoplists { get; }
        /// <summary>
        /// Перезагружает файл.
        /// </summary>
        void Load();
    }
}
