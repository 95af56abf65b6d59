/*
 * RGKXPayment is a special payment that keeps its parameters in a separate linked
 * RBaseProviderLegalPayment record, which is saved, deleted and written to virtual tables along
 * with it. On save the parameters are stored first and their ID is copied into LegalPaymentID
 * before the base record is written. Static helpers pick the legal-payment templates valid for a
 * date from the user's GKXTemplates collection, and fall back to one standard template that is
 * loaded once by ID. Enum roles whose names start with "GIS_GKX_" are mapped once to field names,
 * and those names carry a communal payment's parameter values into the linked record.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Business;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Legal;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// The OBID parameter is input on load and InputOutput on save, so the ID written by the
    /// procedure is read back into ID.
    /// </summary>
    [RSavedProcedure("REMITTANCE.GKXPayment_SaveCRS", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("n63obtp", "p_nOBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("n63stat", "p_nSTAT", "ApplicationStateID")]
    public class RGKXPayment : RSpecialPayment
    {
        /// <summary>
        /// Cached linked parameters object, filled lazily by PaymentParameters and replaced by its
        /// setter.
        /// </summary>
        private RBaseProviderLegalPayment paymentParameters;
        /// <summary>
        /// Static and shared by every instance; it is loaded once, on the first read of
        /// StandardTemplate, and reused afterwards.
        /// </summary>
        private static RTypicalLegalPaymentTemplate standardTemplate;
        public const decimal StandardTemplateID = -4;
        /// <summary>
        /// Static role-to-field map; it stays null until GKXTemplateParameterRoles builds it on
        /// first use.
        /// </summary>
        private static Dictionary<RLegalPaymentTemplateParameterRoles, string> gKXTemplateParameterRoles = null;

        #region Constructors
        /// <summary>
        /// Both constructors call Initialization, so TypeID is set whether or not an ID is given.
        /// </summary>
        public RGKXPayment(decimal id): base(id)
        {
            Initialization();
        }

        public RGKXPayment() : base()
        {
            Initialization();
        }

        #endregion

        #region //Свойства
        /// <summary>
        /// The getter calls CheckLoad first so that LegalPaymentID holds the stored value. It then
        /// asks the factory for that record. If there is no ID, or the factory result is not an
        /// RBaseProviderLegalPayment, it creates a new record flagged New, so the getter never
        /// returns null. The setter does not change LegalPaymentID; VirtSave copies the ID.
        /// </summary>
        public RBaseProviderLegalPayment PaymentParameters
        {
            get
            {
                CheckLoad();
                if (paymentParameters == null)
                {
                    if (LegalPaymentID != null)
                        paymentParameters = RBusinessObjectFactory.Current.CreateObject(
                            LegalPaymentID.Value, typeof(RBaseProviderLegalPayment)) as RBaseProviderLegalPayment;
                }
                if (paymentParameters == null)
                {
                    paymentParameters = new RBaseProviderLegalPayment() {
                        New = true
                    };
                }
                return paymentParameters;
            }
            set
            {
                paymentParameters = value;
                RaisePropertyChanged(() => PaymentParameters);
            }
        }

        public static RTypicalLegalPaymentTemplate StandardTemplate
        {
            get
            {
                if (standardTemplate == null)
                {
                    // The template ID is the constant StandardTemplateID; Load runs once, and
                    // later reads return the cached object.
                    standardTemplate = new RTypicalLegalPaymentTemplate(StandardTemplateID);
                    standardTemplate.Load();
                }
                return standardTemplate;
            }
        }
        #endregion //Свойства

        #region //Методы

        /// <summary>
        /// Получить список доступных шаблонов используемых пользователями
        /// Выбираются актуальные. Учитываются подходящие роли
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns></returns>
        public static List<RTypicalLegalPaymentTemplate> AvailableUserTemplates(DateTime? date)
        {
            Dictionary<decimal, RTypicalLegalPaymentTemplate> list =
                new Dictionary<decimal, RTypicalLegalPaymentTemplate>();
            List<RTypicalLegalPaymentTemplate> result = new List<RTypicalLegalPaymentTemplate>();
            // Each item in the user's GKXTemplates collection is a template kind whose ID keys a
            // template collection.
            IStandardCollection tempulatesKinds = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.GKXTemplates);

            // For each kind, its templates are loaded and the one for the date is taken. A kind
            // with no template for the date, or whose template throws on Load, adds nothing. The
            // dictionary keeps one template per kind ID, so result follows the collection order
            // without repeats.
            foreach (IStandardCollectionItem i in (IEnumerable<IStandardCollectionItem>)tempulatesKinds)
            {
                RTypicalLegalPaymentTemplateCollection cT = new RTypicalLegalPaymentTemplateCollection((decimal)i.ID);
                cT.Load();
                RTypicalLegalPaymentTemplate template = cT.GetTemplateForDate(date);
                if (template != null)
                {
                    try
                    {
                        template.Load();
                        if(!list.ContainsKey((decimal)i.ID))
                        {
                            list.Add((decimal)i.ID, template);
                            result.Add(template);
                        }
                    }
                    catch
                    {
                        // То шаблон с ошибкой
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Доступные шаблоны с учетом шаблонов пользователя и стандартного
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns></returns>
        public static List<RTypicalLegalPaymentTemplate> AvailableTemplates(DateTime? date)
        {
            // The standard template is used only when the user's list is empty. Otherwise the list
            // from AvailableUserTemplates is returned itself, not a copy.
            List<RTypicalLegalPaymentTemplate> result = new List<RTypicalLegalPaymentTemplate>();
            List <RTypicalLegalPaymentTemplate> list = AvailableUserTemplates(date);
            if(list.Count == 0)
            {
                result.Add(StandardTemplate);
            } else
            {
                result = list;
            }
            return result;
        }
        /// <summary>
        /// Признак "Роль параметра Шаблона начинается с GIS_GKX_".
        /// То есть является параметром для Платежа-ГКХ
        /// </summary>
        /// <param name="role">Роль</param>
        /// <returns></returns>
        public static bool IsGKXTemplateParameterRole(RLegalPaymentTemplateParameterRoles role)
        {
            // A role counts as GKX exactly when the lazily built map holds it.
            return GKXTemplateParameterRoles.ContainsKey(role);
        }

        /// <summary>
        /// Словарь соответствия ролей Параметра шаблона
        /// TKEY - значение роли. TVALUE - наименование параметра в Fields
        /// </summary>
        private static Dictionary<RLegalPaymentTemplateParameterRoles, string> GKXTemplateParameterRoles
        {
            get
            {
                // The map is built from every enum value whose name starts with "GIS_GKX_". The
                // prefix is cut off and "@" is put in front, so a role named GIS_GKX_X maps to the
                // field "@X". IndexOf must be 0, so names that contain the prefix elsewhere are
                // skipped.
                if (gKXTemplateParameterRoles == null)
                {
                    gKXTemplateParameterRoles = new Dictionary<RLegalPaymentTemplateParameterRoles, string>();
                    var roles = System.Enum.GetValues(typeof(RLegalPaymentTemplateParameterRoles));
                    string value = "GIS_GKX_";
                    foreach (RLegalPaymentTemplateParameterRoles item in roles)
                    {
                        var name = System.Enum.GetName(typeof(RLegalPaymentTemplateParameterRoles), item);
                        int index = name.IndexOf(value);
                        if (index == 0)
                        {
                            var fieldName = "@" + name.Substring(value.Length);
                            gKXTemplateParameterRoles.Add(item, fieldName);
                        }
                    }
                }
                return gKXTemplateParameterRoles;
            }
        }

        /// <summary>
        /// The parameter's TypicalLegalPaymentTemplateParameter must be non-null. The method
        /// returns false for a non-GKX role; otherwise it returns whatever SetParameterValue
        /// reports for the mapped field on PaymentParameters.
        /// </summary>
        public bool SetParameterValueByLegalPaymentParameter(RProviderLegalPaymentParameter parameter)
        {
            bool result = false;
            var t = parameter.TypicalLegalPaymentTemplateParameter;
            if (IsGKXTemplateParameterRole(t.Role))
            {
                string fieldName = string.Empty;
                if (GKXTemplateParameterRoles.TryGetValue(t.Role, out fieldName))
                {
                    result = PaymentParameters.SetParameterValue(fieldName, parameter.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Установить параметры ГКХ
        /// По параметрам Коммунального платежа
        /// </summary>
        public void SetParametersValueByLegalPaymentParameters()
        {
            // The method acts only when Payment is set, RefferenceType is Communal and Payment is
            // an RRetailCommunalPayment with parameters. In every other case it does nothing. The
            // return value of each set is ignored.
            if (Payment != null && RefferenceType == RSpecialSourceDocPaymentTypes.Communal)
            {
                RRetailCommunalPayment comPayment = Payment as RRetailCommunalPayment;
                if (comPayment != null && comPayment.PaymentParameters != null)
                {
                    foreach (var item in comPayment.PaymentParameters)
                    {
                        var t = item.TypicalLegalPaymentTemplateParameter;
                        if (IsGKXTemplateParameterRole(t.Role))
                        {
                            SetParameterValueByLegalPaymentParameter(item);
                        }
                    }
                }
            }
        }

        #endregion //Методы

        #region //Приватное
        private void Initialization()
        {
            // The type ID is fixed for every instance, including ones created with an ID.
            TypeID = 1102;
        }

        #endregion //Приватное

        #region //Переопределение RBaseObject
        /// <summary>
        /// Reading PaymentParameters here may create a fresh New parameters record, so this check
        /// itself can make one exist.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave || PaymentParameters.NeedToSave;
            }
        }

        /// <summary>
        /// The parameters are saved first so that a newly assigned parameters ID is already in
        /// LegalPaymentID when the base save writes this record.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            PaymentParameters.Save(pConnection);
            LegalPaymentID = PaymentParameters.ID;
            base.VirtSave(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // The linked parameters record is deleted before the base record.
            PaymentParameters.Delete(pConnection);
            base.VirtDelete(pConnection);
        }

        public override void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // save virtual
            base.SaveInVirtualTables(pConnection);
            // The base virtual-table rows are written first, then those of the linked parameters.
            this.PaymentParameters.SaveInVirtualTables(pConnection);
        }

        #endregion //Переопределение RBaseObject
    }
}
