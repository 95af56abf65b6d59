/*
 * Turns the optional script parameters of an arrest-document phase into the arguments of
 * ArrestEditorViewModel and pairs that model with ArrestEditorWindow. Each parameter is read only
 * when its wrapper exists and is not null. Otherwise a default is used: arrest ID 0, view mode,
 * and null for the debtor type, debtor and account. The arrested account is fetched by ID through
 * the business object factory and then loaded. It is replaced by null when loading throws
 * RGeneralException or leaves the name empty, so the view model receives either a named account or
 * null.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Operations;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.View.Documents;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Действие редактирования документа использования Арестов счетов
    /// </summary>
    public class ArrestEditorActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public ArrestEditorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion

        #region Параметры
        /// <summary>
        /// ИдентификаторАреста
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторАреста")]
        public NumberWrapper ArrestID { get; set; }

        /// <summary>
        /// РежимРедактирования
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРедактирования")]
        public NumberWrapper EditMode { get; set; }

        /// <summary>
        /// Вид должника
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипДолжника")]
        public NumberWrapper DebtorTypeID { get; set; }

        /// <summary>
        /// Идентификатор арестованного счета
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДАрестованногоСчета")]
        public NumberWrapper DebtorAccountID { get; set; }

        /// <summary>
        /// Идентификатор должника
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДДолжника")]
        public NumberWrapper DebtorID { get; set; }

        #endregion

        #region Методы
        #region Инициализация
        /// <summary>
        /// Создание View
        /// </summary>
        /// <returns>View</returns>
        protected override IView OnGetView()
        {
            return new ArrestEditorWindow();
        }


        /// <summary>
        /// Reads each parameter independently of the others and builds the view model from them;
        /// nothing here is stored back on the activity.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // 0 stands for no arrest ID being passed and reaches the view model unchanged.
            decimal arrestID = 0;
            decimal? debtorTypeID = null;
            IAccount debtorAccount = null;
            decimal? debtorID = null;

            if (ArrestID!=null && !ArrestID.IsNull)
                arrestID = (decimal)ArrestID.Value;

            // A passed mode is converted to int and cast to ViewModelEditMode as it stands, e.g. 2
            // becomes (ViewModelEditMode)2.
            ViewModelEditMode WorkingMode = ViewModelEditMode.View;
            if (EditMode!=null && !EditMode.IsNull)
                WorkingMode = (ViewModelEditMode)Convert.ToInt32(EditMode.Value);
            
            if(DebtorTypeID!=null && !DebtorTypeID.IsNull)
                debtorTypeID = Convert.ToDecimal(DebtorTypeID.Value);
            
            if (DebtorID!=null && !DebtorID.IsNull ) 
                debtorID =(decimal?) DebtorID.Value;
            
            if (DebtorAccountID != null && !DebtorAccountID.IsNull)
            {
                try
                {
                    debtorAccount = RBusinessObjectFactory.Current.GetObject<RAccount>((decimal)DebtorAccountID.Value);

                    // Load fills the account before its Name is checked; an account whose name is
                    // empty or null is treated as absent.
                    debtorAccount.Load();
                    if (string.IsNullOrEmpty(debtorAccount.Name))
                        debtorAccount = null;
                }
                catch (QUARATOR.Common.RGeneralException)
                {
                    // Only RGeneralException from fetching or loading is absorbed here, and the
                    // editor then opens without an account; other exception types propagate.
                    debtorAccount = null;
                }
            }
            // The account argument is either a loaded account with a name or null, never an
            // account that failed to load.
            return new ArrestEditorViewModel(this, arrestID, WorkingMode, debtorTypeID, debtorAccount, debtorID);
        }
        #endregion

        #endregion
    }
}
