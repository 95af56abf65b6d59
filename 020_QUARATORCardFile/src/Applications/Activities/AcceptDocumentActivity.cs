/*
 * Supplies the view and view model for adding an accept to a payment document. It refuses to build
 * the view model, and records error INAA0002, when the document id parameter is missing or not
 * positive. It exposes the work mode, the id of the created accept, and the document's id and type
 * id for the view model to read. ObjectID and ObjectTypeID take their values from the first
 * operation document of the script state when their parameter wrappers are null.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.Applications.Views;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.CardFile;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.CardFile.Applications.ViewModels;
using QUARATOR.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Core.XtraReports;
using QUARATOR.Business.SecurityLevel;
using QUARATOR.Business;
using QUARATOR.CardFile.Presentation;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.CardFile.Applications.Activities
{
    /// <summary>
    /// Активность для добавление акцепта к платежному документу
    /// </summary>
    public class AcceptDocumentActivity : RBasePhaseActivity
    {

        #region Конструкторы

        public AcceptDocumentActivity(IScriptState scriptState) : base(scriptState)
        {

        }
        #endregion
        #region Перегрузки
        protected override IView OnGetView()
        {
            return new AcceptDocumentView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // A wrapper that is present but holds null, zero or a negative value counts the same
            // as no wrapper. Returning null together with the error added to ScriptState is how
            // this phase reports that it cannot go on. The check reads the parameter directly, so
            // the fallback in ObjectID is not used here.
            if (ObjectIDPar == null || ObjectIDPar.Value == null || ObjectIDPar.Value <= 0)
            {
                this.ScriptState.AddError("INAA0002", "Не выбран платежный документ. Добавление акцепта невозможно.");
                return null;
            }
                return new AcceptDocumentViewModel(this);
        }
        #endregion

        #region Параметры из мастера

        /// <summary>
        /// Режим работы
        /// </summary>
        public AcceptWorkMode WorkMode { get { return (AcceptWorkMode)WorkModeID.Value.Value; } }

        /// <summary>
        /// Режим прихода акцепта (0 - Полный, 1 - Частичный)
        /// </summary>
        public NumberWrapper FullPartiallyMode { get; set; }

        /// <summary>
        /// ID созданного акцепта 
        /// </summary>
        public decimal? AcceptIDValue
        {
            get
            {
                // Reads the lazily created AcceptID wrapper, which starts from 0 until another
                // wrapper is assigned.
                return  AcceptID.Value;
            }
        }

        /// <summary>
        /// Получает ID объекта (платежного документа)
        /// </summary>
        public decimal? ObjectID
        {
            // When ObjectIDPar is null, the id comes from the first operation document, cast
            // explicitly to IDraftOperationDocument. The cast throws InvalidCastException if that
            // document is not of this type.
            get { return ObjectIDPar == null ? (decimal?)((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID : ObjectIDPar.Value; }
        }

        /// <summary>
        /// Получает ID типа объекта (платежного документа)
        /// </summary>
        public decimal? ObjectTypeID
        {
            // PrimaryObjectTypeID is converted to decimal and then to decimal?, so that both
            // branches of the conditional have the same type.
            get { return ObjectTypeIDPar == null ? (decimal?)(decimal)ScriptState.OperationDocuments[0].PrimaryObjectTypeID : ObjectTypeIDPar.Value; }
        }
        #endregion

        #region Объявление полей
        private NumberWrapper objWorkMode;
        private NumberWrapper objAcceptID;
        #endregion

        #region Properties
        /// <summary>
        /// Created on first read with value 0, so WorkMode casts 0 to AcceptWorkMode when no
        /// wrapper has been assigned.
        /// </summary>
        private NumberWrapper WorkModeID
        {
            get
            {
                if (objWorkMode == null)
                {
                    objWorkMode = new NumberWrapper(0);
                }
                return objWorkMode;
            }
            set { objWorkMode = value; }
        }

        /// <summary>
        /// Lazily created with 0 in the same way as WorkModeID, so AcceptIDValue never reads a null
        /// wrapper.
        /// </summary>
        private NumberWrapper AcceptID
        {
            get 
            {
                if (objAcceptID == null)
                {
                    objAcceptID = new NumberWrapper(0);
                }
                return objAcceptID;             
            }
            set { objAcceptID = value; }
        }

        private NumberWrapper ObjectTypeIDPar { get; set; }

        private NumberWrapper ObjectIDPar { get; set; }

        #endregion
    }
}
