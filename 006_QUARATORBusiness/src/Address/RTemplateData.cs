/*
 * Holds address templates: a stored string of typed items that the UI edits as a list of
 * TypeContent rows, with field codes shown as readable labels. TemplateStrings parses
 * AddressTemplate once into that list, swapping each field code for its label from FieldText.
 * GetAddressTemplate rebuilds the stored form by swapping the labels back and joining the items
 * with separator char 1. MemberStatus determines which OwnerAddressTypes list is loaded, and
 * AddressType determines which types may be chosen as its transliteration source. The enabled
 * flags of both combo boxes are derived from those lists and IsEnabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.Address
{
    ///<summary>Объект, представляющий собой тип адреса и его содержимое</summary>
    public class TypeContent : ObservableObject
    {
        /// <summary>
        /// Only Content raises PropertyChanged; changes to IsNew and Type are not announced.
        /// </summary>
        private string content;

        /// <summary>Новый ли это адрес</summary>
        public bool IsNew { get; set; }

        /// <summary>Тип адреса</summary>
        public string Type { get; set; }

        /// <summary>Содержимое адреса</summary>
        public string Content
        {
            get { return this.content; }
            set
            {
                this.content = value;
                NotifyPropertyChanged("Content");
            }
        }

        ///<summary>Создается экземпляр класса</summary>
        /// <param name="IsNew">Новый ли это объект</param>
        public TypeContent(Boolean IsNew)
        {
            // Leaves Type and Content null. GetAddressTemplate treats a null Content as empty, and
            // a null Type adds nothing in front of the content.
            this.IsNew = IsNew;
        }

        ///<summary>Создается экземпляр класса</summary>
        /// <param name="Type">Тип адреса</param>
        /// <param name="Content">Содержимое адреса</param>
        public TypeContent(String Type, String Content)
        {
            this.Type = Type;
            this.Content = Content;
            IsNew = false;
        }
    }

    /// <summary>Шаблон автоматического составления адреса</summary>
    [RLoadProcedureAttribute("ADRESS.GetAddressTemplate", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("ADRESS.SaveAddressTemplate", CallLoad = false)]
    [RSavedClassPropertyAttribute("p_nATID", "ID",
    LoadOraType = DbParameterType.ptNumber, LoadDirection = ParameterDirection.Input,
    SavedOraType = DbParameterType.ptNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedOraType = DbParameterType.ptNumber, SavedDirection=ParameterDirection.Input)]
    [RSavedClassPropertyAttribute("T73ATDE", "p_sATDE", "Name")]
    public class RAddressTemplate : RObject
    {
        /// <summary>
        /// Set to true by TemplateStrings when the stored template starts with char 5, and written
        /// back by GetAddressTemplate as that same leading char 5.
        /// </summary>
        private bool _NoTrimSep = false;

        /// <summary>
        /// Built once, on the first read of TemplateStrings, and then reused, so later changes to
        /// AddressTemplate do not rebuild it.
        /// </summary>
        private ObservableCollection<TypeContent> _TemplateStrings = null;

        /// <summary>
        /// Maps field codes as stored in templates to the labels shown to the user; created on
        /// first use.
        /// </summary>
        private Dictionary<String, String> _FieldText = null;

        private List<string> _Texts = null;

        ///<summary>Создается экземпляр класса</summary>
        /// <param name="p_bNew">Новый ли создается объект</param>
        /// <param name="IsEnabled">Разрешен ли ввод содержимого адреса</param>
        public RAddressTemplate(bool p_bNew, bool IsEnabled)
            : base(p_bNew)
        {
            // IsEnabled gates both combo box flags below.
            this.IsEnabled = IsEnabled;
            if (p_bNew)
            {
                // A new template starts with -1 for both values. The status setter builds an
                // OwnerAddressTypes for -1, which skips Load and holds only the placeholder whose
                // Type is -1. AddressType -1 therefore matches that placeholder, and
                // cmbMemberStatusEnabled stays false until a positive status is chosen.
                MemberStatus = -1;
                AddressType = -1;
            }
        }

        private bool IsEnabled { get; set; }

        /// <summary>Признак сохранения разделителей пустых полей адреса</summary>
        public bool NoTrimSep
        {
            get { return _NoTrimSep; }
            set 
            {
                _NoTrimSep = value;
                NotifyPropertyChanged("NoTrimSep");
            }
        }

        /// <summary>Строки шаблона адреса</summary>
        public ObservableCollection<TypeContent> TemplateStrings
        {
            get
            {
                if (_TemplateStrings == null)
                {
                    _TemplateStrings = new ObservableCollection<TypeContent>();
                    if (AddressTemplate != null && AddressTemplate != "")
                    {
                        // A leading char 5 marks that separators of empty fields are kept. It is
                        // stripped from AddressTemplate itself, so after the first read the
                        // property no longer holds the prefix.
                        if (AddressTemplate.Length > 0 && AddressTemplate[0] == (char)5)
                        {
                            AddressTemplate = AddressTemplate.Substring(1);
                            NoTrimSep = true;
                        }

                        // One leading separator is dropped so the split does not start with an
                        // empty item. GetAddressTemplate does not write this separator back.
                        if (AddressTemplate.Length > 0 && AddressTemplate[0] == (char)1)
                        {
                            AddressTemplate = AddressTemplate.Substring(1);
                        }

                        // Example: char1 + "AN40HOUS" + char1 + "BN40STNM" gives two rows, Type
                        // "A" with Content "Дом" and Type "B" with Content "Название_улицы".
                        String[] arrayStr = AddressTemplate.Split((char)1);
                        for (Int32 i = 0; i < arrayStr.Length; i++)
                        {
                            if (arrayStr[i].Length == 0)
                            {
                                continue;
                            }
                            TypeContent item = new TypeContent(false);
                            // An empty item, such as one from two separators in a row, is skipped
                            // above because Substring needs at least one character.
                            item.Type = arrayStr[i].Substring(0, 1);
                            item.Content = arrayStr[i].Substring(1);
                            // Every code found anywhere in the content is swapped for its label by
                            // plain string replacement, one key after another.
                            foreach (String key in FieldText.Keys)
                            {
                                item.Content = item.Content.Replace(key, FieldText[key]);
                            }

                            _TemplateStrings.Add(item);
                        }
                    }
                }
                return _TemplateStrings;
            }
        }

        ///<summary>Возвращает строковое представление адреса</summary>
        public String GetAddressTemplate()
        {
            String result = "";
            for (Int32 i = 0; i < TemplateStrings.Count; i++)
            {
                // The reverse step turns every label in the edited content back into its code, so
                // typed text equal to a label is stored as a code too.
                String s = TemplateStrings[i].Content;
                if (s == null)
                {
                    s = "";
                }
                foreach (String key in FieldText.Keys)
                {
                    s = s.Replace(FieldText[key], key);
                }

                // The one-character Type goes back in front of the content, and every item after
                // the first is preceded by char 1. For the two rows above, the result is
                // "AN40HOUS" + char1 + "BN40STNM", with no leading separator.
                String rs = TemplateStrings[i].Type + s;
                if (i == 0)
                {
                    result = rs;
                }
                else
                {
                    result = result + (char)1 + rs;
                }
            }

            // The char 5 prefix is written only when there is at least one item, so an empty
            // template stays an empty string even with NoTrimSep set.
            if (NoTrimSep && result != "")
            {
                result = (char)5 + result;
            }

            return result;
        }

        /// <summary>
        /// Keys are the field codes as they appear in stored templates; values are the labels shown
        /// for editing. Both directions of the conversion and the Texts list use this one table.
        /// </summary>
        private Dictionary<String, String> FieldText
        {
            get
            {
                if (_FieldText == null)
                {
                    _FieldText = new Dictionary<string, string>();

                    _FieldText.Add("B78CNTR", "Числовой_код_страны");
                    _FieldText.Add("B78CNTN", "Название_страны(анг.)");
                    _FieldText.Add("B78CNNN", "Название_страны(рус.)");
                    _FieldText.Add("B78CCCR", "Трехсимвольный_код_страны");
                    _FieldText.Add("B78C2CD", "Двухсимвольный_код_страны");

                    _FieldText.Add("N40TRNM", "Тип_региона");
                    _FieldText.Add("N40RGNM", "Регион");

                    _FieldText.Add("N40TARE", "Тип_района");
                    _FieldText.Add("N40AREA", "Район");

                    _FieldText.Add("N40TSIT", "Тип_города");
                    _FieldText.Add("N40SITY", "Город");

                    _FieldText.Add("N40PNTP", "Тип_нас._пункта");
                    _FieldText.Add("N40PNNM", "Название_нас._пункта");

                    _FieldText.Add("N40PLAN", "Планировочная_структура");
                    _FieldText.Add("N40PLNT", "Тип_планировочной_структуры");

                    _FieldText.Add("N40STTP", "Тип_улицы");
                    _FieldText.Add("N40STNM", "Название_улицы");

                    _FieldText.Add("N40HOUS", "Дом");
                    _FieldText.Add("N40BLDN", "Корпус");
                    _FieldText.Add("N40COMP", "Строение");
                    _FieldText.Add("N40APRT", "Квартира");
                    _FieldText.Add("N40INDX", "Индекс");
                    _FieldText.Add("N40CODE", "Код_ОКАТО");
                    _FieldText.Add("N40OKTM", "Код_ОКТМО");

                    _FieldText.Add("N40NPAD", "Неразобранный_адрес");
                }
                return _FieldText;
            }
        }

        ///<summary>Текстовое обозначение полей адреса</summary>
        public List<String> Texts
        {
            get
            {
                // Filled once from the values of FieldText, one label per field code, and then
                // cached.
                if (_Texts == null)
                {
                    _Texts = new List<string>();
                    foreach (String key in FieldText.Keys)
                    {
                        _Texts.Add(FieldText[key]);
                    }
                }
                return _Texts;
            }
        }

        /// <summary>Статус участника</summary>
        [RSavedPropertyAttribute("T73MBST", "p_nMBST")]
        public Decimal MemberStatus
        {
            get
            {
                CheckLoad();
                return nMemberStatus;
            }
            set
            {
                // Changing the status rebuilds the list of allowed address types, which calls Load
                // only for a positive status, and announces both the list and the combo box flag.
                // AddressType itself is left unchanged.
                nMemberStatus = value;
                _AddressTypes = new OwnerAddressTypes(value);
                NotifyPropertyChanged("AddressTypes");
                NotifyPropertyChanged("cmbMemberStatusEnabled");
            }
        }
        private Decimal nMemberStatus;

        /// <summary>CВозможные виды адресов для статуса участника</summary>
        public OwnerAddressTypes AddressTypes
        {
            get
            {
                // Built from MemberStatus on the first read if the setter has not already built
                // it.
                if (_AddressTypes == null)
                {
                    _AddressTypes = new OwnerAddressTypes(MemberStatus);
                }
                return _AddressTypes;
            }
        }
        private OwnerAddressTypes _AddressTypes = null;

        /// <summary>Можно ли менять статус участника</summary>
        public bool cmbMemberStatusEnabled
        {
            get
            {
                // The status combo box is enabled only with a positive status and more entries
                // than the placeholder. For example, a status whose Load returned two types gives
                // Count 3 and enables it.
                return IsEnabled && MemberStatus > 0 && AddressTypes.Count > 1; ;
            }
        }

        /// <summary>Вид адреса</summary>
        [RSavedPropertyAttribute("T73ADRT", "p_nADRT")]
        public Decimal AddressType
        {
            get
            {
                CheckLoad();
                return nAddressType;
            }
            set
            {
                nAddressType = value;
                // Setting the type only announces AddressTypesToTransliteration; re-reading that
                // list is what resets the transliteration choice when needed.
                NotifyPropertyChanged("AddressTypesToTransliteration");
            }
        }
        private Decimal nAddressType;

        /// <summary>Вид адреса для выбора в качестве транслитерации адреса</summary>
        public OwnerAddressTypes AddressTypesToTransliteration
        {
            get
            {
                // A fresh list is built on every read, and it always starts with a placeholder of
                // ID 0 and Type 0.
                OwnerAddressTypes _ItemsTo = new OwnerAddressTypes();
                _ItemsTo.Add(new AddressTypeShort(0, 0, "<не задано>"));

                if (AddressType > 0)
                {
                    AddressTypeShort item = AddressTypes.FindByType(AddressType);
                    // Only an address type with system name "ADDR_ENG" gets choices. Every other
                    // type with a non-empty system name other than "ADDR_ENG" is offered as a
                    // transliteration source.
                    if (item != null && item.SystemName == "ADDR_ENG")
                    {
                        foreach (AddressTypeShort o in AddressTypes)
                        {
                            if (o.SystemName != null && o.SystemName != "" && o.SystemName != "ADDR_ENG")
                            {
                                _ItemsTo.Add(o);
                            }
                        }
                    }
                }

                // The previous list is kept to detect a drop from real choices to the placeholder
                // alone. For example, switching from an "ADDR_ENG" type (list of 3) to any other
                // type (list of 1) resets AddressTypeToTransliteration to 0 and announces it.
                OwnerAddressTypes _itfTo = _AddressTypesToTransliteration;
                _AddressTypesToTransliteration = _ItemsTo;

                if (_itfTo != null && _itfTo.Count > 1 && _AddressTypesToTransliteration.Count == 1)
                {
                    AddressTypeToTransliteration = 0;
                    NotifyPropertyChanged("AddressTypeToTransliteration");
                }

                // The enabled flag reads the cached list, so it is announced only after the list
                // has been replaced.
                NotifyPropertyChanged("cmAddressTypeToTransliterationEnabled");
                return _AddressTypesToTransliteration;
            }
        }
        private OwnerAddressTypes _AddressTypesToTransliteration = null;

        /// <summary>Подключен ли комбобокс из которого выбирается вид адреса для транслитерации</summary>
        public bool cmAddressTypeToTransliterationEnabled
        {
            get
            {
                // Until the list has been read once there is nothing to choose from, so the combo
                // box stays disabled.
                if (_AddressTypesToTransliteration == null)
                {
                    return false;
                }

                return IsEnabled && _AddressTypesToTransliteration.Count > 1;
            }
        }

        ///<summary>Шаблон способа формирования адреса выбранного вида для выбранного статуса</summary>
        [RSavedPropertyAttribute("T73ATEM", "p_sATEM")]
        public String AddressTemplate
        {
            get
            {
                CheckLoad();
                return sAddressTemplate;
            }
            set
            {
                // The setter raises no notification and does not clear the already parsed
                // TemplateStrings.
                sAddressTemplate = value;
            }
        }
        private string sAddressTemplate;

        /// <summary>вид адреса выбранного вида для выбранного статуса для которого вычисляется транслитерация</summary>
        [RSavedPropertyAttribute("T73ADTT", "p_nADTT")]
        public Decimal AddressTypeToTransliteration
        {
            get
            {
                CheckLoad();
                return nAddressTypeToTransliteration;
            }
            set
            {
                // 0 is the value written when the choices disappear, matching both the ID and the
                // Type of the placeholder entry.
                nAddressTypeToTransliteration = value;
            }
        }
        private Decimal nAddressTypeToTransliteration;

        ///<summary>Резерв не используется</summary>
        [RSavedPropertyAttribute("T73_ARH", "p_nARHU", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.ptNumber)]
        private Decimal ARHU
        {
            // Private, but bound on save as the numeric InputOutput parameter p_nARHU.
            get
            {
                CheckLoad();
                return nARHU;
            }
            set
            {
                nARHU = value;
            }
        }
        private Decimal nARHU;
    }

    ///<summary>Сокращенное описание вида адреса</summary>
    [RSavedClassPropertyAttribute("T39OBID", "ID")]
    [RSavedClassPropertyAttribute("T39ATNM", "Name")]
    public class AddressTypeShort : RObject
    {
        public AddressTypeShort()
        {

        }
        /// <summary>
        /// Used for the placeholder entries built in this file; it also sets DisableAutoLoad on the
        /// new entry.
        /// </summary>
        public AddressTypeShort(Decimal ID, Decimal Type, String Name)
        {
            this.ID = ID;
            this.Type = Type;
            this.Name = Name;
            DisableAutoLoad = true;
        }

        ///<summary>Вид адреса</summary>
        [RSavedPropertyAttribute("T39ADRT")]
        public Decimal Type { get; set; }

        ///<summary>Системное имя</summary>
        [RSavedPropertyAttribute("t39canm", "p_sCANM")]
        public string SystemName { get; set; }
    }

    ///<summary>Возможные виды адресов для статуса участника</summary>
    [RReadCollectionAttribute("ADRESS.GetOwnerAddressTypes", ColID = "T39OBID")]
    public class OwnerAddressTypes : RObjectCollection<AddressTypeShort>
    {
        public OwnerAddressTypes()
        {

        }
        public OwnerAddressTypes(Decimal OwnerType)
        {
            // The status is kept for the p_nMBST parameter of the read. Load runs only for a
            // positive status, and the placeholder with Type -1 is inserted at index 0 in every
            // case, so Count is at least 1.
            _OwnerType = OwnerType;
            if (OwnerType > 0)
            {
                Load();
            }
            Insert(0, new AddressTypeShort(0, (decimal)(-1), "<не задано>"));
        }

        private Decimal _OwnerType;
        /// <summary>Статус участника</summary>
        [RServicePropertyAttribute("p_nMBST")]
        public Decimal OwnerType
        {
            get
            {
                return _OwnerType;
            }
        }

        ///<summary>Возвращает вид адреса по его коду</summary>
        public AddressTypeShort FindByType(Decimal Type)
        {
            try
            {
                // Returns the first entry whose Type matches. First throws when nothing matches,
                // and the catch turns that, or any other exception, into null.
                return this.First(x => x.Type == Type);
            }
            catch
            {
                return null;
            }
        }
    }

    ///<summary>Описание статуса участника</summary>
    [RSavedClassPropertyAttribute("CODE", "ID")]
    [RSavedClassPropertyAttribute("NAME", "Name")]
    public class OwnerType : RObject
    {
        /// <summary>
        /// ID and Name are taken from the CODE and NAME columns named in the class attributes; the
        /// class adds no members of its own.
        /// </summary>
        public OwnerType()
        {

        }
    }
}
