using System;
using System.Xml.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Business.Provider.DALDAVEL.Response;
using QUARATOR.Common;
using QUARATOR.Payment.DALDAVEL.Model.Service;

namespace QUARATOR.Payment.DALDAVEL.Model {
    /// <summary>
    /// Обработчик ограничений участников системы МИГОМ
    /// </summary>
    public class MigomLimitManager: IMigomLimitManager {
        #region Constructors
        /// <summary>
        /// Создает экземпляр обработчика ограничений МИГОМ
        /// </summary>
        /// <param name="provider">Провайдер(сессия)</param>
        public MigomLimitManager(IRSaveProvider provider) {
            this.provider = provider;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Получение ограничений от указанного участника
        /// </summary>
        /// <param name="nOWID">Идентификатор ЮЛ</param>
        /// <param name="nEMID">Идентификатор эмитента</param>
        /// <returns>Записанные в наборе микроконфигурации значения лимита</returns>
        public XDocument RequestParticipantLimits(decimal nOWID, decimal nEMID) {
            lr.OWID = nOWID;
            lr.EMID = nEMID;
            lr.Execute(provider);
            // XDocument.Parse throws if the procedure returns null or text that is not well-formed
            // XML.
            return XDocument.Parse(lr.RequestedLimit);
        }

        /// <summary>
        /// Получает ограничение подразделения и его валюту
        /// </summary>
        /// <param name="ltype">Тип ограничения</param>
        /// <param name="owid">Идентификатор ЮЛ</param>
        /// <param name="currency">Валюта лимита</param>
        /// <param name="fixedLimit">Установленное значение лимита</param>
        /// <param name="unusedLimit">Доступный объем лимита</param>
        public void GetCurrentLimits(decimal ltype, decimal owid, out ICurrency currency, out decimal? fixedLimit, out decimal? unusedLimit) {
            // The limit belongs to the parent owner of the department found by owid, not to that
            // department itself. An unknown owid, or a department without a parent owner, ends in
            // the exception below.
            IDepartment foundDepartment = RDepartmentCollection.DepartmentsCollection.Find(d => d.ID == owid);
            IDepartment department = foundDepartment != null ? foundDepartment.ParentOwner : null;
            fixedLimit = null;
            unusedLimit = null;
            currency = null;
            if (department == null) {
                throw new RGeneralException("Ошибка определения подразделения для запроса лимита");
            }
            // LTYP and SBCD stay on the finder object after this call and are reused by
            // CreateLimit.
            lf.LTYP = ltype;
            lf.SBCD = department.Bank.ID;
            lf.Execute(provider);
            // When no limit code is found, the outputs and OBID stay null.
            OBID = lf.OBID;
            if (lf.OBID != null) {
                RObjectRestriction restriction = new RObjectRestriction(OBID.Value);
                currency = restriction.SourceSum.Currency;
                fixedLimit = restriction.SourceSum.AmountInMinimalUnit;
                // Amounts are in minimal units of the currency. A set limit of 500000 with 120000
                // already taken gives 380000 available.
                unusedLimit = restriction.SourceSum.AmountInMinimalUnit - restriction.TempSum.AmountInMinimalUnit;
            }
        }

        /// <summary>
        /// Установка лимитов указанного участника
        /// </summary>
        /// <param name="opid">Идентификатор объекта операции</param>
        /// <param name="phid">Вид операции</param>
        /// <param name="emid">Идентификатор эмитента участника</param>
        /// <param name="seid">Идентификатор объекта статистики(может быть null если задан opid)</param>
        /// <param name="obid">Идентификатор объекта ограничений</param>
        /// <param name="date">Дата начала ограничения</param>
        /// <param name="newSum">Лимит суммы</param>
        /// <param name="newCnt">Лимит количества</param>
        public void SetLimit(decimal opid, decimal phid, decimal emid, decimal? seid, decimal obid, DateTime date, decimal? newSum, decimal? newCnt) {
            ls.OPID = opid;
            ls.PHID = phid;
            ls.EMID = emid;
            ls.SEID = seid;
            ls.OBID = obid;
            ls.DATE = date;
            ls.NEWSUM = newSum;
            ls.NEWCNT = newCnt;
            ls.Execute(provider);
        }

        /// <summary>
        /// Отмена выставленного лимита
        /// </summary>
        /// <param name="opid">Идентификатор объекта операции</param>
        /// <param name="phid">Вид операции</param>
        /// <param name="emid">Идентификатор Эм-Участника</param>
        /// <param name="seid">Идентификатор объекта статистики(может быть null если задан opid)</param>
        /// <param name="obid">Идентификатор объекта ограничения</param>
        public void BackSetLimit(decimal opid, decimal phid, decimal emid, decimal? seid, decimal obid) {
            lsb.OPID = opid;
            lsb.PHID = phid;
            lsb.EMID = emid;
            lsb.SEID = seid;
            lsb.OBID = obid;
            lsb.Execute(provider);
        }

        /// <summary>
        /// Создание ограничения
        /// </summary>
        /// <param name="opid">Идентификатор объекта операции</param>
        /// <param name="phid">Вид операции</param>
        /// <param name="emid">Идентификатор Эм-Участника</param>
        /// <param name="seid">Идентификатор объекта статистики(может быть null если задан opid)</param>
        /// <param name="owid">Идентификатор подразделения - создателя ограничения</param>
        /// <param name="ltype">Тип ограничения</param>
        /// <param name="curc">Валюта ограничения</param>
        /// <param name="date">Дата начала ограничения</param>
        /// <returns>Идентификатор ограничения</returns>
        public decimal CreateLimit(decimal opid, decimal phid, decimal emid, decimal? seid, decimal owid, decimal ltype, decimal curc, DateTime date) {
            // Type and bank code come from the finder as filled by the last GetCurrentLimits call,
            // so that call must come first on this manager.
            lc.LTYP = lf.LTYP;
            lc.SBCD = lf.SBCD;
            lc.OPID = opid;
            lc.PHID = phid;
            lc.EMID = emid;
            lc.SEID = seid;
            lc.DATE = date;
            lc.CURR = curc;
            lc.Execute(provider);
            return lc.OBID;
        }

        /// <summary>
        /// Получает идентификатор объекта лимита текущего подразделения
        /// </summary>
        public decimal? OBID {get; set;}

        #endregion
        #region Privates

        /// <summary>
        /// One service object of each kind lives as long as the manager and is refilled on every
        /// call. Calls on one manager must therefore not overlap, and values from one call stay on
        /// the object until the next.
        /// </summary>
        MigomLimitRequester lr = new MigomLimitRequester();
        MigomLimitSetter ls = new MigomLimitSetter();
        MigomLimitSetterBack lsb = new MigomLimitSetterBack();
        MigomLimitCreator lc = new MigomLimitCreator();
        MigomLimitCodeFinder lf = new MigomLimitCodeFinder();

        IRSaveProvider provider;

        #endregion
    }
}
