/*
 * Shows the certificate details form in a work mode read from the РежимРаботы parameter. In New
 * mode there is no existing object yet: the type comes from the ТипСоздаваемогоОбъекта parameter
 * and the certificate ID is null. In every other mode the certificate is the single operation
 * document, and its primary object type and ID are read from ScriptState. OnStarting checks these
 * preconditions before the view model receives WorkMode and reads CertificateTypeID and
 * CertificateID.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using VMODocument = QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.RCertificateViewModel;
    using Presentation = QUARATOR.ExternalSystem.DALDAVEL.Presentation;

    /// <summary>
    /// 45678 - Forms/Activity locking - Сведения о сертификате.
    /// </summary>
    internal class RCertificateActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Режим работы.
        /// </summary>
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Тип создаваемого объекта.
        /// </summary>
        private NumberWrapper objNewCertificateTypeID;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RCertificateActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public RCertificateActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            return new Presentation.RCertificateView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the mode as computed from WorkModeID at creation time.
            return new VMODocument(this, this.WorkMode);
        }

        /// <summary>
        /// 45681 - Forms/Activity locking - При старте активности производит проверки.
        /// </summary>
        /// <param name="activityParameters">Параметры активности.</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Any mode other than New needs exactly one operation document, because
            // CertificateTypeID and CertificateID both read index 0.
            if (this.WorkMode != CertificateWorkMode.New)
            {
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                    // VBS04 marks a missing document and OPERDOC004 more than one, each with the
                    // operation ID as parameter; after Terminate the method still falls through to
                    // base.OnStarting.
                    this.Terminate();
                }
                else if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
            }
            else if (this.NewCertificateTypeID == null || !this.NewCertificateTypeID.Value.HasValue)
            {
                // New mode needs a type ID that holds a number, because CertificateTypeID unwraps
                // NewCertificateTypeID.Value.Value without checking it.
                this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                this.Terminate();
            }

            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Gets or sets 45678 - Forms/Activity locking - Режим работы.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "РежимРаботы")]
        private NumberWrapper WorkModeID
        {
            get
            {
                // When the parameter was not supplied, the mode defaults to a wrapper holding 0,
                // so WorkMode always has a number to cast.
                if (this.objWorkMode == null)
                {
                    this.objWorkMode = new NumberWrapper(0);
                }

                return this.objWorkMode;
            }

            set
            {
                this.objWorkMode = value;
            }
        }

        /// <summary>
        /// Gets or sets 45678 - Forms/Activity locking - Тип создаваемого объекта.
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewCertificateTypeID
        {
            get
            {
                return this.objNewCertificateTypeID;
            }

            set
            {
                this.objNewCertificateTypeID = value;
            }
        }

        /// <summary>
        /// Gets WorkMode.
        /// </summary>
        public CertificateWorkMode WorkMode
        {
            get
            {
                // The number is converted to int and then cast to the enum, e.g. a parameter value
                // of 1 gives (CertificateWorkMode)1.
                return (CertificateWorkMode)(int)this.WorkModeID.Value.Value;
            }
        }

        /// <summary>
        /// Gets CertificateTypeID.
        /// </summary>
        public long CertificateTypeID
        {
            get
            {
                if (this.WorkMode == CertificateWorkMode.New)
                {
                    return (long)this.NewCertificateTypeID.Value.Value;
                }
                else
                {
                    // Outside New mode the type comes from the first operation document, which
                    // OnStarting has required to be the only one.
                    return this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }
            }
        }

        /// <summary>
        /// Gets CertificateID.
        /// </summary>
        public decimal? CertificateID
        {
            get
            {
                if (this.WorkMode == CertificateWorkMode.New)
                {
                    return null;
                }
                else
                {
                    // The document is cast to IDraftOperationDocument to reach PrimaryObjectID;
                    // New mode returns null instead, because no certificate exists yet.
                    return ((QUARATOR.Business.BankOperation.IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                }
            }
        }
    }
}
