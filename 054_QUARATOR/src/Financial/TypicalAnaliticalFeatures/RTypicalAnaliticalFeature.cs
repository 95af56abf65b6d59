/*
 * Represents a stored typical analytical feature keyed by FHTP, Type and Code, loaded and saved
 * through the stored procedures named in the class attributes. Each loaded property's getter calls
 * CheckLoad before reading its backing field, and most setters store the value and raise a
 * property-change notification. The Flag string packs several settings by character position.
 * lstFlags splits Flag into a list whose index equals the 1-based character position, the boolean
 * flag properties read and write single slots, and pr_resetFlags joins the slots back into Flag
 * after each change. Slot 3 holds one sum-type letter, so setting one sum-type property to true
 * replaces the others.
 */
using System;
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Financial.TypicalAnaliticalFeatures
{

    /// <summary>
    /// Типовой аналитический признак
    /// </summary>
    [RLoadProcedure("ANALITICCOLLECTION.LOAD_TYPICALANALITICALFEATURE", ThisOnly = true)]
    [RSavedProcedure("ANALITICCOLLECTION.SAVE_TYPICALANALITICALFEATURE", ThisOnly = true)]
    [RSavedClassProperty("CODE", "CODE", "Code", LoadOraType = DbParameterType.Varchar2, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Varchar2, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("", "IsDeleted", "IsDeleted", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("TYPE", "TYPE", "Type", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("FHTP", "FHTP", "FHTP", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    public class RTypicalAnaliticalFeature: QUARATOR.Common.RBaseObject, QUARATOR.Interfaces.ITypicalAnaliticalFeature
    {

        #region Private members
        /// <summary>
        /// FHTP, Type and Code form the key: the class attributes pass them as InputOutput
        /// parameters to both the load and the save procedure.
        /// </summary>
        private decimal d_FHTP;
        private decimal d_type;
        private string s_code;
        private string s_name;
        private decimal d_sort;
        /// <summary>
        /// Id of the list value behind AnaliticalFeature; setting it through IdList drops the
        /// cached u_analiticalFeature.
        /// </summary>
        private decimal d_idList;
        /// <summary>
        /// Cache filled lazily by AnaliticalFeature from IdList and reset to null whenever IdList
        /// is set.
        /// </summary>
        private QUARATOR.TypeManager.Report.SetOfValues u_analiticalFeature;
        private decimal d_archDate;
        private string s_filedName;
        private string s_listForFrom;
        private string s_listForWhere;
        /// <summary>
        /// Raw positional flag string; pr_resetFlags rewrites it from lst_flags after every flag
        /// change.
        /// </summary>
        private string s_flag;
        /// <summary>
        /// Positional split of s_flag, built on the first read of lstFlags that finds a non-empty
        /// Flag; the boolean flag setters then edit this list.
        /// </summary>
        private System.Collections.Generic.List<string> lst_flags;


        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор для создания нового объекта
        /// </summary>
        public RTypicalAnaliticalFeature() : base()
        {
            // A new object is marked New, so IsNew reports 1 to the save procedure.
            this.New = true;
        }

        /// <summary>
        /// Конструктор для создания старого объекта
        /// </summary>
        public RTypicalAnaliticalFeature(decimal fhtp, decimal type, string code)
        {
            // Key values go straight into the fields, so no property-change notifications are
            // raised during construction.
            this.d_FHTP = fhtp;
            this.d_type = type;
            this.s_code = code;
            // Для старого объекта параметр New = false
            this.New = false;

        }
        #endregion

        /// <summary>
        /// ФХОТ признч
        /// </summary>
        public decimal FHTP
        {
            get
            {
                // CheckLoad runs before each read so the field holds loaded data rather than its
                // default; the loaded properties below follow the same pattern.
                this.CheckLoad();
                return this.d_FHTP;
            }
            set
            {
                this.d_FHTP = value;
                this.RaisePropertyChanged(() => this.FHTP);
            }
        }

        /// <summary>
        /// Тип признака
        /// </summary>
        public decimal Type
        {
            get
            {
                this.CheckLoad();
                return this.d_type;
            }
            set
            {
                this.d_type = value;
                this.RaisePropertyChanged(() => this.Type);
            }
        }

        /// <summary>
        /// Код признака
        /// </summary>
        public string Code
        {
            get
            {
                this.CheckLoad();
                // Null is replaced by string.Empty and stored back, so callers never get null;
                // Name, FieldName, ListForFrom, ListForWhere and Flag do the same.
                if (this.s_code == null)
                {
                    this.s_code = string.Empty;
                }
                return this.s_code;
            }
            set
            {
                this.s_code = value;
                this.RaisePropertyChanged(() => this.Code);

            }
        }

        /// <summary>
        /// Наименование признака
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92NAME", "Name")]
        public string Name
        {
            get
            {
                this.CheckLoad();
                if (this.s_name == null)
                {
                    this.s_name = string.Empty;
                }
                return this.s_name;
            }
            set
            {
                this.s_name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Порядок сортировки признака
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92SORT", "Sort")]
        public decimal Sort
        {
            get
            {
                this.CheckLoad();
                return this.d_sort;
            }
            set
            {
                this.d_sort = value;
                this.RaisePropertyChanged(() => this.Sort);
            }
        }

        /// <summary>
        /// Id значения списка
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92IDLS", "IdList")]
        public decimal IdList
        {
            get
            {
                this.CheckLoad();
                return this.d_idList;
            }
            set
            {
                this.d_idList = value;
                // Clearing the cache makes the next AnaliticalFeature read rebuild it from the new
                // id.
                this.u_analiticalFeature = null;
                this.RaisePropertyChanged(() => this.IdList);
                // AnaliticalFeature has no setter, so its change is announced here, where its
                // source id changes.
                this.RaisePropertyChanged(() => this.AnaliticalFeature);
            }
        }

        /// <summary>
        /// Аналитический признак
        /// </summary>
        public QUARATOR.Interfaces.IAnaliticalFeature AnaliticalFeature
        {
            get
            {
                // An IdList of 0 yields null. Reading IdList here also goes through CheckLoad.
                if (this.u_analiticalFeature == null && this.IdList != 0)
                {
                    // The SetOfValues is created once and reused until IdList is set again.
                    this.u_analiticalFeature = new TypeManager.Report.SetOfValues(this.IdList, true);
                }
                return this.u_analiticalFeature;
            }
        }

        /// <summary>
        /// Архивная дата
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get
            {
                this.CheckLoad();
                return this.d_archDate;
            }
            set
            {
                this.d_archDate = value;
                this.RaisePropertyChanged(() => this.ArchDate);
            }
        }

        /// <summary>
        /// Наименование и формат поля
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92FNAM", "FieldName")]
        public string FieldName
        {
            get
            {
                this.CheckLoad();
                if (this.s_filedName == null)
                {
                    this.s_filedName = System.String.Empty;
                }
                return this.s_filedName;
            }
            set
            {
                this.s_filedName = value;
                this.RaisePropertyChanged(() => this.FieldName);
            }
        }

        /// <summary>
        /// Таблицы списка для OSS_B2.FROM
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92FROM", "ListForFrom")]
        public string ListForFrom
        {
            get
            {
                this.CheckLoad();
                if (this.s_listForFrom == null)
                {
                    this.s_listForFrom = System.String.Empty;
                }
                return this.s_listForFrom;
            }
            set
            {
                this.s_listForFrom = value;
                this.RaisePropertyChanged(() => this.ListForFrom);
            }
        }

        /// <summary>
        /// Условие отбора для OSS_B2.WHERE
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92WHER", "ListForWhere")]
        public string ListForWhere
        {
            get
            {
                this.CheckLoad();
                if (this.s_listForWhere == null)
                {
                    this.s_listForWhere = System.String.Empty;
                }
                return this.s_listForWhere;
            }
            set
            {
                this.s_listForWhere = value;
                this.RaisePropertyChanged(() => this.ListForWhere);
            }
        }

        /// <summary>
        /// Флаг
        /// </summary>
        [QUARATOR.Common.RSavedProperty("T92FLAG", "Flag")]
        public string Flag
        {
            get
            {
                this.CheckLoad();
                if (this.s_flag == null)
                {
                    this.s_flag = System.String.Empty;
                }
                return this.s_flag;
            }
            // The private setter raises no notification; pr_resetFlags calls it, and each flag
            // property raises its own notification after that call.
            private set
            {
                this.s_flag = value;
            }
        }

        /// <summary>
        /// Массив флагов по позициям
        /// </summary>
        protected System.Collections.Generic.List<string> lstFlags
        {
            get
            { // Создаем массив, если его нет
                // The list stays null while Flag is null or empty, so every flag getter returns
                // false.
                if (this.lst_flags == null && !System.String.IsNullOrEmpty(this.Flag))
                {
                    this.lst_flags = new System.Collections.Generic.List<string>();
                    // The placeholder at index 0 puts the first character of Flag at index 1,
                    // matching the positions the flag properties use.
                    this.lst_flags.Add(System.String.Empty);
                    foreach (char ch in this.Flag)
                    {
                        // Each character becomes a one-character string; Flag "10S" gives the
                        // slots "", "1", "0", "S".
                        this.lst_flags.Add(System.Convert.ToString(ch));
                    }
                    // Если последние позиции не заполнены заполняем их
                    if (this.lst_flags.Count < 7)
                    {
                        // Count is captured before the loop because Add changes it. For "10S" the
                        // count is 4, so 3 empty slots are added and indices 0 to 6 exist. A Flag
                        // longer than six characters gets no padding.
                        int lnt = this.lst_flags.Count;
                        for (int i = 0; i < 7 - lnt; i++)
                        {
                            this.lst_flags.Add(System.String.Empty);
                        }
                    }
                }
                // Returns the cached list, or null when Flag was empty. A built list is not
                // rebuilt when Flag changes.
                return this.lst_flags;
            }
        }

        /// <summary>
        /// Собирает флаги в строку признака для сохранения
        /// Метод вызывается в сетах так как поле формироется из отдельных полей 
        /// </summary>
        private void pr_resetFlags()
        {
            string s = "";
            // If the list was never built there is nothing to join, and Flag keeps its value.
            if (this.lstFlags == null)
            {
                return;
            }
            foreach (string val in this.lstFlags)
            {
                // Slots are joined in order, and empty or null slots add nothing: "", "1", "0",
                // "S", "", "", "" becomes "10S".
                s += val;
            }
            // Writing Flag keeps the saved column in step with the edited slots; lst_flags already
            // holds the new values and is not rebuilt.
            this.Flag = s;
        }

        /// <summary>
        /// Используется в комиссионном вознаграждении для торговых терминалов
        /// </summary>
        public bool IsAPUsedInComissionRates
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Position 1: only "1" reads as true; "0", an empty slot or any other
                    // character reads as false.
                    return this.lstFlags[1] == "1";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    this.lstFlags[1] = "1";
                }
                else
                {
                    this.lstFlags[1] = "0";
                }
                // Flag is rewritten before the notification, so listeners see a Flag that already
                // holds the new value.
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsAPUsedInComissionRates);
            }
        }

        /// <summary>
        /// Признак используемый в разбивчной схеме
        /// </summary>
        public bool IsUsedInDecompositionScheme
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Position 2 is stored inverted: "1" means not used, and any other value,
                    // empty included, reads as true. Flag "11" gives false; Flag "10" gives true.
                    return this.lstFlags[2] != "1";
                }
                return false;
            }
            set
            {
                // Writes keep the inverted encoding: false stores "1" and true stores "0".
                if (!value)
                {
                    this.lstFlags[2] = "1";
                }
                else
                {
                    this.lstFlags[2] = "0";
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsUsedInDecompositionScheme);
            }
        }

        /// <summary>
        /// Тип суммы, суммы на вход основной операции
        /// </summary>
        public bool IsMainOperationSum
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Position 3 holds one sum-type letter: S for the main operation sum, F for
                    // the transfer commission, A for the additional sum, C for the conversion
                    // part, K for the receiver commission and P for credit interest; an empty slot
                    // or "_" reads as IsOthers.
                    return this.lstFlags[3] == "S";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    // The letter is written before the siblings are set to false. A sibling's
                    // false branch clears the slot only when it holds that sibling's own letter,
                    // so with "S" already stored each sibling only rebuilds Flag and raises its
                    // own change notification.
                    lstFlags[3] = "S";
                    this.IsCommisionForTranslation = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsCommisionForReciver = false;
                    this.IsPercentegSumForCredit = false;
                    this.IsOthers = false;

                }
                else
                {
                    // Setting false clears the slot only when it holds this property's letter, so
                    // another sum type is never erased.
                    if (this.lstFlags[3] == "S")
                    {
                        // A null slot adds nothing when pr_resetFlags joins the list.
                        this.lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsMainOperationSum);
            }
        }

        /// <summary>
        /// Тип суммы, комиссия за перевод
        /// </summary>
        public bool IsCommisionForTranslation
        {
            get
            {
                if (this.lstFlags != null)
                {
                    return this.lstFlags[3] == "F";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[3] = "F";
                    this.IsMainOperationSum = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsCommisionForReciver = false;
                    this.IsPercentegSumForCredit = false;
                    this.IsOthers = false;
                }
                else
                {
                    if (lstFlags[3] == "F")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsCommisionForTranslation);
            }
        }

        /// <summary>
        /// Тип суммы, типа сумма  дополнительная к сумме к переводу
        /// </summary>
        public bool IsAdditionalSumForTranslation
        {
            get
            {
                if (this.lstFlags != null)
                {
                    return this.lstFlags[3] == "A";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[3] = "A";
                    // Same order as in IsMainOperationSum: "A" is stored first, so the sibling
                    // calls leave it in place.
                    this.IsMainOperationSum = false;
                    this.IsCommisionForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsCommisionForReciver = false;
                    this.IsPercentegSumForCredit = false;
                    this.IsOthers = false;
                }
                else
                {
                    if (lstFlags[3] == "A")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsAdditionalSumForTranslation);
            }
        }

        /// <summary>
        /// Тип суммы, часть конвертации
        /// </summary>
        public bool IsConvertionPart
        {
            get
            {
                if (this.lstFlags != null)
                {
                    return this.lstFlags[3] == "C";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[3] = "C";
                    this.IsMainOperationSum = false;
                    this.IsCommisionForTranslation = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsCommisionForReciver = false;
                    this.IsPercentegSumForCredit = false;
                    this.IsOthers = false;
                }
                else
                {
                    if (lstFlags[3] == "C")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsConvertionPart);
            }
        }

        /// <summary>
        /// Тип суммы, комиссия за получение
        /// </summary>
        public bool IsCommisionForReciver
        {
            get
            {
                if (this.lstFlags != null)
                {
                    return this.lstFlags[3] == "K";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[3] = "K";
                    this.IsMainOperationSum = false;
                    this.IsCommisionForTranslation = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsPercentegSumForCredit = false;
                    this.IsOthers = false;

                }
                else
                {
                    if (lstFlags[3] == "K")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsCommisionForReciver);
            }
        }

        /// <summary>
        /// Тип суммы, процентная сумма кредита
        /// </summary>
        public bool IsPercentegSumForCredit
        {
            get
            {
                if (this.lstFlags != null)
                {
                    return this.lstFlags[3] == "P";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[3] = "P";
                    this.IsMainOperationSum = false;
                    this.IsCommisionForTranslation = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsCommisionForReciver = false;
                    this.IsOthers = false;

                }
                else
                {
                    if (lstFlags[3] == "P")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsPercentegSumForCredit);
            }
        }

        /// <summary>
        /// Тип суммы, Неопределённая
        /// </summary>
        public bool IsOthers
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Both an empty slot and "_" count as the undefined type; a slot set to null
                    // by another sum type's false branch matches neither and reads as false here.
                    return this.lstFlags[3] == "" || this.lstFlags[3] == "_";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    // The undefined type is written as an empty slot, one of the two values the
                    // getter accepts.
                    lstFlags[3] = "";
                    this.IsMainOperationSum = false;
                    this.IsCommisionForTranslation = false;
                    this.IsAdditionalSumForTranslation = false;
                    this.IsConvertionPart = false;
                    this.IsCommisionForReciver = false;
                    this.IsPercentegSumForCredit = false;

                }
                else
                {
                    // Only an empty slot is cleared here; a "_" value read from Flag stays in
                    // place.
                    if (lstFlags[3] == "")
                    {
                        lstFlags[3] = null;
                    }
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsOthers);
            }
        }

        /// <summary>
        /// Для построения деревьев с выбором платежных соглашений
        /// </summary>
        public bool IsUsedInChoiseAgreeTreeWithPC
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Position 4 uses "1" for set and "0" for cleared, and the setter writes one
                    // of these before Flag is rejoined.
                    return this.lstFlags[4] == "1";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[4] = "1";
                }
                else
                {
                    lstFlags[4] = "0";
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsUsedInChoiseAgreeTreeWithPC);
            }
        }

        /// <summary>
        /// Для построения деревьев с выбором соглашений на тарифный пакет
        /// </summary>
        public bool IsUsedInChoiseAgreeTreeWithTCP
        {

            get
            {
                if (this.lstFlags != null)
                {
                    // Position 5 uses the same "1"/"0" encoding as position 4.
                    return this.lstFlags[5] == "1";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[5] = "1";
                }
                else
                {
                    lstFlags[5] = "0";
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsUsedInChoiseAgreeTreeWithTCP);
            }
        }

        /// <summary>
        /// Используется в тарифах клиринга
        /// </summary>
        public bool IsUsedInTarifsCliring
        {
            get
            {
                if (this.lstFlags != null)
                {
                    // Position 6 is the last slot that the padding in lstFlags guarantees.
                    return this.lstFlags[6] == "1";
                }
                return false;
            }
            set
            {
                if (value)
                {
                    lstFlags[6] = "1";
                }
                else
                {
                    lstFlags[6] = "0";
                }
                this.pr_resetFlags();
                this.RaisePropertyChanged(() => this.IsUsedInTarifsCliring);
            }
        }

        /// <summary>
        /// Новая аналитика
        /// </summary>
        [QUARATOR.Common.RSavedProperty("", "IsNew")]
        public decimal IsNew
        {
            get
            {
                // Returned as decimal 1 or 0 because the class attribute passes IsNew to the save
                // procedure as a Decimal input parameter.
                return (this.New) ? 1 : 0;
            }
        }

        /// <summary>
        /// Удаляется ли аналитика
        /// </summary>
        [QUARATOR.Common.RSavedProperty("", "IsDeleted")]
        public decimal IsDeleted
        {
            get
            {
                // The base Deleted state gets the same 1/0 conversion for the IsDeleted save
                // parameter.
                return (this.Deleted) ? 1 : 0;
            }
        }

    }
}
