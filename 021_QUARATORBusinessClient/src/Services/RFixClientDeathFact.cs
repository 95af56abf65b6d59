using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис "Изменения в договоре касательно клиента: фиксация факта смерти клиента"
    /// </summary>
    [RServiceName("PERSON.FixClientDeathFact")]
    internal class RFixClientDeathFact : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="client">Клиент</param>
        /// <param name="scriptState">Состояние скрипта.</param>
        public RFixClientDeathFact(RClient client, IScriptState scriptState)
        {
            Client = client;
            ScriptState = scriptState;
        }

        /// <summary>
        /// Клиент
        /// </summary>
        [RNonServiceProperty]
        public RClient Client { get; set; }

        /// <summary>
        /// Состояние скрипта.
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        /// <summary>
        /// Свидетельство о смерти клиента
        /// </summary>
        [RNonServiceProperty]
        private RClientIdentDoc DeathCertificate
        {
            // Found by document type 25 on every read, so each certificate field below repeats the
            // lookup.
            get { return Client.IdentDocs.FindByDocumentType(25); }
        }

        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal CLID
        {
            get { return Client.ID; }
        }

        /// <summary>
        /// Дата смерти клиента
        /// </summary>
        [RServiceProperty("p_dtDETH")]
        private DateTime? DETH
        {
            get { return Client.DeathDate; }
        }

        /// <summary>
        /// Серия свидетельства о смерти клиента
        /// </summary>
        [RServiceProperty("p_sPSER")]
        private string PSER
        {
            get
            {
                // When there is no certificate, empty strings and null dates are sent, so a death
                // can be recorded without one.
                return (DeathCertificate != null) ? DeathCertificate.Series : string.Empty;
            }
        }

        /// <summary>
        /// Номер свидетельства о смерти клиента
        /// </summary>
        [RServiceProperty("p_sPNUM")]
        private string PNUM
        {
            get
            {
                return (DeathCertificate != null) ? DeathCertificate.Number : string.Empty;
            }
        }

        /// <summary>
        /// Организация, выдавшая свидетельство о смерти
        /// </summary>
        [RServiceProperty("p_sPORG")]
        private string PORG
        {
            get
            {
                return (DeathCertificate != null) ? DeathCertificate.Organization : string.Empty;
            }
        }

        /// <summary>
        /// Дата выдачи свидетельства о смерти
        /// </summary>
        [RServiceProperty("p_dtPDAT")]
        private DateTime? PDAT
        {
            get
            {
                // The null branch keeps the conditional expression typed as a nullable date.
                return (DeathCertificate != null) ? DeathCertificate.EmissionDate : null;
            }
        }

        /// <summary>
        /// Код организации, выдавшей свидетельство о смерти
        /// </summary>
        [RServiceProperty("p_sDEPC")]
        private string DEPC
        {
            get
            {
                return (DeathCertificate != null) ? DeathCertificate.OrganizationCode : string.Empty;
            }
        }

        /// <summary>
        /// Id операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get { return ScriptState.OPID; }
        }

        /// <summary>
        /// Id операции в истории операционного дня
        /// </summary>
        [RServiceProperty("p_nPHID")]
        private decimal OperationPHID
        {
            get { return ScriptState.PHID; }
        }

        /// <summary>
        /// Id документа ЦБ операции
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get
            {
                decimal? seid = null;
                // An ID is sent only when the operation has exactly one document; with none or
                // several, null is sent.
                if (ScriptState.OperationDocuments.Count == 1)
                {
                    seid = ScriptState.OperationDocuments[0].ID;
                }

                return seid;
            }
        }

        /// <summary>
        /// Id Ордера ЦБ на операцию
        /// </summary>
        [RServiceProperty("p_nEMID")]
        private decimal? EMID
        {
            get { return ScriptState.EMID; }
        }
    }
}
