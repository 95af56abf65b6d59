/*
 * Extends the interest schema RShema with editing for its tariff types, base rate type, bank
 * category and account group, and declares two schema collections. RExtendedSchema builds its
 * tariff checklist on first read from reference lists and the schema's stored tariff bindings.
 * SaveTariffs later writes only the differences, while VirtCheckValue and ValidateTariffs reject a
 * schema with no tariff checked or with an incompatible method and tariff choice. Rate type and
 * account group items are looked up from numeric ids and cached, and their setters write the id
 * back.
 */
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Agree.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Security;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    public class RExtendedSchema : RShema
    {

        /// <summary>
        /// Filled by the ListTariffs getter or setter; SaveTariffs reads this field directly, so
        /// the list must have been read or assigned before saving.
        /// </summary>
        protected ExtraListTariffsSchema _listTariffs;

        public RExtendedSchema()
        {
        }

        public RExtendedSchema(decimal ID, bool bNew)
            : base(ID, bNew)
        {

        }

        [RValidateProperty]
        public virtual ExtraListTariffsSchema ListTariffs
        {
            get
            {
                // Built once from every Tariff standard item plus every TarifSchemePurpose user
                // item. Each item is checked when the schema's stored bindings (ListTariffSchema
                // for this ID) include its ID. With items 1, 2 and 5 and a binding for 2, only
                // item 2 starts checked, and that becomes its GetChanged baseline.
                if (_listTariffs == null)
                {
                    RStandardCollection allItems = RStandardCollectionPull
                        .GetStandardCollection(RStandardCollectionTypes.Tariff);
                    allItems.AddRange(RUserCollectionPull
                        .GetUserCollection(RUserCollectionTypes.TarifSchemePurpose));

                    ListTariffSchema bindItems = new ListTariffSchema(ID);
                    bindItems.Load();
                    _listTariffs = new ExtraListTariffsSchema();
                    foreach (var it in allItems)
                    {
                        _listTariffs.Add(new HelperClassSchema(it.ID, it.Name,
                            bindItems.Any(t => t.TariffShemaPurposeCode == it.ID)));
                    }
                }
                return _listTariffs;
            }
            set
            {
                _listTariffs = value;
                NotifyPropertyChanged(() => ListTariffs);
            }
        }

        private IStandardCollectionItem _relativeRateType;

        [RValidateProperty]
        public IStandardCollectionItem RelativeRateType
        {
            get
            {
                // Only -1 and positive codes are resolved. -1 gives a synthetic item, 1 to 49 come
                // from the ChargeType standard list, and 50 and above from the BaseRateType user
                // list. For 0 or other negatives, the last cached item is returned unchanged.
                // Example: 12 looks up ChargeType, while 60 looks up the user list.
                if (BaseRateType > 0 || BaseRateType == -1)
                {
                    if (BaseRateType < 50)
                    {
                        if (BaseRateType == -1)
                        {
                            // The synthetic item's text names the account's main accrual schema,
                            // used when a reduced schema takes coefficients.
                            _relativeRateType =
                                new RStandardCollectionItem(-1, "", "", "Основная схема начисления по счету " +
                                "(используется при задании пониженной схемы с коэффициентами)");
                        }
                        else
                        {
                            _relativeRateType = RStandardCollectionPull
                                .GetStandardCollection(RStandardCollectionTypes.ChargeType).FindByID((int)BaseRateType);
                        }
                    }
                    else
                    {
                        _relativeRateType = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BaseRateType)
                            .FindByID((int)BaseRateType);

                    }
                }
                return _relativeRateType;
            }
            set
            {
                _relativeRateType = value;
                // Keeps BaseRateType in step with the chosen item; null writes 0.
                BaseRateType = value != null ? value.ID : 0;
                NotifyPropertyChanged(() => RelativeRateType);
            }
        }

        public RCategoryBankProduct BankingAccomodationCategoryListObj
        {
            get
            {
                // BankingAccomodationCategory is a decimal cut to int before becoming the enum, so
                // 3.7 maps to value 3.
                return (RCategoryBankProduct)(int)BankingAccomodationCategory;
            }
            set
            {
                BankingAccomodationCategory = (decimal)(int)value;
                NotifyPropertyChanged(() => BankingAccomodationCategoryListObj);
            }
        }

        private RAccountType _accountGroupName;
        public RAccountType AccountGroupName
        {
            get
            {
                // Resolved from AccountGroupNameId once and cached; ids of 0 or less give null
                // unless an item was assigned.
                if (_accountGroupName == null && AccountGroupNameId > 0)
                    _accountGroupName = RAccountGroupNamesCollection.Find(AccountGroupNameId);
                return _accountGroupName;
            }
            set
            {
                _accountGroupName = value;
                AccountGroupNameId = value != null ? value.ID : 0;
                NotifyPropertyChanged(() => AccountGroupName);
            }
        }

        public string sID
        {
            get
            {
                if (New)
                    return "New";
                else
                    return ID.ToString();
            }
        }

        /// <summary>
        /// An existing schema already has stored bindings, so only changes are written. A tariff
        /// checked since load is saved, one unchecked is deleted, and unchanged ones are skipped. A
        /// new schema has no bindings, so each checked tariff is saved.
        /// </summary>
        protected override void SaveTariffs(IRSaveProvider pConnection)
        {
            if (!New)
            {
                foreach (HelperClassSchema tarif in _listTariffs)
                {
                    if (tarif.GetChanged() == 1) //если состояние поменялось с нет на да
                    {
                        RTariffSchema t = new RTariffSchema(ID, tarif.ID, true);
                        t.Save(pConnection);
                    }
                    else if (tarif.GetChanged() == -1) //если состояние поменялось с да на нет
                    {
                        RTariffSchema t = new RTariffSchema(ID, tarif.ID, false);
                        t.Delete(pConnection);
                    }
                }
            }
            else
            {
                foreach (HelperClassSchema tarif in _listTariffs)
                {
                    if (tarif.IsChecked)
                    {
                        RTariffSchema t = new RTariffSchema(ID, tarif.ID, true);
                        t.Save(pConnection);
                    }
                }
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errs = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                // At least one tariff must be checked. Also, a tariff with ID 1 or -1 cannot be
                // combined with a method whose CompSum contains FIXED_SUM; the message calls that
                // method unsupported with account interest accrual and its reduced schema.
                case "ListTariffs":
                    if (ListTariffs.All(r => !r.IsChecked))
                    {
                        // Schema ID 7 gives a message that includes the ID; a schema with ID 0 or
                        // less omits the number.
                        string errMess = ID > 0 ? "В схеме " + ID : "В схеме";
                        errMess = errMess + " не выбран ни один тип тарифа!";
                        IError err = new RError("TEXT", errMess);
                        errs.Add(err);
                    }

                    if (ListTariffs.Any(t => (t.ID == 1 || t.ID == -1) && t.IsChecked) && Method != null &&
                        Method.ID > 0 && Method.CompSum.Contains("FIXED_SUM"))
                    {
                        IError err = new RError("TEXT", "Использование метода \"" + Method.Name+
                            "\" совместно с типами тарифов\n" +
                            " \"Начисление процентов по счёту\" и \"Пониженная схема начисления процентов по счёту\"" +
                            " не поддерживается");
                        errs.Add(err);
                    }
                    break;

                case "RelativeRateType":
                    // Relative type -1 (coefficients on the main schema's rates) requires Method
                    // ID 1; the message says only the Simple accrual method is allowed.
                    if (RelativeRateType != null && RelativeRateType.ID == -1 &&
                        Method != null && Method.ID != 1)
                    {
                        IError err = new RError("Text", "При использовании относительных ставок " +
                            "для пониженной схемы в виде коэффициентов для ставок из основной схемы " +
                            "допустимо использовать только метод начисления: Простой!");
                        errs.Add(err);
                    }
                    break;
                case "Method":
                    // Checks the proposed value in propValue rather than the Method property; a
                    // value that is not an IMethodPercent skips the check.
                    IMethodPercent method = propValue as IMethodPercent;
                    if (ListTariffs.Any(t => (t.ID == 1 || t.ID == -1) && t.IsChecked) && method != null &&
                        method.ID > 0 && method.CompSum.Contains("FIXED_SUM"))
                    {
                        IError err = new RError("Text", "Использование метода \"" + method.Name +
                            "\" совместно с типами тарифов\n" +
                            " \"Начисление процентов по счёту\" и \"Пониженная схема начисления процентов по счёту\"" +
                            " не поддерживается");
                        errs.Add(err);
                    }
                    break;
            }

            return errs;
        }

        /// <summary>
        /// Object-level form of the no-tariff rule; its message says the schema has no tariffs
        /// bound to accounts.
        /// </summary>
        protected override void ValidateTariffs(IErrorCollection errcoll)
        {
            if (ListTariffs.All(r => !r.IsChecked))
            {
                string errMess = ID > 0 ? "Схема " + ID : "Схема";
                errMess = errMess + " не имеет привязанных тарифов по счетам";
                IError err = new RError("TEXT", errMess);
                errcoll.Add(err);
            }
        }
    }

    /// <summary>
    /// Reads RExtendedSchema items through INTEREST.LISTSCHEMES_BY_MBSTAGID, sending TypeCode as
    /// MBST and ObjectId as AGID, with ColID set to T40INSC.
    /// </summary>
    [RReadCollection("INTEREST.LISTSCHEMES_BY_MBSTAGID", ColID = "T40INSC")]
    public class ListSchemesByTypeCode : RObjectCollection<RExtendedSchema>
    {
        public ListSchemesByTypeCode(decimal typeCode, decimal objectId)
        {
            TypeCode = typeCode;
            ObjectId = objectId;
        }

        [RServiceProperty("MBST")]
        public decimal TypeCode { get; set; }

        [RServiceProperty("AGID")]
        public decimal ObjectId { get; set; }
    }

    internal class ListRatePercentExt : RBaseObjectCollection<RRatePercentExt>
    {
        public ListRatePercentExt()
        {
        }

        public ListRatePercentExt(decimal schemaCode)
        {
            SchemaCode = schemaCode;
        }

        public decimal SchemaCode { get; set; }
    }
}
