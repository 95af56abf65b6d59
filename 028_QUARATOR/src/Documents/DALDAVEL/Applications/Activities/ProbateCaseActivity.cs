/*
 * Configures the escheat probate case stage on top of ThirdPartyRightsActivity. Its
 * selection-operation parameters are numeric operation ids. They are resolved through the decimal
 * overload of getOperation and handed to the view model before the inherited checks run. The class
 * names ProbateCaseDocument as the owner type, which the inherited Owner lookup needs. The
 * agreement list is rebuilt from its id-list parameter on each read.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для операции Выморочное наследственное дело
    /// </summary>
    public class ProbateCaseActivity : ThirdPartyRightsActivity
    {
        #region Конструктор
        public ProbateCaseActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        #region Активность
        protected override IView OnGetView()
        {
            return new ProbateCaseView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // A new view model is built on each call.
            return new ProbateCaseViewModel(this);
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        protected override RObjectStandardTypes GetOwnerType()
        {
            // Used by the inherited OwnerType, so Owner loads the owner id as this type. Without
            // this override the base version throws NotImplementedException.
            return RObjectStandardTypes.ProbateCaseDocument;
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            #region Переопределение открывающихся операций выбора клиента и выбора договора под текущий вид документа

            // An empty parameter leaves the view model's default operation. An id that fails to
            // load throws RGeneralException out of OnStarting before base.OnStarting runs.
            ITypicalOperation oNatOperation = SetNaturalClientOperation;
            if (oNatOperation != null)
            {
                (this.ViewModel as ProbateCaseViewModel).RedefineSetNaturalThirdPartyOperation(oNatOperation);
            }

            // The same rule applies to the agreement selection operation.
            ITypicalOperation oNatAgreementOperation = SetNaturalAgreementOperation;
            if (oNatAgreementOperation != null)
            {
                (this.ViewModel as ProbateCaseViewModel).RedefineSetNaturalAgreementOperation(oNatAgreementOperation);
            }

            #endregion


            base.OnStarting(activityParameters);
        }

        #endregion

        #region свойства

        /// <summary>
        /// Оболочка параметра этапа "СписокИДДоговоров"
        /// </summary>
        [ActivityParameter(AlternativeName = "СписокИДДоговоров")]
        protected StringWrapper AgreeIdListProperty { get; set; }

        private List<IBaseAgree> m_AgreeList = new List<IBaseAgree>();
        /// <summary>
        /// Состав договоров 3х лиц
        /// </summary>
        public List<IBaseAgree> AgreeList
        {
            get
            {
                // Every read rebuilds the list from the "СписокИДДоговоров" parameter, so a list
                // given to the setter is replaced on the next read.
                m_AgreeList = ThirdPartyRightsHelper.GetAgreementsFromList(AgreeIdListProperty.Value);
                return m_AgreeList;
            }
            set
            {
                m_AgreeList = value;
            }
        }

        /// <summary>
        /// Оболочка параметра этапа "ОперацияВыбораФизлица"
        /// </summary>
        [ActivityParameter(AlternativeName = "ОперацияВыбораФизлица")]
        protected NumberWrapper SetNaturalClientOperationProperty { get; set; }

        public ITypicalOperation SetNaturalClientOperation
        {
            get
            {
                ITypicalOperation oNatOperation = null;
                // Only a non-null parameter is resolved; otherwise null is returned and the view
                // model keeps its default operation.
                if (!(SetNaturalClientOperationProperty.IsNull))
                {
                    // The decimal overload throws RGeneralException naming the parameter when no
                    // operation with this id can be found or loaded.
                    oNatOperation = getOperation((decimal)SetNaturalClientOperationProperty.Value, "ОперацияВыбораФизлица");
                }

                return oNatOperation;
            }
        }

        /// <summary>
        /// "ОперацияВыбораДоговораФизлица"
        /// </summary>
        [ActivityParameter(AlternativeName = "ОперацияВыбораДоговораФизлица")]
        protected NumberWrapper SetNaturalAgreementOperationProperty { get; set; }

        public ITypicalOperation SetNaturalAgreementOperation
        {
            get
            {
                ITypicalOperation oNatAgreementOperation = null;
                if (!(SetNaturalAgreementOperationProperty.IsNull))
                {
                    // Resolved by the same rule as the natural-person selection operation.
                    oNatAgreementOperation = getOperation((decimal)SetNaturalAgreementOperationProperty.Value, "ОперацияВыбораДоговораФизлица");
                }

                return oNatAgreementOperation;
            }
        }

        [ActivityParameter(AlternativeName = "ИДДоговораВыплаты")]
        public NumberWrapper PayOffAgreementID { get; set; }

        #endregion
    }
}
