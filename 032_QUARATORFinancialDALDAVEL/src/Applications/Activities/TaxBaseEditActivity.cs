/*
 * Shared start-up for phase activities that edit one tax register record of the type given to the
 * constructor. OnStarting accepts zero or one operation documents. In edit mode it takes the
 * document's object as the record to edit. For a new record it derives the client, date, owner and
 * agent from client data or from a linked profit record. Derived activities read these public
 * properties when they build their view models. Setup errors go to the script's error collection
 * and terminate the activity, yet base start-up still runs.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial.TaxAccounting.Record;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.TaxAccounting;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using System.Collections.Generic;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Базовая активность редактирования элемента регистра ИНБ
    /// </summary>
    public class TaxBaseEditActivity : RBasePhaseActivity
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="type">тип элемента регистра</param>
        public TaxBaseEditActivity(IScriptState scriptState, RObjectStandardTypes type) : base(scriptState)
        { _typeid = (long)type; }

        /// <summary>
        /// The record type this activity edits; in edit mode the source object type must equal it.
        /// </summary>
        private readonly Int64  _typeid;

        /// <summary>
        /// Начало работы активности
        /// </summary>
        /// <param name="parameters">параметры</param>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters parameters)
        {
            // The count is read once, and a value of zero switches the source from a document to
            // the client parameter.
            var nc = ScriptState.OperationDocuments.Count;
            try
            {
                // More than one document is rejected, and the error carries the operation ID.
                if (ScriptState.OperationDocuments.Count > 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                // With no document the source counts as client standing data, so nc == 0 gives
                // type ClientStandingData and key ParamClientId.
                var docType = nc == 0 ? (long)RObjectStandardTypes.ClientStandingData : ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                // The single document is cast to IDraftOperationDocument; an InvalidCastException
                // would not be caught below, since only RGeneralException is handled.
                var opkey = nc == 0 ? ParamClientId : ((QUARATOR.Business.BankOperation.IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                // Any mode other than EditMode, including 0 when the parameter has no value,
                // follows the new-record path.
                if (WorkingMode == ViewModelEditMode.EditMode)
                {
                    // The record ID comes from the source only when its type matches. With no
                    // document this fails unless the edited type is ClientStandingData itself, and
                    // the message states which case occurred.
                    if (docType == _typeid) 
                        RecordId = opkey;
                    else
                        throw new RGeneralException(nc == 0 ? "Отсутствует операционный документ" : "Некорректный тип объекта");
                }
                else  // новая запись
                { 
                    // Client data source: a non-zero year Y sets the date to 1 January of Y,
                    // otherwise the operational day date is used. A non-zero agent ID replaces the
                    // script owner and also becomes Jpid.
                    if (docType == (long)RObjectStandardTypes.ClientStandingData) // УК
                    {
                        ClientId =  opkey;
                        OperDate = ParamTaxYear == 0 ? ScriptState.ODDT : new DateTime((int)ParamTaxYear, 1, 1);
                        OperOwid =  ParamAgentId == 0 ? ScriptState.OWID : ParamAgentId;
                        Jpid = ParamAgentId == 0 ? 0 : ParamAgentId;
                    }

                    // Profit record source: the record is loaded and kept in Profit so derived
                    // activities can link to it. Client and agent come from it, and OperDate
                    // changes only when Apdt has a value.
                    if (docType == (long)RObjectStandardTypes.TaxProfitRecord)  // профит
                    {
                        Profit = RBusinessObjectFactory.Current.GetObject<RTaxProfitRecord>(opkey);
                        ClientId = Profit.Client.ID;
                        OperId = ScriptState.OPID;
                        if (Profit.Apdt.HasValue)
                            OperDate = Profit.Apdt.Value;
                        OperOwid = Profit.TaxAgent.ID;
                        Jpid = 0;
                    }

                    // A document of any other type assigns no client in either branch, so it ends
                    // here unless ClientId was already set.
                    if (ClientId == 0)
                        throw new RGeneralException("Не задан клиент");

                    // A zero RecordId tells derived activities to create a record rather than load
                    // one.
                    RecordId = 0;
                    OperId = ScriptState.OPID;
                }
            }
            catch (RGeneralException ex)
            {
                // Errors are moved into the script state instead of propagating; Terminate is
                // called, but execution continues to the base call below.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Terminate();
            }

            // Runs on both the success path and the error path.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// рабочий режим
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModeProperty { get; set; }

        /// <summary>
        /// рабочий режим
        /// </summary>
        public ViewModelEditMode WorkingMode { get{return WorkingModeProperty.Value == null ? 0 : (ViewModelEditMode)WorkingModeProperty.Value;} set{WorkingModeProperty.Value = (decimal)value;}}

        /// <summary>
        /// ID клиента
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКлиента")]
        protected NumberWrapper ClientIdProperty { get; set; }

        /// <summary>
        /// ID клиента
        /// </summary>
        protected decimal ParamClientId { get { return ClientIdProperty.Value ?? 0; } }

        /// <summary>
        /// ID агента
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдАгента")]
        protected NumberWrapper AgentIdProperty { get; set; }

        /// <summary>
        /// ID агента
        /// </summary>
        protected decimal ParamAgentId { get { return AgentIdProperty == null ? 0 : (AgentIdProperty.Value ?? 0); } }

        /// <summary>
        /// год
        /// </summary>
        [ActivityParameter(AlternativeName = "НомерГода")]
        protected NumberWrapper TaxYearProperty { get; set; }

        /// <summary>
        /// год
        /// </summary>
        protected decimal  ParamTaxYear { get { return TaxYearProperty == null ? 0 : (TaxYearProperty.Value ?? 0); } }

        /// <summary>
        /// ID клиента
        /// </summary>
        public decimal ClientId { get; set; }

        /// <summary>
        /// ID записи
        /// </summary>
        public decimal RecordId { get; set; }

        /// <summary>
        /// ID операции
        /// </summary>
        public decimal OperId { get; set; }

        /// <summary>
        /// дата операции
        /// </summary>
        public DateTime OperDate { get; set; }

        /// <summary>
        /// подразделение операции
        /// </summary>
        public decimal OperOwid { get; set; }

        /// <summary>
        /// агент операции
        /// </summary>
        public decimal Jpid { get; set; }

        /// <summary>
        /// профит
        /// </summary>
        public RTaxProfitRecord  Profit { get; set; }
    }
}
