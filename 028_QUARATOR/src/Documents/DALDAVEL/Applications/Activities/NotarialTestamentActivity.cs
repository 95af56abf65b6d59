/*
 * Configures the notarial testament stage on top of ThirdPartyRightsActivity. Before the inherited
 * checks run, stage parameters may replace the natural-person selection operation and the
 * agreement selection operation that its view model opens. Those parameters are text definitions,
 * resolved by the inherited string overload of getOperation. The heir and agreement lists are
 * rebuilt from id-list parameters through ThirdPartyRightsHelper every time they are read. One
 * view model instance is created and reused for the life of the activity.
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
    /// Активность для операции Нотариальный вариант завещания
    /// </summary>
    public class NotarialTestamentActivity : ThirdPartyRightsActivity
    {
        #region Конструктор
        public NotarialTestamentActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion
        /// <summary>
        /// Caches the view model so every request returns the same instance.
        /// </summary>
        private NotarialTestamentViewModel m_ViewModel;

        protected override IView OnGetView()
        {
            return new NotarialTestamentView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Created on the first request only; later calls return the cached instance.
            if (m_ViewModel == null)
            {
                m_ViewModel = new NotarialTestamentViewModel(this);
            }

            return m_ViewModel;
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            #region Переопределение открывающихся операций выбора клиента / договора

            // An empty or whitespace parameter yields null and keeps the view model's default
            // operation. A definition that cannot be resolved throws RGeneralException, which is
            // not caught here, so OnStarting exits before base.OnStarting runs.
            ITypicalOperation oNatOperation = SetNaturalClientOperation;
            if (oNatOperation != null)
            {
                (this.ViewModel as NotarialTestamentViewModel).RedefineSetNaturalThirdPartyOperation(oNatOperation);
            }

            // The same rule applies to the operation used to choose the natural person's
            // agreement.
            ITypicalOperation oNatAgreementOperation = SetNaturalAgreementOperation;
            if (oNatAgreementOperation != null)
            {
                (this.ViewModel as NotarialTestamentViewModel).RedefineSetNaturalAgreementOperation(oNatAgreementOperation);
            }

            #endregion

            // The base start then validates the work mode, the number of operation documents and
            // the document id.
            base.OnStarting(activityParameters);
        }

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
                // assigned through the setter is replaced on the next read.
                m_AgreeList = ThirdPartyRightsHelper.GetAgreementsFromList(AgreeIdListProperty.Value);
                return m_AgreeList;
            }
            set
            {
                m_AgreeList = value;
            }
        }

        /// <summary>
        /// Оболочка параметра этапа "ИДНаследника"
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДНаследника")]
        protected StringWrapper ClientIdListProperty { get; set; }

        private List<INatural> m_ClientList = new List<INatural>();
        /// <summary>
        /// Состав наследников
        /// </summary>
        public List<INatural> ClientList
        {
            get
            {
                // Rebuilt on every read from the heir id parameter in the same way; a value set
                // through the setter lasts only until the next read.
                m_ClientList = ThirdPartyRightsHelper.GetThirdPartiesFromList(ClientIdListProperty.Value);
                return m_ClientList;
            }
            set
            {
                m_ClientList = value;
            }
        }

        /// <summary>
        /// Оболочка параметра этапа "ОперацияВыбораФизлица"
        /// </summary>
        [ActivityParameter(AlternativeName = "ОперацияВыбораФизлица")]
        protected StringWrapper SetNaturalClientOperationProperty { get; set; }

        public ITypicalOperation SetNaturalClientOperation
        {
            get
            {
                // Accepts "123", "OPTP=123" or "OPTC=" followed by a system name. A blank
                // parameter gives null, and any other text throws RGeneralException naming this
                // parameter.
                return getOperation(SetNaturalClientOperationProperty.Value, "ОперацияВыбораФизлица");
            }
        }

        /// <summary>
        /// "ОперацияВыбораДоговораФизлица"
        /// </summary>
        [ActivityParameter(AlternativeName = "ОперацияВыбораДоговораФизлица")]
        protected StringWrapper SetNaturalAgreementOperationProperty { get; set; }

        public ITypicalOperation SetNaturalAgreementOperation
        {
            get
            {
                // Resolved by the same rules as the natural-person selection operation.
                return getOperation(SetNaturalAgreementOperationProperty.Value, "ОперацияВыбораДоговораФизлица");
            }
        }

        #endregion

    }
}
