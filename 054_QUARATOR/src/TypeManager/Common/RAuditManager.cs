/*
 * Saves audit facts for a single object, a sequence of objects, report results, explicit object
 * links, or a fact with no objects. The public entry points only create and start an
 * RAuditManagerActivity, which later calls back one AuditInActivity overload. That overload stores
 * the script state, picks the audit place and asks the server once whether the place is audited.
 * It then builds a string of type:id^ pairs and hands it to RFixAuditFactAdapter. ScriptState, the
 * audit place and the cached enable flag are instance fields that each call overwrites, so
 * ScriptState has to be set before the place is initialised.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Activity.Core;

namespace QUARATOR.TypeManager.Common
{
    #region AuditManager

    /// <summary>
    /// Класс, предоставляющий сервисы аудита объектов (аудиторских фактов)
    /// </summary>
    public class RAuditManager : IAuditManager
    {
        #region Приватные поля

        /// <summary>
        /// Приватное поле для <see cref="IsAuditEnable"/>
        /// </summary>
        private decimal m_IsAuditEnable = -1;

        /// <summary>
        /// Приватное поле для AuditPlaceID
        /// </summary>
        private decimal m_AuditPlaceID;

        /// <summary>
        /// Приватное поле для AuditPlaceTypeID
        /// </summary>
        private decimal m_AuditPlaceTypeID;

        /// <summary>
        /// Приватное поле для <see cref="ScriptState"/>
        /// </summary>
        private IScriptState m_ScriptState;

        /// <summary>
        /// Приватное поле для <see cref="Comment"/>
        /// </summary>
        private string m_Comment = "";

        /// <summary>
        /// Приватное поле для ExpressionText
        /// </summary>
        private string m_ExpressionText;


        #endregion

        #region Свойства доступа

        /// <summary>
        /// Флаг разрешения использования аудита (включить/выключить)
        /// </summary>
        public bool IsAuditEnable
        {
            get {
                // The value -1 marks "not yet asked"; the server result is cached until the field
                // is reset, which happens whenever the audit place is set again.
                if (m_IsAuditEnable == -1) {
                    RIsPlaceAuditableAdapter adapter = new RIsPlaceAuditableAdapter(m_AuditPlaceID, m_AuditPlaceTypeID);
                    adapter.Execute();
                    m_IsAuditEnable = adapter.IsEnabled;
                }
                // Only a stored 1 counts as enabled; 0 or any other value the server returns reads
                // as disabled.
                return m_IsAuditEnable == 1;
            }
        }

        /// <summary>
        /// Состояние скрипта пользователя
        /// </summary>
        public IScriptState ScriptState
        {
            get { return this.m_ScriptState; }
            set
            {
                this.m_ScriptState = value;
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment
        {
            get { return this.m_Comment; }
            set
            {
                this.m_Comment = value;
            }
        }

        /// <summary>
        /// Представляет текст выражения
        /// </summary>
        public string ExpressionText
        {
            private get { return this.m_ExpressionText; }
            set
            {
                this.m_ExpressionText = value;
            }
        }
        #endregion

        #region Приватные методы

        /// <summary>
        /// Определяет тип и ID отчета для фиксации в аудиторском факте
        /// </summary>
        /// <param name="reportID">ID отчета</param>
        private void InitAuditPlaceByViewModel(decimal reportID)
        {
            // Resetting the cache forces the next IsAuditEnable read to query the server for the
            // new place.
            this.m_IsAuditEnable = -1;
            // A positive report ID makes the report the place, with place type 616. Zero or a
            // negative value, such as the -1 the object audits pass, selects the current typical
            // phase with place type 103.
            if (reportID > 0)
            {
                this.m_AuditPlaceID = reportID;
                this.m_AuditPlaceTypeID = 616;
                return;
            }
            // Reads through ScriptState, so the caller must have assigned it first; every
            // AuditInActivity overload does so on its first line.
            this.m_AuditPlaceID = this.ScriptState.BankOperation.CurrentPhase.TypicalPhase.ID;
            this.m_AuditPlaceTypeID = 103;
        }

        /// <summary>
        /// Проведение с сервером в ассинхронном режиме
        /// </summary>
        public void Audit(object obj,IScriptState scriptState)
        {
            // Audit, AuditReportCollection, AuditObjectLinksCollection and AuditWithoutObjects
            // differ only in the Initialize overload they call; the work happens later in the
            // activity's OnTerminating.
            RAuditManagerActivity runner = RActivityFactory.Current.CreateActivity<RAuditManagerActivity>();
            runner.Initialize(this, obj, scriptState);
            runner.Start();
        }

        /// <summary>
        /// Saves a fact for one object only when both the place and the object itself are audited;
        /// each check is a separate server call.
        /// </summary>
        private void AuditRObject(RObject obj)
        {
            InitAuditPlaceByViewModel(-1);
            if (IsAuditEnable) {
                RIsObjectAuditableAdapter objectAdapter = new RIsObjectAuditableAdapter(obj.ID, obj.TypeID);
                objectAdapter.Execute();
                if (objectAdapter.IsEnabled == 1) {
                    // One pair in the form type:id^ with the ID truncated to a whole number; for
                    // example, TypeID 5 and ID 12 give "5:12^".
                    string LongString = obj.TypeID + ":" + (long)obj.ID + "^";
                    string PLSQL = string.Empty;
                    string parameters = string.Empty;
                    // A single object has no query text or parameters, so both go as empty
                    // strings, with save mode 1.
                    AuditRObjectPairsCollection(PLSQL, parameters, RAuditTypes.SingleObjectAudit, LongString, 1);
                }
            }
        }


        /// <summary>
        /// Формируем длинную строку по всей коллекции объектов
        /// </summary>
        /// <param name="coll">коллекция аудируемых объектов</param>
        private void AuditRObjectCollection(IEnumerable<IObject> coll)
        {
            // Unlike the single-object path, items are not checked one by one; each is written
            // through the auditable-objects dictionary.
            InitAuditPlaceByViewModel(-1);
            if (IsAuditEnable) {
                StringBuilder outClobValue = new StringBuilder(10000);
                foreach (IObject nextItem in coll) {
                    // IDs are cast to long before the dictionary lookup.
                    outClobValue.Append(RAuditableObjectsDictionary.GetStringFindObject((long)nextItem.ID, nextItem.TypeID));
                }
                string PLSQL = string.Empty;
                string parameters = string.Empty;
                // An empty sequence yields an empty string, which AuditRObjectPairsCollection
                // skips, so no fact is saved.
                AuditRObjectPairsCollection(PLSQL, parameters, RAuditTypes.MultiObjectAuditInTypicalPhase, outClobValue.ToString(), 1);
            }
        }

        ///<summary>
        /// Проведение аудита по результату выполнения отчета
        ///</summary>
        ///<param name="reportCollection">Коллекция отчета</param>
        ///<param name="report">Текущий отчет</param>
        ///<param name="scriptState">состояние скрипта</param>
        ///<param name="isAuditInTypicalPhase">Аудит в рамках типовой фазы операции</param>
        public void AuditReportCollection(IRCollection reportCollection,IReport report,IScriptState scriptState,bool isAuditInTypicalPhase = false)
        {
            RAuditManagerActivity runner = RActivityFactory.Current.CreateActivity<RAuditManagerActivity>();
            // The flag only chooses the mode; both modes carry the report and the collection.
            runner.Initialize(this, reportCollection,report, scriptState,isAuditInTypicalPhase ? RAuditTypes.MultiObjectAuditInTypicalPhase : RAuditTypes.MultiObjectAuditInReport);
            runner.Start();
        }

        /// <summary>
        /// Audits an explicit list of object references against a report, carrying the caller's
        /// expression and parameter text in place of a query.
        /// </summary>
        public void AuditObjectLinksCollection(IList<IBDObjectReference> objectLinksCollection, IReport report,
            IScriptState scriptState,string expression,string parametersString)
        {
            RAuditManagerActivity runner = RActivityFactory.Current.CreateActivity<RAuditManagerActivity>();
            runner.Initialize(this, objectLinksCollection, report,
                scriptState, expression, parametersString);
            runner.Start();
        }

        /// <summary>
        /// Same effect as setting Comment; the text goes with every fact saved afterwards until it
        /// is changed.
        /// </summary>
        public virtual void SetAuditComment(string comment)
        {
            m_Comment = comment;
        }

        /// <summary>
        /// Фиксация созданного массива пар ТИП-ИД
        /// </summary>
        /// <param name="clobObjectsLinksCollection">ссылки на объекты , участвующие в проведении</param>
        private void AuditRObjectPairsCollection(string PLSQL, string parameters, RAuditTypes auditType, string clobObjectsLinksCollection, decimal saveMode)
        {
            // An empty pair string means nothing to audit, so no server call is made. The
            // object-less fact in AuditInActivity(IScriptState) calls the adapter directly
            // instead.
            if (clobObjectsLinksCollection != string.Empty) {
                // Context, phase and their types come from the current ScriptState; the place
                // comes from the last InitAuditPlaceByViewModel call.
                RFixAuditFactAdapter adapter = new RFixAuditFactAdapter(clobObjectsLinksCollection, this.ScriptState.OPID, 
                    this.ScriptState.PHID, PLSQL, parameters, this.Comment, m_AuditPlaceTypeID,
                    m_AuditPlaceID, (decimal)auditType, this.ScriptState.OPTP, this.ScriptState.PHTP, saveMode);

                adapter.Execute();
                    
            }

        }

        /// <summary>
        /// Проведение с проведением результата в ассинхронном режиме
        /// </summary>
        public void AuditWithoutObjects(IScriptState scriptState)
        {
            RAuditManagerActivity runner = RActivityFactory.Current.CreateActivity<RAuditManagerActivity>();
            runner.Initialize(this, scriptState);
            runner.Start();
        }

        #endregion

        #region Для работы из активности
        /// <summary>
        /// Фиксация аудита во внешнем потоке
        /// </summary>
        /// <param name="obj">аудируемый объект</param>
        /// <param name="scriptState">внешнее состояние скриптов</param>
        internal void AuditInActivity(object obj, IScriptState scriptState)
        {
            // Stored on the manager because the place lookup and the fact adapter read it from
            // there.
            ScriptState = scriptState;

            // A collection view is unwrapped to its source; anything that is not a sequence of
            // IObject goes to the single-object path as an RObject.
            IEnumerable<IObject> coll = obj as IEnumerable<IObject>;
            RListCollectionView collectionView = obj as RListCollectionView;
            if (collectionView != null)
            {
                coll = collectionView.SourceCollection as IEnumerable<IObject>;
            }
            if (coll != null)
            {
                AuditRObjectCollection(coll);
            }
            else
            {
                AuditRObject(obj as RObject);
            }
        }

        /// <summary>
        /// Appends one pair to outClobValue and returns the updated flag that decides how pairs are
        /// written. While the flag is true, the first time a type is seen the server counts its
        /// added auditable objects. Above MaximumCountAuditableObjectsForType the flag turns false.
        /// The type goes into usedTypes so it is counted once; its stored value is not read again.
        /// </summary>
        private bool writeObjectLinkInOutString(decimal id,decimal typeID,bool canLoadAuditDictionary,
            Dictionary<decimal, bool> usedTypes, StringBuilder outClobValue)
        {
            //определяем, экономить ли по типу usedTypes
            //чтобы не дергать попусту с кучей objid и typeid на сервере
            if (canLoadAuditDictionary && !usedTypes.ContainsKey(typeID))
            {
                RCountOfAddedAuditObjectsAdapter countAdapter = new RCountOfAddedAuditObjectsAdapter(typeID);
                countAdapter.Execute();
                if (countAdapter.Count > RAuditableObjectsWithFlagCollection.MaximumCountAuditableObjectsForType)
                {
                    canLoadAuditDictionary = false;
                }
                usedTypes.Add(typeID, canLoadAuditDictionary);
            }

            // Once the flag is false the caller passes false back each time, so no further
            // counting happens and every later pair is written raw.
            if (canLoadAuditDictionary)
            {
                outClobValue.Append(RAuditableObjectsDictionary.GetStringFindObject(id, typeID));
            }
            else
            {
                // Raw pair without the dictionary; for example, typeID 5 and id 12 give "5:12^".
                outClobValue.Append(typeID + ":" + id + "^");
            }
            return canLoadAuditDictionary;
        }

        /// <summary>
        /// фиксация аудита во внешнем потоке
        /// </summary>
        internal void AuditInActivity(IRCollection reportCollection, IReport report, IScriptState scriptState, 
            bool isAuditPlaceTypicalPhase = false)
        {
            ScriptState = scriptState;
            CYDALIXCollection coll = reportCollection as CYDALIXCollection;

            // The typical-phase flag passes 0, which selects the current typical phase instead of
            // the report as the place.
            InitAuditPlaceByViewModel(isAuditPlaceTypicalPhase ? 0 : report.ID);
            if (IsAuditEnable) {
                // ResultTable is read before any null check on coll, so a collection that is not
                // an CYDALIXCollection throws here.
                DataTable dt = coll.ResultTable;
                if (coll.ResultTable == null) return;

                StringBuilder outClobValue = new StringBuilder(10000);
                RErrorCollection errors = new RErrorCollection();
                // Shared across all columns and rows, so each type is counted at most once per
                // audit.
                Dictionary<decimal, bool> usedTypes = new Dictionary<decimal,bool>();

                bool canLoadAuditDictionary = true;

                // Each pair names two result columns: the column named by Value supplies the
                // object ID and the column named by Name supplies the type.
                foreach (NamedValue objType in coll.ObjectPairList)
                {
                    string IDKey = objType.Name;
                    string typeKey = objType.Value.ToString();
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr[typeKey] != null)
                        {
                            object val = dr[typeKey];
                            object typ = dr[IDKey];
                            try {
                                // Missing or zero values are still recorded, with DBNull written
                                // as 0 and the ID truncated; for example, type DBNull and ID 7
                                // give "0:7^". The short-circuit stops parsing at the first
                                // DBNull.
                                if (val == DBNull.Value || typ == DBNull.Value ||
                                    decimal.Parse(val.ToString()) == 0 || decimal.Parse(typ.ToString()) == 0) {
                                    outClobValue.Append((typ == DBNull.Value ? "0" : typ.ToString()) +
                                        ":" + (val == DBNull.Value ? "0" : ((long)decimal.Parse(val.ToString())).ToString()) + "^");
                                } else {
                                    decimal id = decimal.Parse(val.ToString());
                                    decimal typeID = decimal.Parse(typ.ToString());        
        
                                    // Only non-zero pairs go through the shared counting rule, and
                                    // the flag it returns carries into every later row and column.
                                    canLoadAuditDictionary = writeObjectLinkInOutString(id, typeID,
                                        canLoadAuditDictionary, usedTypes, outClobValue);
                                }
                            }
                            catch (RGeneralException ex){
                                // Errors from all rows are gathered so that one exception reports
                                // them together; other exception types, such as a failed
                                // decimal.Parse, are not caught here.
                                errors.AddRange(ex.ErrorCollection);
                            }
                        }
                    }
                }
                // Any gathered error stops the audit before a fact is saved.
                if (errors.Count > 0)
                {
                    throw new RGeneralException(errors);
                }
                // The report's query text and parameters are saved with the fact.
                string PLSQL = coll.GetQueryText(true);
                string parameters = coll.GetParametersString();

                // Save mode is 1 only if no type exceeded the limit; a single type over it sends
                // the whole string with save mode 0.
                AuditRObjectPairsCollection(PLSQL, parameters, RAuditTypes.MultiObjectAuditInReport, outClobValue.ToString(), canLoadAuditDictionary ? 1 : 0);
            }
        }

        internal void AuditInActivity(IList<IBDObjectReference> objectLinksCollection, IReport report,
            IScriptState scriptState, string expression, string parametersString)
        {
            ScriptState = scriptState;

            // Uses the report as the place when its ID is positive; this overload has no
            // typical-phase option.
            InitAuditPlaceByViewModel(report.ID);
            if (IsAuditEnable) {
                StringBuilder outClobValue = new StringBuilder(10000);
                Dictionary<decimal, bool> usedTypes = new Dictionary<decimal,bool>();
                RErrorCollection errors = new RErrorCollection();

                bool canLoadAuditDictionary = true;
                foreach (IBDObjectReference objLink in objectLinksCollection)
                {
                    try
                    {
                        // Same counting and flag rules as the report-result audit, writing one
                        // pair per reference.
                        canLoadAuditDictionary = writeObjectLinkInOutString(objLink.ID, objLink.TypeID,
                            canLoadAuditDictionary, usedTypes, outClobValue);
                    }
                    catch (RGeneralException ex)
                    {
                        errors.AddRange(ex.ErrorCollection);
                    }
                }

                if (errors.Count > 0)
                {
                    throw new RGeneralException(errors);
                }

                // The caller's expression and parameters take the place of query text; save mode
                // is 1 unless a type exceeded the limit.
                AuditRObjectPairsCollection(expression, parametersString,
                    RAuditTypes.MultiObjectAuditInReport, outClobValue.ToString(),
                    canLoadAuditDictionary ? 1 : 0);
            }
        }


        /// <summary>
        /// фиксация аудита во внешнем потоке
        /// </summary>
        internal void AuditInActivity(IScriptState scriptState)
        {
            ScriptState = scriptState;
            InitAuditPlaceByViewModel(-1);
            if (IsAuditEnable)
            {
                // Saves a fact with an empty object string, the ExpressionText set earlier and the
                // current Comment, always at the typical-phase place, since -1 was passed above.
                RFixAuditFactAdapter adapter = new RFixAuditFactAdapter(string.Empty,
                    ScriptState.OPID, ScriptState.PHID, ExpressionText, string.Empty,
                    Comment ,m_AuditPlaceTypeID, m_AuditPlaceID, (int)RAuditTypes.AuditWithoutObjects,
                    ScriptState.OPTP, ScriptState.PHTP, 1);
                adapter.Execute();
            }
        }
        #endregion

        /// <summary>
        /// Checks a report by short name directly on the server, without touching the cached flag
        /// or place; any positive result counts as enabled.
        /// </summary>
        public bool IsAuditInReportEnabled(string reportShortName)
        {
            CydaLixReport rep = CydaLixReport.GetReport(reportShortName);
            RIsPlaceAuditableAdapter reportAdapter = new RIsPlaceAuditableAdapter(rep.ID, rep.TypeID);
            reportAdapter.Execute();
            return reportAdapter.IsEnabled > 0;
        }
    }
    #endregion
}
