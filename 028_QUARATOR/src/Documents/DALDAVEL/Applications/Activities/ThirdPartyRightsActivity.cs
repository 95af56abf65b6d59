/*
 * Base stage for third-party rights documents. At start it validates the work mode, the operation
 * documents and the document id, and it can resolve typical operations named in stage parameters.
 * OnStarting raises every validation failure as RGeneralException, copies its errors into the
 * script state, terminates, and then still calls the base start. When a mode other than new has
 * one attached operation document, that document's id takes precedence over the "ИдДокумента"
 * parameter. Subclasses must override GetOwnerType before Owner can look up a client by id.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Document;
using QUARATOR.Business.BankOperation;
using System.Linq;
using System.ComponentModel;
using QUARATOR.Business.Client;
using System.Runtime.CompilerServices;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для операций по доверенностям
    /// </summary>
    public class ThirdPartyRightsActivity : RBasePhaseActivity, IThirdPartyRightsActivity, IActivity, INotifyPropertyChanged
    {
        public ThirdPartyRightsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Методы

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            try
            {
                // The WorkingMode getter throws on an empty parameter, so the IsNull test has to
                // come first. For example, editing mode with no operation documents demands a
                // document id from the parameter.
                if ((!this.WorkingModePhaseProperty.IsNull && this.WorkingMode != ViewModelEditMode.emForNew && this.ScriptState.OperationDocuments.Count == 0)
                    )
                {
                    if (!DocumentId.HasValue)
                        throw new RGeneralException("ИД Доверенности не задан ни в параметре этапа, ни в операционном документе");
                }

                if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    // More than one operation document is rejected in every mode.
                    throw new RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
                }

                // A missing mode is reported only here, after the first test skipped it. Once this
                // test passes, the WorkingMode reads below have a value.
                if (this.WorkingModePhaseProperty.IsNull)
                {
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");
                }

                if (this.WorkingMode != ViewModelEditMode.emForNew && this.ScriptState.OperationDocuments.Count == 1)
                {
                    // With exactly one document and a mode other than new, the document's primary
                    // object id overwrites any parameter value. In new mode DocumentId is left as
                    // the parameter gave it.
                    DocumentId = (this.ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID;
                }
            }
            catch (RGeneralException rEx)
            {
                // Only RGeneralException is caught, and its errors are appended to the script
                // state before Terminate. Other exceptions propagate. base.OnStarting below runs
                // whether or not a check failed.
                ScriptState.ErrorCollection.AddRange(rEx.ErrorCollection);
                Terminate();
            }

            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Loads a typical operation by numeric id. A not-found exception from the factory or from
        /// Load becomes null, and a null result is raised as RGeneralException naming the
        /// parameter, so a returned operation is never null.
        /// </summary>
        protected ITypicalOperation getOperation(decimal typicalOperationID, string parameterName)
        {
            ITypicalOperation oOperation = null;

            try
            {
                oOperation = RBusinessObjectFactory.Current.GetObject(typicalOperationID, typeof(ITypicalOperation)) as ITypicalOperation;
                oOperation.Load();
            }
            catch (RTypicalOperationNotFoundException)
            {
                oOperation = null;
            }

            if (oOperation == null)
            {
                throw new RGeneralException("TEXT", string.Format("Операция в параметре {0} задана неверно", parameterName));
            }

            return oOperation;
        }

        /// <summary>
        /// Определение операции, заданной в качестве параметра
        /// Из строки параметра определяется идентификатор операции или её системное имя и возвращается операция ITypicalOperation  
        /// для передачи в экран/модель выбора юр/физ лица
        /// </summary>
        protected ITypicalOperation getOperation(string operationDefinition, string parameterName)
        {
            // Unlike the numeric overload, this one returns null without error for a blank
            // definition.
            ITypicalOperation oOperation = null;

            if (!string.IsNullOrWhiteSpace(operationDefinition))
            {
                bool bSuccess;
                // Recognised formats: "123" or "OPTP=123" give an operation id, and "OPTC=Name"
                // gives a TypicalOperationSystemName member. With "OPTP=123=4" only the second
                // part is read.
                string[] parameters = operationDefinition.Split(new[] { '=' });
                if (parameters.Count() == 1 || parameters[0] == "OPTP")
                {
                    decimal iOPTP;
                    // The number is parsed with the current culture. Text that is not a number
                    // leaves the operation null, which leads to the exception below.
                    bSuccess = Decimal.TryParse((parameters.Count() == 1 ? parameters[0] : parameters[1]), out iOPTP);
                    if (bSuccess)
                        oOperation = RBusinessObjectFactory.Current.GetObject(iOPTP, typeof(ITypicalOperation)) as ITypicalOperation;
                }
                else
                {
                    // Any other prefix, for example "ID=5", matches neither branch and ends in the
                    // exception below.
                    if (parameters[0] == "OPTC")
                    {
                        TypicalOperationSystemName eOPTC;
                        // This Enum.TryParse overload is case-sensitive and also accepts a numeric
                        // string.
                        bSuccess = Enum.TryParse<TypicalOperationSystemName>(parameters[1], out eOPTC);
                        if (bSuccess)
                            oOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(eOPTC);
                    }
                }

                if (oOperation != null)
                {
                    try
                    {
                        // Loading confirms the operation exists; a not-found exception turns the
                        // result into null, so the error below is raised.
                        oOperation.Load();
                    }
                    catch (RTypicalOperationNotFoundException)
                    {
                        oOperation = null;
                    }
                }
                if (oOperation == null)
                {
                    throw new RGeneralException("TEXT", string.Format("Операция в параметре {0} задана неверно", parameterName));
                }
            }

            return oOperation;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        public ViewModelEditMode WorkingMode
        {
            // Throws InvalidOperationException when the parameter holds no value. The decimal is
            // truncated to int before the enum cast.
            get { return (ViewModelEditMode)(int)WorkingModePhaseProperty.Value.Value; }
            // The mode cannot be set from code; it comes only from the "РежимРаботы" parameter.
            set { throw new NotImplementedException("В рамках этапа установка значения свойству-обертке не предусматривается, в этом режиме источник данных - параметр этапа РежимРаботы"); }
        }

        /// <summary>
        /// Оболочка параметра этапа "ИдДокумента"
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдДокумента")]
        protected NumberWrapper DocumentIdProperty { get; set; }

        public decimal? DocumentId
        {
            get
            {
                // A missing wrapper reads as null.
                if (DocumentIdProperty != null)
                    return DocumentIdProperty.Value;
                return null;
            }
            set
            {
                // Creates the wrapper on the first assignment and writes into it afterwards, so
                // the parameter property always holds the value that was set.
                if (DocumentIdProperty == null)
                    DocumentIdProperty = new NumberWrapper(value);
                else
                    DocumentIdProperty.Value = value;
            }
        }

        /// <summary>
        /// Документ
        /// </summary>
        public IDocument Document
        {
            get;
            // Only this class and its subclasses can assign the document.
            protected set;
        }

        /// <summary>
        /// Идентификатор клиента - владельца документа-доверенности
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдВладельца")]
        protected NumberWrapper OwnerIdProperty { get; set; }

        protected decimal? OwnerId
        {
            get
            {
                // A missing wrapper reads as null.
                if (OwnerIdProperty != null)
                    return OwnerIdProperty.Value;
                return null;
            }
            set
            {
                // Uses the same create-then-write-through rule as DocumentId.
                if (OwnerIdProperty == null)
                    OwnerIdProperty = new NumberWrapper(value);
                else
                    OwnerIdProperty.Value = value;
            }
        }

        /// <summary>
        /// Тип владельца для получения ссылки на владельца по id
        /// </summary>
        protected RObjectStandardTypes OwnerType
        {
            get { return GetOwnerType(); }
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        protected virtual RObjectStandardTypes GetOwnerType()
        {
            // The base version always throws. A subclass whose Owner is read while an owner id is
            // set must override it, as ProbateCaseActivity does.
            throw new NotImplementedException("Тип владельца должен быть определен в дочерней Activity");
        }

        public IClient Owner
        {
            get
            {
                // When an owner id is present, the client is fetched again on every read and
                // replaces the cached one; a loaded object that is not an IClient gives null. With
                // no id, the last assigned client is returned.
                if (OwnerId != null)
                    m_Owner = RBusinessObjectFactory.Current.GetObject(OwnerId.Value, OwnerType) as IClient;
                return m_Owner;
            }
            set
            {
                m_Owner = value;

                // Unlike the OwnerId setter, this replaces the wrapper with a new one holding the
                // client's ID, or no value for a null client.
                OwnerIdProperty = new NumberWrapper(value == null ? null : (decimal?)value.ID);
            }
        }
        /// <summary>
        /// Holds the last client that was loaded or assigned.
        /// </summary>
        IClient m_Owner;
        #endregion
    }
}
