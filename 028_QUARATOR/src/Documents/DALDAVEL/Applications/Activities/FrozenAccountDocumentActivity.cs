/*
 * Runs the freeze step of a third-party-rights operation on top of ThirdPartyRightsActivity. The
 * owner type, agreement id list and freeze reason arrive as activity parameters, and the typed
 * properties convert them on each read. OnStarting checks that these parameters agree with the
 * owner fields, and only then does it hand off to the base start. GetOwnerType turns the owner
 * type parameter into a standard object type. OnGetView and OnGetViewModel supply the freeze
 * screen and its model.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность замораживания.
    /// </summary>
    public class FrozenAccountDocumentActivity : ThirdPartyRightsActivity
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        /// <param name="scriptState">Контекст операции.</param>
        public FrozenAccountDocumentActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Параметры активности
        /// <summary>
        /// Тип владельца замораживания.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипВладельца")]
        protected NumberWrapper OwnerTypeIdProperty { get; set; }

        /// <summary>
        /// Список договоров.
        /// </summary>
        [ActivityParameter(AlternativeName = "СписокИДДоговоров")]
        protected StringWrapper AgreeIdListProperty { get; set; }

        // Добавленые объекты
        private List<IBaseAgree> m_AgreeList = new List<IBaseAgree>();
        /// <summary>
        /// Список договоров.
        /// </summary>
        public List<IBaseAgree> AgreeList
        {
            get
            {
                // Each read parses AgreeIdListProperty again through the helper and overwrites
                // m_AgreeList. The list handed back therefore always reflects the current id
                // string.
                m_AgreeList = ThirdPartyRightsHelper.GetAgreementsFromList(AgreeIdListProperty.Value);
                return m_AgreeList;
            }
            set
            {
                m_AgreeList = value;
            }
        }
        /// <summary>
        /// Причина замораживания.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПричинаЗамораживания")]
        protected NumberWrapper FreezeReasonProperty { get; set; }
        /// <summary>
        /// Причина замораживания.
        /// </summary>
        public FreezeAssetsReason? FreezeReason
        {
            get
            {
                // A null parameter stays null.
                decimal? value = FreezeReasonProperty.Value;
                // A present number becomes an enum by plain cast with no membership check, so a
                // stored 3 yields (FreezeAssetsReason)3 even if no member has that value.
                return value.HasValue ? (FreezeAssetsReason?)value.GetValueOrDefault() : default(FreezeAssetsReason?);
            }
        }
        #endregion Параметры активности
        /// <summary>
        /// Создать представление по умолчанию.
        /// </summary>
        /// <returns>Возвращает представление.</returns>
        protected override IView OnGetView()
        {
            return new Presentation.FrozenAccountDocumentView();
        }
        /// <summary>
        /// Создать модель представления прав третьих лиц.
        /// </summary>
        /// <returns>Возвращает модель представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new FrozenAccountDocumentViewModel(this);
        }
        /// <summary>
        /// Действия при запуске операции.
        /// </summary>
        /// <param name="activityParameters">Параметры запуска.</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The owner type is required only when an owner id is set. Without an owner id, the
            // type may stay empty.
            if (OwnerId != null)
            {
                if (!OwnerTypeIdProperty.Value.HasValue)
                    throw new QUARATOR.Common.RGeneralException("Тип владельца должен быть задан");
            }
            // Reading FreezeReason converts the parameter afresh each time it is used here.
            if (FreezeReason != null)
            {
                // Only Reason1 demands a client owner. Other reasons, and a missing reason, pass
                // this check.
                if (FreezeReason.Value == FreezeAssetsReason.Reason1 && Owner == null)
                    throw new QUARATOR.Common.RGeneralException("При заданном параметре ПричинаЗамораживания должен быть задан параметр этапа ИдКлиента не задан");
            }
            // The base start runs only after both checks, because a throw above leaves this method
            // first.
            base.OnStarting(activityParameters);
        }
        /// <summary>
        /// Получить тип правообладателя.
        /// </summary>
        /// <returns>Тип объекта.</returns>
        protected override RObjectStandardTypes GetOwnerType()
        {
            // Value.Value throws InvalidOperationException when the parameter is empty. OnStarting
            // ensures it is set only for the case where OwnerId is present.
            return (RObjectStandardTypes)OwnerTypeIdProperty.Value.Value;
        }
    }
}
