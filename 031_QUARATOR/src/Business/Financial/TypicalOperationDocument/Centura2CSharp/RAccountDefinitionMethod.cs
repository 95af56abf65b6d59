/*
 * Holds one account-lookup rule belonging to an RAccountDefinition: the object to search from, the
 * search method, an account type or ID, an analytical sign name, and an optional condition. The
 * rule travels as colon-separated text. The deserializing constructor passes that text to Parse,
 * and Formula rebuilds it in the same field order. The source and method setters keep the pair
 * consistent through GetAppropriateAccountSearchMethod, clear the dependent names, and raise
 * change notifications for the lists and for the owner's formula. CheckACGN decides which account
 * types the lists offer, and VirtCheckValue checks edited values against those lists and the
 * condition parser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.OperationDocuments;
using QUARATOR.TypeManager.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Reports itself through IBDObjectReference with the ID it was deserialized with and a type ID
    /// of zero. The owning account definition is fixed at construction and supplies the accounting
    /// schema used for every list and condition.
    /// </summary>
    internal class RAccountDefinitionMethod : RBaseObject, IBDObjectReference
    {
        #region РЕКВИЗИТЫ

        /// <summary>
        /// Идентификатор.
        /// </summary>
        private int m_ID;

        /// <summary>
        /// ссыка главного счета
        /// </summary>
        private RAccountDefinition m_AccountDefinition;

        #region общие реквизиты

        /// <summary>
        /// Способ поиска счета.
        /// </summary>
        private RAccountSearchMethod m_AccountSearchMethod;

        /// <summary>
        /// Объект, от которого искать счет.
        /// </summary>
        private RSettlementAgentMetod m_AccountSourceObject;

        #endregion

        /// <summary>
        /// Групповое имя счета, указывается, ее имя, а так же через точку имена АП.
        /// Или ID счета.
        /// </summary>
        private string m_TypicalAccountName;

        /// <summary>
        /// Имя аналитического признака.
        /// </summary>
        private string m_AnalyticalSignName;

        #region условия

        /// <summary>
        ///условие срабатывания проводки.
        /// </summary>
        private string m_Criteria;

        /// <summary>
        /// Функция по условиям, нужна для выбора имен, функций и т.п. Формируется
        /// лениво.
        /// </summary>
        private RFunction _conditionFunction;

        #endregion

        #endregion

        #region КОНСТРУКТОРЫ

        /// <summary>
        /// Конструктор используется для десерриализации объекрта
        /// </summary>
        /// <param name="accountDefinition"></param>
        /// <param name="serializedValue"></param>
        internal RAccountDefinitionMethod(RAccountDefinition accountDefinition, string serializedValue, int id,
                                               ObjectUsingMode usingMode)
            : this(accountDefinition, usingMode)
        {
            // Parse runs after the chained constructor has stored the owner. Criteria goes through
            // its setter, so it raises a notification, while the source and method are written
            // straight to their fields.
            Parse(serializedValue);
            // The ID is only set here; objects built with the two-argument constructor keep zero.
            m_ID = id;
        }

        /// <summary>
        /// Builds an empty rule with no parsing, so source, method and names stay at their field
        /// defaults until set through the properties.
        /// </summary>
        public RAccountDefinitionMethod(RAccountDefinition accountDefinition, ObjectUsingMode usingMode)
            : base(usingMode)
        {
            _IsLoad = true;
            // Every later lookup of the schema, and every RaiseFormulaChanged call, goes through
            // this reference, so it must not be null when properties are read or set.
            m_AccountDefinition = accountDefinition;
        }

        /// <summary>
        /// Exposes the owner to subclasses. Validation messages use its Name, and the sign,
        /// condition and list builders use its FinancialAccountingSxema.
        /// </summary>
        protected RAccountDefinition AccountDefinition
        {
            get { return m_AccountDefinition; }
        }

        #endregion

        #region МЕТОДЫ

        /// <summary>
        /// Splits text of the form "[criteria:]source:method:path" into the fields. It writes the
        /// source and method fields directly rather than through their setters, because those
        /// setters would clear TypicalAccountName and AnalyticalSignName and notify the owner. The
        /// path is then read differently for OtherObjects sources than for the rest.
        /// </summary>
        private void Parse(string serializedValue)
        {
            #region значения по умолчанию

            // Defaults are set before the emptiness check, so null or blank text leaves a rule
            // with source No, method No, and null names.
            m_AccountSourceObject = RSettlementAgentMetod.No;
            m_AccountSearchMethod = RAccountSearchMethod.No;

            #endregion

            if (!string.IsNullOrWhiteSpace(serializedValue))
            {
                // A rule without a condition has three parts. Four parts means the first part is
                // the condition, which is taken out so that the indexes below are the same in both
                // cases.
                var ar = new List<string>(serializedValue.Split(':'));
                //Возможно указание еще и условий
                if (ar.Count == 4)
                {
                    // For "x>1:3:2:12" the condition "x>1" is taken and the list becomes "3", "2",
                    // "12". A condition that itself contains a colon changes the part count and is
                    // not handled by this check.
                    Criteria = ar[0];
                    ar.RemoveAt(0);
                }

                // The numbers are cast straight to the enums with Convert.ToInt32, so non-numeric
                // text throws a FormatException. A number outside the enum is kept as is and later
                // falls into the default branches of the switches.
                m_AccountSourceObject = (RSettlementAgentMetod)Convert.ToInt32(ar[0]);
                m_AccountSearchMethod = (RAccountSearchMethod)Convert.ToInt32(ar[1]);
                //для  выбранных счетов    'ТипСчета.Признак'
                if (m_AccountSourceObject == RSettlementAgentMetod.OtherObjects)
                {
                    //Проверим если имеется еще и ид типа
                    var pathParts = ar[2].Split('.');
                    // The first dotted part is kept as the account type or ID. For "0.-1.Name",
                    // which Formula writes for ByAccountID, this gives "0", and the sign is taken
                    // from the third part.
                    m_TypicalAccountName = pathParts[0];
                    if (pathParts.Length > 2)
                    {
                        m_AnalyticalSignName = pathParts[2];
                    }
                    else
                    {
                        // With only one or two dotted parts there is no third part to read, so the
                        // sign name is set to this fixed text.
                        m_AnalyticalSignName = "Поврежден файл ";
                    }
                }
                //для АК    'ТипСчета[.Признак]'
                else
                {
                    // For other sources the path is "type" or "type.sign". With more than two
                    // dotted parts, only the second part is used as the sign.
                    var pathParts = ar[2].Split('.');
                    if (pathParts.Length == 1)
                    {
                        m_TypicalAccountName = pathParts[0];
                        m_AnalyticalSignName = string.Empty;
                    }
                    else
                    {
                        m_TypicalAccountName = pathParts[0];
                        m_AnalyticalSignName = pathParts[1];
                    }
                }
            }
        }

        /// <summary>
        /// Adds property-specific errors to the base result. Each rule is matched by property name,
        /// ignoring case. A deleted rule gets only the base checks. When the current method makes
        /// the sign or type list unavailable, no error is reported for the corresponding value.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var result = base.VirtCheckValue(propName, propValue);
            if (!Deleted)
            {
                // A sign is required whenever the sign list is enabled, which is for the
                // ByAccountName method or the OtherObjects source.
                if (IsAnalyticalSignsEnabled && string.Compare(propName, GetPropertyName<string>(() => AnalyticalSignName), true) == 0)
                {
                    var value = Convert.ToString(propValue);
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        // The message is prefixed with the owning account definition's name, so
                        // errors from several rules can be told apart.
                        result.Add(new RError("TEXT", string.Format("Счет '{0}': {1}", AccountDefinition.Name,
                                                          "Не задано значение АП для определения счета")));
                    }
                }

                // A type is required whenever the method is not ByAccountID. The text "0" counts
                // as missing, the same as blank text.
                if (IsTypicalAccountsEnabled && string.Compare(propName, GetPropertyName<string>(() => TypicalAccountName), true) == 0)
                {
                    var value = Convert.ToString(propValue);
                    if (string.IsNullOrWhiteSpace(value) || value == "0")
                    {
                        result.Add(new RError("TEXT", string.Format("Счет '{0}': {1}", AccountDefinition.Name,
                                                          "Не задано значение для определения счета")));
                    }
                    else
                    {
                        // Apart from ByAccountID, the value must also appear among the entries
                        // built by TypicalAccounts for the current source and method. A type
                        // chosen under another method can therefore fail here until it is picked
                        // again.
                        if (m_AccountSearchMethod != RAccountSearchMethod.ByAccountID &&
                            !TypicalAccounts.Exists("Value", propValue))
                        {
                            result.Add(new RError("TEXT",
                                                  string.Format(
                                                      "Счет '{0}':Не найдено групповое имя ID= {1}  счета",
                                                      AccountDefinition.Name, propValue)));
                        }
                    }
                }

                // The condition is checked for every search method.
                if (string.Compare(propName, GetPropertyName<string>(() => Criteria), true) == 0)
                {
                    // A null condition produces no errors. Blank text skips parsing, so the error
                    // collection stays empty.
                    if (propValue != null)
                    {
                        var errorcol = new ObservableCollection<TextConditionError>();
                        if (!string.IsNullOrWhiteSpace(propValue.ToString()))
                        {
                            // The condition is parsed against the schema's available variables,
                            // and the cached condition function is passed along; it stays null
                            // until ConditionFunction has been read.
                            var avars = ((IConditionBuilderDataProvider)AccountDefinition.FinancialAccountingSxema).AvailableVariables;
                            ParseManager.Parse(propValue.ToString(), avars, errorcol, _conditionFunction);
                        }
                        if (errorcol.Count > 0)
                        {
                            // Each parse error becomes a separate RError that repeats the current
                            // Criteria text with the parser's description.
                            foreach (var error in errorcol)
                            {
                                result.Add(new RError("TEXT",
                                                   string.Format("Счет '{0}': {1} {2} {3}", AccountDefinition.Name,
                                                          "Ошибка в формуле", Criteria, error.ErrorDescription)));
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region СВОЙСТВА

        #region Свойства АП

        /// <summary>
        /// Имя аналитического признака (АП).
        /// </summary>
        [RValidateProperty]
        public string AnalyticalSignName
        {
            get { return m_AnalyticalSignName; }
            // Assigns without an equality check, so setting the same name still notifies. Formula
            // is notified too, because it embeds the sign, and the owner is told its formula
            // changed.
            set
            {
                m_AnalyticalSignName = value;
                RaisePropertyChanged(() => AnalyticalSignName);
                RaisePropertyChanged(() => Formula);
                AccountDefinition.RaiseFormulaChanged();
            }
        }

        /// <summary>
        /// Список дополнительных признаков.
        /// </summary>
        public ICollection<INamedValue> AnalyticalSigns
        {
            // Builds a new list on each read from the schema's analytical signs, skipping deleted
            // ones. Each entry uses the sign name as its key and "name [АП] comment" as its label.
            get
            {
                var temp = new List<INamedValue>();
                var proto = AccountDefinition.FinancialAccountingSxema.AnalyticalSignCollection;

                var objsource = AccountSourceObject;
                var accmode = AccountSearchMethod;
                switch (accmode)
                {
                    // With ByAccountID, signs are offered only for the OtherObjects source:
                    // ACCN_AP signs, string-typed USER_AP signs, and ADD_INFO signs. Any other
                    // source gives an empty list.
                    case RAccountSearchMethod.ByAccountID:
                        {
                            if (objsource == RSettlementAgentMetod.OtherObjects)
                            {
                                foreach (var json in proto)
                                {
                                    if (!json.Deleted && (json.SignType == RTypicalAnalyticalSignType.ACCN_AP ||
                                                          (json.SignType == RTypicalAnalyticalSignType.USER_AP &&
                                                           json.DataType == CydaLixType.String) ||
                                                          json.SignType == RTypicalAnalyticalSignType.ADD_INFO))
                                    {
                                        var entry = new NamedValue(json.Name,
                                                                  string.Format("{0} [АП] {1}", json.Name,
                                                                                json.Comment));
                                        temp.Add(entry);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            foreach (var json in proto)
                            {
                                // Since && binds tighter than ||, this keeps ACCN_AP signs for
                                // sources other than OtherObjects, OtherObj_AP signs for
                                // OtherObjects, and string-typed USER_AP signs for any source.
                                if (!json.Deleted && ((objsource != RSettlementAgentMetod.OtherObjects &&
                                                       json.SignType == RTypicalAnalyticalSignType.ACCN_AP) ||
                                                      (objsource == RSettlementAgentMetod.OtherObjects &&
                                                       json.SignType ==
                                                       RTypicalAnalyticalSignType.OtherObj_AP ||
                                                       (json.SignType == RTypicalAnalyticalSignType.USER_AP &&
                                                        json.DataType == CydaLixType.String))))
                                {
                                    var entry = new NamedValue(json.Name,
                                                              string.Format("{0} [АП] {1}", json.Name, json.Comment));
                                    temp.Add(entry);
                                }
                            }
                        }
                        break;
                }
                return temp;
            }
        }

        /// <summary>
        /// Признак доступности списка дополнительных признаков.
        /// </summary>
        public bool IsAnalyticalSignsEnabled
        {
            // True for the ByAccountName method or for the OtherObjects source, whatever the
            // method. VirtCheckValue uses this to decide whether a sign is required.
            get
            {
                bool result = false;
                if (AccountSearchMethod == RAccountSearchMethod.ByAccountName ||
                    AccountSourceObject == RSettlementAgentMetod.OtherObjects)
                {
                    result = true;
                }
                return result;
            }
        }

        #endregion

        /// <summary>
        /// видимость списка типовых счетов
        /// </summary>
        public bool IsTypicalAccountsEnabled
        {
            // The type list is off only for ByAccountID, where the account is given through a sign
            // instead of a type. This is the opposite of IsAccountSearchMethod.
            get
            {
                bool result = true;
                if (AccountSearchMethod == RAccountSearchMethod.ByAccountID)
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Текстовое описание способа поиска счета
        /// </summary>
        internal string FormulaReadable
        {
            // Builds "source | method | detail" from short codes. A source outside the listed
            // cases shows "No", and a method outside the listed cases, such as No, leaves the
            // middle part empty.
            get
            {
                var temp = new StringBuilder(100);
                switch (AccountSourceObject)
                {
                    case RSettlementAgentMetod.AdditionalObject:
                        temp.Append("SDID");
                        break;
                    case RSettlementAgentMetod.MainObject:
                        temp.Append("DCID");
                        break;
                    case RSettlementAgentMetod.OperationDocuments:
                        temp.Append("OperDoc");
                        break;
                    case RSettlementAgentMetod.OtherObjects:
                        temp.Append("ObjAP");
                        break;
                    case RSettlementAgentMetod.Еxecutor:
                        temp.Append("OWID");
                        break;
                    default:
                        temp.Append("No");
                        break;
                }
                temp.Append(" | ");
                switch (AccountSearchMethod)
                {
                    case RAccountSearchMethod.AgreeAccountType:
                        temp.Append("AACF");
                        break;
                    case RAccountSearchMethod.BaseAgreeAccountType:
                        temp.Append("AACF_BASE");
                        break;
                    case RAccountSearchMethod.ByAccountID:
                        temp.Append("ACNC");
                        break;
                    case RAccountSearchMethod.ByAccountName:
                        temp.Append("ACCN");
                        break;
                    case RAccountSearchMethod.ByACGN:
                        temp.Append("ACGN");
                        break;
                    case RAccountSearchMethod.ByObjectDepartment:
                        temp.Append("OWID");
                        break;
                }
                temp.Append(" | ");
                // With ByAccountID the detail is just the sign name. Otherwise the type name is
                // looked up by parsing TypicalAccountName as an integer ID. For MainObject, ByACGN
                // and TypicalAccountName "12" naming type "Cash", the text is "DCID | ACGN |
                // Cash".
                if (AccountSearchMethod == RAccountSearchMethod.ByAccountID)
                {
                    temp.Append(AnalyticalSignName);
                }
                else
                {
                    IAccountType at = null;
                    int acgn;
                    if (int.TryParse(TypicalAccountName, out acgn))
                    {
                        at = RAccountTypeCollection.AccountTypeCollection.FirstOrDefault(p => p.ID == new decimal(acgn));
                    }
                    // When the name is not numeric or no type has that ID, the detail part stays
                    // empty, leaving the text ending in " | ".
                    if (at != null)
                    {
                        //Имя типа счета
                        temp.Append(at.Name);
                        //Имя анализа.
                        switch (AccountSearchMethod)
                        {
                            // Only ByAccountName adds the sign after the type name. Other methods
                            // show the type alone even when a sign is set.
                            case RAccountSearchMethod.ByAccountName:
                                {
                                    temp.Append(" | ");
                                    temp.Append(AnalyticalSignName);
                                }
                                break;
                        }
                    }
                }
                return temp.ToString();
            }
        }

        /// <summary>
        /// Записанная  условной  формулы  и  путь  к  счету.
        /// </summary>
        internal string Formula
        {
            // Writes the text that Parse reads back: an optional condition, the numeric source and
            // method, and a path. The condition and its colon are written only when IsDefault is
            // false, giving Parse the four-part versus three-part difference it relies on.
            get
            {
                var temp = new StringBuilder(100);
                if (!IsDefault)
                {
                    temp.Append(Criteria);
                    temp.Append(':');
                }
                temp.Append((int)AccountSourceObject);
                temp.Append(':');
                temp.Append((int)AccountSearchMethod);
                temp.Append(':');

                // For ByAccountID the path always starts with "0". Only for the OtherObjects
                // source is ".code.sign" added. The code is -1 for a USER_AP sign, -2 for
                // ADD_INFO, and 0 otherwise or when the name is not found. For example
                // "0.-1.Amount", which Parse reads back as type "0" and sign "Amount".
                if (AccountSearchMethod == RAccountSearchMethod.ByAccountID)
                {
                    temp.Append('0');
                    //указание счета через определения АП
                    if (AccountSourceObject == RSettlementAgentMetod.OtherObjects)
                    {
                        int AP = 0;
                        var sig = AccountDefinition.FinancialAccountingSxema.AnalyticalSignCollection.FindByName(
                            AnalyticalSignName);
                        if (sig != null)
                        {
                            if (sig.SignType == RTypicalAnalyticalSignType.USER_AP)
                            {
                                AP = -1;
                            }
                            else if (sig.SignType == RTypicalAnalyticalSignType.ADD_INFO)
                            {
                                AP = -2;
                            }
                        }
                        temp.Append('.');
                        temp.Append(AP);
                        temp.Append('.');
                        temp.Append(AnalyticalSignName);
                    }
                }
                else
                {
                    IAccountType at = null;
                    int acgn;
                    // The type ID must parse as an integer and match an entry of the account type
                    // collection before its member type can be written into the path.
                    if (int.TryParse(TypicalAccountName, out acgn))
                    {
                        at = RAccountTypeCollection.AccountTypeCollection.FirstOrDefault(p => p.ID == new decimal(acgn));
                    }
                    if (at != null)
                    {
                        temp.Append(TypicalAccountName);
                        temp.Append('.');
                        //Указание счета через определение  группы
                        if (AccountSourceObject == RSettlementAgentMetod.OtherObjects)
                        {
                            temp.Append(Convert.ToInt64(at.MemberType));
                            temp.Append('.');
                            temp.Append(AnalyticalSignName);
                        }
                        else if (string.IsNullOrEmpty(AnalyticalSignName))
                        {
                            // A found type without a sign gives "id.memberType"; with a sign it
                            // gives "id.sign" and leaves the member type out.
                            temp.Append(Convert.ToInt64(at.MemberType));
                        }
                        else
                        {
                            temp.Append(AnalyticalSignName);
                        }
                    }
                    else
                    {
                        // When the type is not found, for example when the name is not numeric,
                        // the stored name is written as is, followed by ".sign" if there is one.
                        temp.Append(TypicalAccountName);
                        if (!string.IsNullOrEmpty(AnalyticalSignName))
                        {
                            temp.Append('.');
                            temp.Append(AnalyticalSignName);
                        }
                    }
                }
                return temp.ToString();
            }
        }

        #region Счет для группы

        /// <summary>
        /// Условие помещения.
        /// </summary>
        [RValidateProperty]
        public string Criteria
        {
            get { return m_Criteria; }
            // The equality check means assigning the same text raises nothing. This matters
            // because RefreshCriteria writes back here each time the condition function's
            // expression changes.
            set
            {
                if (m_Criteria != value)
                {
                    m_Criteria = value;
                    RaisePropertyChanged(() => Criteria);
                }
            }
        }

        public RFunction ConditionFunction
        {
            // Built once and then cached. Its root is an "And" function with the schema's
            // variables and functions. The current Criteria is parsed into its first argument, and
            // any parse errors collected here are discarded. Later changes to Criteria do not
            // rebuild it.
            get
            {
                if (_conditionFunction == null)
                {
                    var avars = ((IConditionBuilderDataProvider)AccountDefinition.FinancialAccountingSxema).AvailableVariables;
                    _conditionFunction = RFunction.CreateFunction(RBaseFunction.GetFunction("And", true));
                    _conditionFunction.AvailableVariables = avars;
                    _conditionFunction.AvailableFunctions = ((IConditionBuilderDataProvider)AccountDefinition.FinancialAccountingSxema).AvailableFunctions;
                    //Если критерии непусты пошерстим их
                    if (!string.IsNullOrWhiteSpace(Criteria))
                    {
                        var errorcol = new ObservableCollection<TextConditionError>();
                        var expr = ParseManager.Parse(Criteria, avars, errorcol, _conditionFunction);
                        _conditionFunction.ReplaceArg(expr, 0, false);
                    }
                    // The subscription keeps Criteria in step with edits made through the
                    // function: each expression change flows back through RefreshCriteria.
                    _conditionFunction.PropertyChanged += ConditionOnPropertyChanged;
                }
                return _conditionFunction;
            }
        }

        private void ConditionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes to the property named "UniversalExperssion", spelled as the function
            // raises it, rewrite the condition text.
            if (propertyChangedEventArgs.PropertyName == "UniversalExperssion")
            {
                RefreshCriteria();
            }
        }

        /// <summary>
        /// Обновляет текст условия
        /// </summary>
        internal void RefreshCriteria()
        {
            // Does nothing until ConditionFunction has been built. Otherwise it takes the
            // function's expression with its outer brackets removed.
            if (_conditionFunction != null)
            {
                string c = BaseParser.TrimBasket(_conditionFunction.UniversalExperssion, '(', ')');
                // The text "Empty" becomes null, which makes IsDefault true, so Formula then
                // leaves out the condition part.
                if (c == "Empty")
                {
                    c = null;
                }
                Criteria = c;
            }
        }



        #endregion

        /// <summary>
        /// Групповое  имя  счета.
        /// </summary>
        [RValidateProperty]
        public string TypicalAccountName
        {
            get { return m_TypicalAccountName; }
            // Always notifies and tells the owner its formula changed, with no equality check. The
            // source and method setters rely on this when they clear the name.
            set
            {
                m_TypicalAccountName = value;
                RaisePropertyChanged(() => TypicalAccountName);
                AccountDefinition.RaiseFormulaChanged();
            }
        }

        public IEnumerable<IAccountType> TypicalAccountsOld
        {
            // Chooses a subset of account types by member type code from the source and method.
            // When more than one flag is set, the first in this order wins: agreement types, then
            // standard types, then operation documents, then other objects. It returns null rather
            // than an empty list when no flag applies, for example for the No source or for
            // ByAccountID.
            get
            {
                bool byStType = false;
                bool byAGT = false;
                bool byODoc = false;
                bool byOtherObject = false;
                IEnumerable<IAccountType> result = null;
                //Опция запроса для списка счетов
                switch (AccountSourceObject)
                {
                    case RSettlementAgentMetod.MainObject:
                    case RSettlementAgentMetod.AdditionalObject:
                        {
                            if (AccountSearchMethod == RAccountSearchMethod.AgreeAccountType ||
                                AccountSearchMethod == RAccountSearchMethod.BaseAgreeAccountType)
                            {
                                byAGT = true;
                            }
                            if (AccountSearchMethod == RAccountSearchMethod.ByObjectDepartment ||
                                AccountSearchMethod == RAccountSearchMethod.ByACGN)
                            {
                                byStType = true;
                            }
                        }
                        break;
                    case RSettlementAgentMetod.Еxecutor:
                        {
                            if (AccountSearchMethod == RAccountSearchMethod.ByACGN)
                            {
                                byStType = true;
                            }
                            if (AccountSearchMethod == RAccountSearchMethod.ByAccountName)
                            {
                                byOtherObject = true;
                            }
                        }
                        break;
                    case RSettlementAgentMetod.OtherObjects:
                        {
                            if (AccountSearchMethod == RAccountSearchMethod.ByACGN)
                            {
                                byStType = true;
                            }
                        }
                        break;
                    case RSettlementAgentMetod.OperationDocuments:
                        {
                            if (AccountSearchMethod == RAccountSearchMethod.ByACGN)
                            {
                                byODoc = true;
                            }
                        }
                        break;
                }
                if (byAGT)
                {
                    //Баланс  категория или внебалансовый  счет.
                    result = RAccountTypeCollection.AccountTypeCollection.Where(p => p.MemberType == new decimal(101) ||
                        p.MemberType == new decimal(109));
                }
                else
                {
                    if (byStType)
                    {
                        result = RAccountTypeCollection.AccountTypeCollection.Where(
                            p =>
                            (p.MemberType >= new decimal(130) && p.MemberType <= new decimal(138)) ||
                            p.MemberType == new decimal(110) || p.MemberType == new decimal(100));
                    }
                    else
                    {
                        if (byODoc)
                        {
                            result =
                                RAccountTypeCollection.AccountTypeCollection.Where(
                                    p => p.MemberType == new decimal(200));
                        }
                        else
                        {
                            if (byOtherObject)
                            {
                                result = RAccountTypeCollection.AccountTypeCollection.Where(
                                    p => p.MemberType == new Decimal(300));
                            }
                        }
                    }
                }
                // The filtered sequence is copied into a list, so the result does not change if
                // the collection changes later.
                List<IAccountType> temp = null;
                if (result != null)
                {
                    temp = new List<IAccountType>(result);
                }
                return temp;
            }
        }

        public ICollection<INamedValue> TypicalAccounts
        {
            // Builds a new list on each read; it is empty for ByAccountID. Otherwise it can begin
            // with ACGN101_NUM_AP signs from the schema, followed by each non-deleted account type
            // that passes CheckACGN. Types are keyed by their integer ID as text, which Formula
            // and FormulaReadable parse back with int.TryParse.
            get
            {
                var result = new List<INamedValue>();
                var objsource = AccountSourceObject;
                var accmode = AccountSearchMethod;
                if (accmode != RAccountSearchMethod.ByAccountID)
                {
                    var proto = AccountDefinition.FinancialAccountingSxema.AnalyticalSignCollection;
                    // ACGN<--AP(101,"мемберттп балансового счета")
                    if (CheckACGN(objsource, accmode, RObjectStandardTypes.AccountRecording) ||
                        AccountSearchMethod == RAccountSearchMethod.ByACGN)
                    {
                        #region  АП для 101 ПБС

                        if (AccountSourceObject != RSettlementAgentMetod.OtherObjects)
                        {
                            foreach (var json in proto)
                            {
                                if (!json.Deleted && json.SignType == RTypicalAnalyticalSignType.ACGN101_NUM_AP)
                                {
                                    var entry = new NamedValue(json.Name, json.Comment);
                                    result.Add(entry);
                                }
                            }
                        }

                        #endregion
                    }
                    foreach (var json in RAccountTypeCollection.AccountTypeCollection)
                    {
                        // The account type's member type is cast to RObjectStandardTypes, so
                        // CheckACGN compares the raw member type code against the enum values.
                        if (!json.Deleted && CheckACGN(objsource, accmode, (RObjectStandardTypes)(long)json.MemberType))
                        {
                            // The label reads "Name - (balance number), [type description]
                            // comment", and the bracketed balance number is left out when it is
                            // empty.
                            var tik = new StringBuilder();
                            tik.Append(json.Name);
                            tik.Append(" - ");
                            if (!string.IsNullOrEmpty(json.BalanceAccountNumber))
                            {
                                tik.Append('(');
                                tik.Append(json.BalanceAccountNumber);
                                tik.Append("), ");
                            }
                            tik.Append('[');
                            tik.Append(json.TypeDescription);
                            tik.Append("] ");
                            tik.Append(json.Comment);
                            var entry = new NamedValue(Convert.ToInt32(json.ID).ToString(), tik.ToString());
                            result.Add(entry);
                        }
                    }
                }
                return result;
            }
        }

        public bool IsDefault
        {
            // Blank or whitespace-only criteria count as no condition, so Formula writes three
            // parts and Parse reads no condition back.
            get { return String.IsNullOrWhiteSpace(Criteria); }
        }

        #region Источник счета

        /// <summary>
        /// Объект, от которого искать счет.
        /// </summary>
        public RSettlementAgentMetod AccountSourceObject
        {
            get { return m_AccountSourceObject; }
            // Changing the source resets the method to the first one allowed if the current one no
            // longer fits. It then clears the type and sign. Every source has at least one method,
            // which keeps methods[0] valid as long as the enum has no other members. A value
            // outside the listed sources gives an empty list, and the method falls back to No.
            set
            {
                // The order matters: the source is stored before the allowed methods are computed
                // from it. Any method change goes through the AccountSearchMethod setter, which
                // already clears the names; they are then cleared again here for the case where
                // the method was kept.
                m_AccountSourceObject = value;
                RaisePropertyChanged(() => AccountSourceObject);
                RaisePropertyChanged(() => AccountSearchMethods);
                var methods = GetAppropriateAccountSearchMethod(m_AccountSourceObject);
                if (!methods.Contains(AccountSearchMethod))
                {
                    // Index zero follows the order in GetAppropriateAccountSearchMethod. For
                    // example, switching to Executor while the method is AgreeAccountType selects
                    // ByACGN.
                    AccountSearchMethod = methods.Count > 0 ? methods[0] : RAccountSearchMethod.No;
                }
                RaisePropertyChanged(() => Formula);
                RaisePropertyChanged(() => IsAnalyticalSignsEnabled);
                AccountDefinition.RaiseFormulaChanged();
                TypicalAccountName = string.Empty;
                AnalyticalSignName = string.Empty;
            }
        }

        public IDictionary<RSettlementAgentMetod, string> AccountSourceObjects
        {
            // Offers every source in the enum, including No, without filtering.
            get { return EnumUtility.GetDictionary<RSettlementAgentMetod>(); }
        }

        /// <summary>
        /// Способ поиска счета.
        /// </summary>
        public RAccountSearchMethod AccountSearchMethod
        {
            get { return m_AccountSearchMethod; }
            // Stores the method, then notifies everything that depends on it: the type list, the
            // formula, both enabled flags and the owner's formula. It always clears the type and
            // sign afterwards, even when the same method is set again. Each clear runs a setter
            // that notifies the owner once more.
            set
            {
                m_AccountSearchMethod = value;
                RaisePropertyChanged(() => AccountSearchMethod);
                RaisePropertyChanged(() => TypicalAccounts);
                RaisePropertyChanged(() => Formula);
                RaisePropertyChanged(() => IsAccountSearchMethod);
                AccountDefinition.RaiseFormulaChanged();
                RaisePropertyChanged(() => IsAnalyticalSignsEnabled);

                RaisePropertyChanged(() => IsTypicalAccountsEnabled);
                TypicalAccountName = string.Empty;
                AnalyticalSignName = string.Empty;
            }
        }

        public bool IsAccountSearchMethod
        {
            // True only for ByAccountID, the method where the account is given through a sign
            // rather than a type.
            get { return AccountSearchMethod == RAccountSearchMethod.ByAccountID; }
        }

        #endregion
        #endregion

        #region Дополнительные функции

        /// <summary>
        /// Проверка на ACGN
        /// </summary>
        /// <param name="par_Pref">Объект, от которого идет поиск счета</param>
        /// <param name="par_Mode">Спаоспб поиска</param>
        /// <param name="par_MBST">Тип ACGN счета</param>
        /// <returns></returns>
        private static bool CheckACGN(RSettlementAgentMetod par_Pref, RAccountSearchMethod par_Mode, RObjectStandardTypes par_MBST)
        {
            // Checks rules in blocks, and the first block that matches the source, method and type
            // decides. Falling through all blocks returns false. temporig is fixed at 8, so the
            // off-balance tests in the first and fourth blocks always take the same branch.
            int temporig = 8;
            #region CgrTypes

            // AgreeAccountType from the main, additional or other object accepts the
            // AccountRecording and AccountRecOffBalance types; with temporig at 8 the off-balance
            // case returns true.
            if (par_Pref == RSettlementAgentMetod.MainObject || par_Pref == RSettlementAgentMetod.AdditionalObject ||
                par_Pref == RSettlementAgentMetod.OtherObjects)
            {
                if (par_Mode == RAccountSearchMethod.AgreeAccountType)
                {
                    if (par_MBST == RObjectStandardTypes.AccountRecording ||
                        par_MBST == RObjectStandardTypes.AccountRecOffBalance)
                    {
                        if (par_MBST == RObjectStandardTypes.AccountRecOffBalance)
                        {
                            if (temporig != 0)
                            {
                                return true;
                            }
                            return false;
                        }
                        return true;
                    }
                }
            }

            #endregion

            #region BalCgrAcc

            // BaseAgreeAccountType accepts the same two types, but only from the main or
            // additional object.
            if (par_Pref == RSettlementAgentMetod.MainObject || par_Pref == RSettlementAgentMetod.AdditionalObject)
            {
                if (par_Mode == RAccountSearchMethod.BaseAgreeAccountType)
                {
                    if (par_MBST == RObjectStandardTypes.AccountRecording ||
                        par_MBST == RObjectStandardTypes.AccountRecOffBalance)
                    {

                        return true;
                    }
                }
            }

            #endregion

            #region CgrAccST - Все плохо
            // ByObjectDepartment from the main, additional or other object accepts only the listed
            // active, passive and revaluation account types.
            if (par_Pref == RSettlementAgentMetod.MainObject || par_Pref == RSettlementAgentMetod.AdditionalObject ||
                par_Pref == RSettlementAgentMetod.OtherObjects)
            {
                if (par_Mode == RAccountSearchMethod.ByObjectDepartment)
                {
                    if (par_MBST == RObjectStandardTypes.AccountPas ||
                        par_MBST == RObjectStandardTypes.AccountPasStp ||
                        par_MBST == RObjectStandardTypes.AccountAct ||
                        par_MBST == RObjectStandardTypes.AccountActStp ||
                        par_MBST == RObjectStandardTypes.AccountActPas ||
                        par_MBST == RObjectStandardTypes.AccountRevAct ||
                        par_MBST == RObjectStandardTypes.AccountRevPas ||
                        par_MBST == RObjectStandardTypes.AccountRevActPas ||
                        par_MBST == RObjectStandardTypes.AccountRevStp)
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region AccCtGrp

            // ByACGN from the main, additional or other object accepts every type except
            // AccountRecording, and except AccountRecOffBalance, which returns false here since
            // temporig is 8. This includes types such as NaturalClient and Business.
            if (par_Pref == RSettlementAgentMetod.MainObject || par_Pref == RSettlementAgentMetod.AdditionalObject ||
                par_Pref == RSettlementAgentMetod.OtherObjects)
            {
                if (par_Mode == RAccountSearchMethod.ByACGN)
                {
                    if (par_MBST != RObjectStandardTypes.AccountRecording)
                    {
                        if (par_MBST == RObjectStandardTypes.AccountRecOffBalance)
                        {
                            if (temporig == 8)
                            {
                                return false;
                            }
                            return true;
                        }
                        return true;
                    }
                }
            }

            #endregion

            #region Выполнители

            // ByACGN from the executor accepts only the same active, passive and revaluation types
            // as the department rule. OtherObjects is listed too but has already been decided by
            // the block above.
            if (par_Pref == RSettlementAgentMetod.Еxecutor || par_Pref == RSettlementAgentMetod.OtherObjects)
            {
                if (par_Mode == RAccountSearchMethod.ByACGN)
                {
                    if (par_MBST == RObjectStandardTypes.AccountPas ||
                        par_MBST == RObjectStandardTypes.AccountPasStp ||
                        par_MBST == RObjectStandardTypes.AccountAct ||
                        par_MBST == RObjectStandardTypes.AccountActStp ||
                        par_MBST == RObjectStandardTypes.AccountActPas ||
                        par_MBST == RObjectStandardTypes.AccountRevAct ||
                        par_MBST == RObjectStandardTypes.AccountRevPas ||
                        par_MBST == RObjectStandardTypes.AccountRevActPas || 
                        par_MBST == RObjectStandardTypes.AccountRevStp)
                    {
                        return true;
                    }
                }
            }

            // ByAccountName, from the executor or other objects, accepts only the NaturalClient
            // type.
            if (par_Pref == RSettlementAgentMetod.Еxecutor || par_Pref == RSettlementAgentMetod.OtherObjects)
            {
                if (par_Mode == RAccountSearchMethod.ByAccountName)
                {
                    if (par_MBST == RObjectStandardTypes.NaturalClient)
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region Документ
            //Для счетов от операционных документов
            if (par_Pref == RSettlementAgentMetod.OperationDocuments)
            {
                if (par_MBST == RObjectStandardTypes.Business)
                {
                    return true;
                }
            }

            #endregion
            return false;
        }

        /// <summary>
        /// Возвращает коллекцию доступных методов для определения счета, отностительно выбранного объекта источника счета.
        /// </summary>
        /// <param name="objectSource"></param>
        /// <returns></returns>
        private List<RAccountSearchMethod> GetAppropriateAccountSearchMethod(RSettlementAgentMetod objectSource)
        {
            // The order of each list matters, because the AccountSourceObject setter falls back to
            // its first entry, and AccountSearchMethods shows the entries in this order. For No,
            // or any source not listed, the list is empty.
            var result = new List<RAccountSearchMethod>();
            switch (objectSource)
            {
                case RSettlementAgentMetod.AdditionalObject:
                case RSettlementAgentMetod.MainObject:
                    {
                        result.Add(RAccountSearchMethod.AgreeAccountType);
                        result.Add(RAccountSearchMethod.ByObjectDepartment);
                        result.Add(RAccountSearchMethod.ByACGN);
                        result.Add(RAccountSearchMethod.ByAccountID);
                        result.Add(RAccountSearchMethod.BaseAgreeAccountType);
                        break;
                    }
                case RSettlementAgentMetod.Еxecutor:
                    {
                        result.Add(RAccountSearchMethod.ByACGN);
                        result.Add(RAccountSearchMethod.ByAccountName);
                        break;
                    }
                case RSettlementAgentMetod.OtherObjects:
                    {
                        result.Add(RAccountSearchMethod.AgreeAccountType);
                        result.Add(RAccountSearchMethod.ByObjectDepartment);
                        result.Add(RAccountSearchMethod.ByACGN);
                        result.Add(RAccountSearchMethod.ByAccountID);
                        break;
                    }
                case RSettlementAgentMetod.OperationDocuments:
                    {
                        result.Add(RAccountSearchMethod.ByACGN);
                        break;
                    }
            }
            return result;
        }

        public IDictionary<RAccountSearchMethod, string> AccountSearchMethods
        {
            get
            {
                // Keeps only the methods allowed for the current source, in the allowed order,
                // labelled with the texts from the full enum dictionary. Each allowed method must
                // have an entry there for the lookup to succeed.
                var am = EnumUtility.GetDictionary<RAccountSearchMethod>();
                var result = new Dictionary<RAccountSearchMethod, string>();
                var methods = GetAppropriateAccountSearchMethod(AccountSourceObject);
                foreach (var item in methods)
                {
                    result.Add(item, am[item]);
                }
                return result;
            }
        }

        #endregion

        #region IBDObjectReference Members

        /// <summary>
        /// Returns the ID given to the deserializing constructor, or zero. Assignments through the
        /// interface are ignored.
        /// </summary>
        decimal IBDObjectReference.ID
        {
            get
            {
                return m_ID;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reports zero as the type ID and ignores assignments.
        /// </summary>
        long IBDObjectReference.TypeID
        {
            get { return 0; }
            set
            {
            }
        }

        #endregion
    }
}
