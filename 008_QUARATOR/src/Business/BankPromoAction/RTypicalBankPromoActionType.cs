using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Customer.Errand;
using QUARATOR.Business.Customer.Operation.Pattern;
using QUARATOR.Core.Classes;
using QUARATOR.Collection;
using QUARATOR.Store.Cache;
using QUARATOR.BankProduct.Common;

namespace QUARATOR.Business.BankPromoAction
    {
    /// <summary>
    /// Наименования групп изменяемых параметров согласно типу бонусной программы.
    /// </summary>
    public enum RChangeAgreeParametersTypicalBankPromoActionGroups : int
        {
        /// <summary>
        /// Параметры договоров кредитов.
        /// </summary>
        [DisplayString("Параметры кредитного договора")]
        CreditGroup = 1,
        /// <summary>
        /// Параметры договоров  депозитов.
        /// </summary>
        [DisplayString("Параметры депозитного договора")]
        DepositGroup = 2
        }

    /// <summary>
    /// Категории типовых бонусных программ
    /// Сравнивая с  CFlags3(UPOBonusCategory)
    /// </summary>
    public enum RTypicalBankPromoActionCategories : int
        {
        /// <summary>
        /// Не задана
        /// </summary>
        [DisplayString("Не задана")]
        UnKnown = 0,

        /// <summary>
        /// Бонусные программы по увеличению процентных ставок по депозитам.
        /// </summary>
        [DisplayString("Бонусные программы по увеличению процентных ставок по депозитам")]
        IncreaseDepositRate = 1,

        /// <summary>
        /// Бонусные программы по уменьшению процентных ставок по кредитам.
        /// </summary>
        [DisplayString("Бонусные программы по уменьшению процентных ставок по кредитам")]
        DecreaseCreditRate = 2,

        /// <summary>
        /// Бонусные программы по возврату средств по проведенным операциям.
        /// </summary>
        [DisplayString("Бонусные программы по возврату средств по проведенным операциям")]
        ReturnOperationAmount = 3,

        /// <summary>
        /// Бонусные программы по уменьшению операционных комиссий.
        /// </summary>
        [DisplayString("Бонусные программы по уменьшению операционных комиссий")]
        DecreaseOperationFee = 4,

        /// <summary>
        /// Бонусные программы по уменьшению комиссий за периодические услуги.
        /// </summary>
        [DisplayString("Бонусные программы по уменьшению комиссий за периодические услуги")]
        DecreasePeriodicalFee = 5,

        /// <summary>
        /// Бонусные программы по событиям.
        /// </summary>
        [DisplayString("Бонусные программы по событиям")]
        OnEvent = 6,

        /// <summary>
        /// Бонусные программы по изменению параметров обслуживания договоров.
        /// </summary>
        [DisplayString("Бонусные программы по изменению параметров обслуживания договоров")]
        ChangeAgreeParameters = 7,

        /// <summary>
        /// Бонусные программы по групповому изменению параметров объекта.
        /// </summary>
        [DisplayString("Бонусные программы по групповому изменению параметров объекта")]
        GroupChangeObjectParameters = 8,
        }
    }
