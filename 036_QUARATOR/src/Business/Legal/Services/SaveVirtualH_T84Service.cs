using System;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.DynamicInfo;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal;

namespace QUARATOR.Business.Legal.Services
{
    /// <summary>
    /// Writes one company snapshot into the temporary history table; each property below sends one
    /// field taken from Legal.
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_H_T84", AutoAddErrorParam = false)]
    class SaveVirtualH_T84Service : RExecServiceAdapter
    {
        #region Конструторы
        /// <summary>
        /// The company must not be null, since every getter reads from it; the snapshot version can
        /// be null.
        /// </summary>
        public SaveVirtualH_T84Service(RHistoricalLegal legal,decimal ? tmpHTID , string JRFLString)
        {
            this.Legal = legal;
            this.TmpHTID = tmpHTID;
            // The flag string is passed in from outside and is not read from the company.
            JRFL = JRFLString;
          
           
        }
        #endregion Конструторы
        #region Свойства
        /// <summary>
        /// Kept out of the parameter list; it only feeds the getters below.
        /// </summary>
        [RNonServiceProperty]
        private RHistoricalLegal Legal { get; set; }

        /// <summary>
        /// Номер версии объекта
        /// </summary>
        [RServiceProperty("HTID")]
        private decimal ?  TmpHTID { get; set; }

        /// <summary>
        /// Идентификатор юридического лица
        /// </summary>
        [RServiceProperty("JPID")]
        private decimal? JPID { get { return this.Legal.LegalId; }}

        /// <summary>
        /// Наименование юридического лица
        /// </summary>
        [RServiceProperty("JPNM")]
        private string JPNM { get { return this.Legal.Name; } }

        /// <summary>
        /// Вид деятельности
        /// </summary>
        [RServiceProperty("JPAW")]
        private decimal? JPAW { get { return (decimal?)this.Legal.ActivityWay; } }

        /// <summary>
        /// Код банка / филиала, в котором период офисного обслуживания
        /// </summary>
        [RServiceProperty("SBCD")]
        private decimal? SBCD { get { return this.Legal.Bank == null ? null : (decimal?)this.Legal.Bank.ID; } }

        /// <summary>
        /// ИНН
        /// </summary>
        [RServiceProperty("CINN")]
        private string CINN { get { return this.Legal.INN; } }

        /// <summary>
        /// Код причины постановки на учет
        /// </summary>
        [RServiceProperty("CKPP")]
        private string CKPP { get { return this.Legal.CodeOfRegistration; } }

        /// <summary>
        /// Основание деятельности
        /// </summary>
        [RServiceProperty("AACT")]
        private decimal? AACT { get { return this.Legal.ActivityBasis == null ? null : (decimal?)this.Legal.ActivityBasis.ID; } }

        /// <summary>
        /// Код клиента
        /// </summary>
        [RServiceProperty("CLID")]
        private decimal? CLID { get { return this.Legal.Client == null ? null : (decimal?)this.Legal.Client.ID; } }

        /// <summary>
        /// Код государства
        /// </summary>
        [RServiceProperty("CNTR")]
        private decimal? CNTR { get { return this.Legal.Country == null ? null : (decimal?)this.Legal.Country.ID; } }

        /// <summary>
        /// Дата и время регистрации
        /// </summary>
        [RServiceProperty("DTST")]
        private DateTime? DTST { get { return this.Legal.StateRegistrationDate; } }
        /// <summary>
        /// Код валюты, в которой определен размер уставного фонда
        /// </summary>
        [RServiceProperty("FOCR")]
        private decimal? FOCR { get { return (this.Legal.DeclaredStatutoryFund == null || this.Legal.DeclaredStatutoryFund.Currency == null) ? null : (decimal?)this.Legal.DeclaredStatutoryFund.Currency.ID; } }
        /// <summary>
        /// Размер декларируемого уставного фонда
        /// </summary>
        [RServiceProperty("FODE")]
        private decimal? FODE { get { return this.Legal.DeclaredStatutoryFund == null ? null : this.Legal.DeclaredStatutoryFund.AmountInMinimalUnit; } }
        /// <summary>
        /// Размер фактически оплаченного уставного фонда
        /// </summary>
        [RServiceProperty("FORE")]
        private decimal? FORE { get { return this.Legal.StatutoryFund == null ? null : this.Legal.StatutoryFund.AmountInMinimalUnit; } }
        /// <summary>
        /// Значимое поле: первый символ - признак платежеспособности юридического лица
        /// </summary>
        [RServiceProperty("JRFL")]
        private string JRFL { get; set; }
        /// <summary>
        /// Официально присвоенное юридическому лицу международное название
        /// </summary>
        [RServiceProperty("LANM")]
        private string LANM { get { return this.Legal.InternationalName; } }
        /// <summary>
        /// Номер налоговой инспекции
        /// </summary>
        [RServiceProperty("NAIN")]
        private decimal? NAIN { get { return this.Legal.TaxInspectorateNumber; } }
        /// <summary>
        /// Основный государственный регистрационный номер Российской Федерации
        /// </summary>
        [RServiceProperty("OGRN")]
        private string OGRN { get { return this.Legal.RussianGovernmentRegistrationNumber; } }
        /// <summary>
        /// Код по ОКФС
        /// </summary>
        [RServiceProperty("OKFS")]
        private decimal? OKFS { get { return (this.Legal.ClassifierPatternOfOwnership == null) ? null : (decimal?)this.Legal.ClassifierPatternOfOwnership.ID; } }
        /// <summary>
        /// Код по ОКОПФ
        /// </summary>
        [RServiceProperty("OKPF")]
        private decimal? OKPF { get { return (this.Legal.ClassifierOfOrganizationalForm == null) ? null : (decimal?)this.Legal.ClassifierOfOrganizationalForm.ID; } }
        /// <summary>
        /// Идентификатор сотрудника банка, который ввел данные в систему. Формируется автоматически
        /// </summary>
        [RServiceProperty("OPRI")]
        private decimal? OPRI { get { return (this.Legal.Creator == null) ? null : (decimal?)this.Legal.Creator.ID; } }
        /// <summary>
        /// Код подразделения банка, сотрудником которого был введен код
        /// </summary>
        [RServiceProperty("OWID")]
        private decimal? OWID { get { return (this.Legal.Department == null) ? null : (decimal?)this.Legal.Department.ID; } }
        /// <summary>
        /// Дата выдачи карточки с образцами подписей и оттиска печати
        /// </summary>
        [RServiceProperty("REDA")]
        private DateTime? REDA { get { return this.Legal.BillDate; } }
        /// <summary>
        /// Номер карточки с образцами подписей и оттиска печати
        /// </summary>
        [RServiceProperty("RENU")]
        private decimal? RENU { get { return this.Legal.BillNumber; } }
        /// <summary>
        /// Серия карточки с образцами подписей и оттиска печати
        /// </summary>
        [RServiceProperty("RESR")]
        private string RESR { get { return this.Legal.BillSeries; } }
        /// <summary>
        /// Краткое наименование юридического лица
        /// </summary>
        [RServiceProperty("SHNM")]
        private string SHNM { get { return this.Legal.ShortName; } }
        /// <summary>
        /// Теги
        /// </summary>
        [RServiceProperty("TAGO")]
        private decimal? TAGO { get { return this.Legal.Tag; } }
        /// <summary>
        /// Код ОКПО
        /// </summary>
        [RServiceProperty("OKPO")]
        private string OKPO { get { return this.Legal.ClassifierOfEnterpriseAndOrganization; } }
        /// <summary>
        /// Код причины постановки ИО на учет
        /// </summary>
        [RServiceProperty("CKIO")]
        private string CKIO { get { return this.Legal.CodeOfForeignOrganization; } }
        /// <summary>
        /// Серия свидетельства о внесении записи в Единый государственный реестр юридических лиц
        /// </summary>
        [RServiceProperty("RESS")]
        private string RESS { get { return this.Legal.StateRegistrationSeries; } }
        /// <summary>
        /// Номер свидетельства о внесении записи в Единый государственный реестр юридических лиц
        /// </summary>
        [RServiceProperty("RESN")]
        private string RESN { get { return this.Legal.StateRegistrationNumber; } }
        /// <summary>
        /// Дата и время регистрации юридического лица
        /// </summary>
        [RServiceProperty("RESD")]
        private DateTime? RESD { get { return this.Legal.StateRegistrationDate; } }
        /// <summary>
        /// Код по ОКВЭД
        /// </summary>
        [RServiceProperty("OKVD")]
        private string OKVD { get { return this.Legal.OKVED; } }
        /// <summary>
        /// Номер регистрационной палаты
        /// </summary>
        [RServiceProperty("RHCT")]
        private string RHCT { get { return this.Legal.RegHallNumber; } }
        /// <summary>
        /// Дата ввода данных регистрационной палаты
        /// </summary>
        [RServiceProperty("RHDT")]
        private DateTime? RHDT { get { return this.Legal.RegHallDate; } }
        /// <summary>
        /// Код класса
        /// </summary>
        [RServiceProperty("TPID")]
        private decimal? TPID { get { return (decimal?)this.Legal.TypeID; } }
        /// <summary>
        /// Финансово-хозяйственная деятельность
        /// </summary>
        [RServiceProperty("KFHD")]
        private decimal? KFHD { get { return this.Legal.FinancialEconomicActivity == null ? null : (decimal?)this.Legal.FinancialEconomicActivity.ID; } }


        #endregion Свойства  

    }
}
