/*
 * Wraps a letter of credit's "Documents" attribute list as a bindable collection of rows, one
 * RRequiredDoc per item. Each row reads and writes its fields straight through the underlying
 * attribute structure, so nothing is copied or cached except the presenter choice list. LCDocList
 * passes the edit-provided-documents flag down to every row, so the rows need not be told one by
 * one. Rows then use that flag and the chosen presenter to decide which provided-document fields
 * are required. Setters raise change notifications for dependent properties, so that bound views
 * re-read both values and validation. The collection also rolls up whether every row is confirmed
 * correct and the total of the document amounts.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.AdditionalInfo.PresentationProviders;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.RBase;
using QUARATOR.LetterOfCredit;
using QUARATOR.LetterOfCredit.Document;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;


namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// Требуемые документы
    /// </summary>
    public class LCDocList : ObservableCollectionAdv<RRequiredDoc>
    {
        /// <summary>
        /// A null structure, or one without a "Documents" attribute, leaves the collection empty;
        /// AddNewItem then returns null because _docs stays null.
        /// </summary>
        public LCDocList(RStructureBaseObject structList)
        {
            if (structList != null)
            {
                _docs = structList["Documents"];
                if (_docs != null)
                {
                    // An existing but empty list still keeps _docs, so AddNewItem can append to it
                    // later.
                    if (_docs.Values.Count == 0)
                    {
                        Clear();
                        return;
                    }
                    foreach (INamedValue val in _docs.Values)
                    {
                        // The "as" cast gives null for an item that is not a descriptor; the
                        // resulting row then returns empty defaults from every getter and ignores
                        // every setter.
                        IDynamicTypeDescriptor d = val as IDynamicTypeDescriptor;
                        Add(new RRequiredDoc(d));
                        
                    }

                }
            }

        }        

        /// <summary>
        /// Kept so that AddNewItem can append a new item to the same attribute list the rows were
        /// built from.
        /// </summary>
        private IDynamicTypeDescriptor _docs = null;

        /// <summary>
        /// Добавление нового элемента с внутренним вызовом метода бизнес - логики для фирмирования структуры атрибута
        /// </summary>
        public RRequiredDoc AddNewItem()
        {
            RRequiredDoc doc = null;
            // Only a list attribute can create items; in any other case nothing is added and null
            // is returned.
            if (_docs is IAttributeListValue)
            {
                IAttributeListValue atrVal = ((IAttributeListValue)_docs);
                // The attribute list builds the new item's structure itself. The row is then added
                // to this collection too, so the two stay in step.
                var val = atrVal.AddNewItem();
                IDynamicTypeDescriptor newStruct = val as IDynamicTypeDescriptor;
                doc = new RRequiredDoc(newStruct);
                // A new row copies the current edit flag, so it follows the same validation rules
                // as the rows that already exist.
                doc.IsEditProvidedDoc = this.IsEditProvidedDoc;
                Add(doc);
            }
           
            return doc;
        }

        /// <summary>
        /// Writing this field directly skips passing the flag down to the rows, which only the
        /// IsEditProvidedDoc setter does.
        /// </summary>
        public bool _isEditProvidedDoc = false;

        public bool IsEditProvidedDoc {
            get { return _isEditProvidedDoc; }
            set
            {
                // The flag reaches the rows only when it actually changes, which avoids a burst of
                // row notifications when the same value is set again.
                if (_isEditProvidedDoc != value)
                {
                    _isEditProvidedDoc = value;
                    foreach (RRequiredDoc doc in this)
                    {
                        doc.IsEditProvidedDoc = _isEditProvidedDoc;
                    }
                }
            }
        }
        /// <summary>
        /// Подтверждение соответствия всей коллекции
        /// </summary>
        public bool IsAllCorrect
        {
            // An empty collection counts as all correct, because All returns true when there is
            // nothing to check.
            get { return this.All(doc => doc.IsCorrect); }
        }
        /// <summary>
        /// Суммирование по документам - всего на представленные суммы
        /// </summary>
        public decimal SummAll {
            get {
                // Rows whose amount is missing or cannot be converted add 0. For example, amounts
                // 100, an unreadable value and 250.5 sum to 350.5.
                decimal result = 0;
                foreach (RRequiredDoc doc in this)
                {
                    result += doc.DocSumm;
                }
                return result;
            }
        }

    }

    /// <summary>
    /// Строка документа для формы
    /// </summary>
    public class RRequiredDoc : RBaseObject
    {

        /// <summary>
        /// structDoc may be null; in that case every getter returns its default (empty string,
        /// null, 0, false or the fallback length) and every setter does nothing.
        /// </summary>
        public RRequiredDoc(IDynamicTypeDescriptor structDoc)
        {
            _structDoc = structDoc;
        }

        private IDynamicTypeDescriptor _structDoc = null;

        private string _name = string.Empty;

        /// <summary>
        /// Имя документа
        /// </summary>
        public string Name {
            get {
                // A missing attribute and a null value both read as an empty string, so bound text
                // boxes never receive null.
                if (_structDoc != null)
                {
                    var val = _structDoc["Name"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            // The value and the notification are both skipped when the structure has no "Name"
            // attribute.
            set {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Name"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => Name);
                    }
                }
            }
        }

        /// <summary>
        /// Длинна для атрибута
        /// </summary>
        public int NameLength
        {
            // Uses the attribute's MaxLength when it is positive and otherwise falls back to 1000.
            // For example, a MaxLength of 0 gives 1000, while 250 gives 250.
            get
            {
                if (_structDoc != null)
                {
                    var atrVal = _structDoc["Name"];
                    if (atrVal != null && atrVal.Attribute != null && atrVal.Attribute.MaxLength > 0)
                    {
                        return atrVal.Attribute.MaxLength;
                    }
                    else
                    {
                        return 1000;
                    }
                }
                else
                {
                    return 1000;
                }
            }
        }

        private string _requirements = string.Empty;
        /// <summary>
        /// Требования к документу
        /// </summary>
        [RValidateProperty]
        public string Requirements {
            get {

                if (_structDoc != null)
                {
                    var val = _structDoc["Requirements"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }

            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Requirements"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => Requirements);
                    }
                }
            }
        }

        /// <summary>
        /// Длинна для атрибута
        /// </summary>
        public int RequirementsLength
        {
            // Same rule as NameLength, but the fallback is 10000.
            get
            {
                if (_structDoc != null)
                {
                    var atrVal = _structDoc["Requirements"];
                    if (atrVal != null && atrVal.Attribute != null && atrVal.Attribute.MaxLength > 0)
                    {
                        return atrVal.Attribute.MaxLength;
                    }
                    else
                    {
                        return 10000;
                    }
                }
                else
                {
                    return 10000;
                }
            }
        }

        private DateTime? _receipDate = null;

        /// <summary>
        /// Дата получения
        /// </summary>
        [RValidateProperty]
        public DateTime? ReceipDate {
            // A value that Convert.ToDateTime cannot handle reads as null instead of throwing, so
            // validation treats it as a missing date.
            get
            {
                DateTime? d = null;
                if (_structDoc != null)
                {
                    var val = _structDoc["ReceipDate"];
                    if (val != null && val.Value != null)
                    {
                        try { d = Convert.ToDateTime(val.Value); }
                        catch (Exception) { d = null; }
                    }                    
                }
                return d; 
                
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["ReceipDate"];
                    if (atr != null)
                    {
                        // Assigning null stores null into the attribute; the getter then reports
                        // no date.
                        atr.Value = value;
                        NotifyPropertyChanged(() => ReceipDate);
                    }
                }
            }
        }

        private decimal? _presenter = null;

        /// <summary>
        /// Предоставитель
        /// </summary>
        public decimal? Presenter {
            // A value that cannot be converted to decimal reads as null, which the validation
            // rules treat as no presenter chosen.
            get
            {
                decimal? presenter = null;

                if (_structDoc != null)
                {
                    var val = _structDoc["Presenter"];
                    if (val != null && val.Value != null)
                    {
                        try { presenter = Convert.ToDecimal(val.Value); }
                        catch (Exception) { presenter = null; }
                    }
                }
                return presenter;
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Presenter"];
                    if (atr != null)
                    {
                        // The date, requisites, count and amount rules in VirtCheckValue only
                        // apply once a presenter is set. Raising notifications for these fields
                        // makes bound views re-run their checks, and PresenterText picks up the
                        // new name.
                        atr.Value = value;
                        NotifyPropertyChanged(() => Presenter);
                        NotifyPropertyChanged(() => PresenterText);
                        NotifyPropertyChanged(() => ReceipDate);
                        NotifyPropertyChanged(() => Requisites);
                        NotifyPropertyChanged(() => DocCount);
                        NotifyPropertyChanged(() => DocSumm);
                    }
                }

            }
        }

        /// <summary>
        /// Cache for PresenterList. It is filled on first use and never rebuilt, so later changes
        /// to the attribute's possible values are not reflected.
        /// </summary>
        INamedValueCollection col = null;

        /// <summary>
        /// Список возможных значний "Предоставитель"
        /// </summary>
        public INamedValueCollection PresenterList {
            get
            {
                // When _structDoc is null the cache stays null, and every access returns null.
                if (col == null)
                {
                    if (_structDoc != null)
                    {
                        col = new NamedValueCollection();
                        IAttributeValue atr = _structDoc["Presenter"];
                        if (atr != null)
                        {
                            // The explicit cast requires the "Presenter" attribute to implement
                            // IHavePossibleValues; otherwise it throws InvalidCastException.
                            INamedValueCollection list = ((IHavePossibleValues)atr).GetPossibleValues();
                            foreach (INamedValue itm in list)
                            {
                                col.Add(itm);
                            }
                        }
                    }

                }

                return col;
            }
        }

        /// <summary>
        /// Из списка возможных выдает наименование выбранного
        /// </summary>
        public string PresenterText {
            get
            {
                if (this.PresenterList != null && this.PresenterList.Count > 0)
                {
                    // The item's Value must be a boxed decimal to match a set Presenter, because
                    // "as decimal?" turns any other type into null before the lifted comparison.
                    var val = this.PresenterList.FirstOrDefault(itm => (itm.Value as decimal?) == this.Presenter);
                    if (val != null)
                        return val.Name;
                }
                // Returned when there is no list, the list is empty, or no item matches the
                // current Presenter.
                return "- не задано -";
            }
        }

        /// <summary>
        /// Реквизиты документа
        /// </summary>
        [RValidateProperty]
        public string Requisites {
            get {

                if (_structDoc != null)
                {
                    var val = _structDoc["Requisites"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }

            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Requisites"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => Requisites);
                    }
                }
            }
        }

        /// <summary>
        /// Длинна для атрибута
        /// </summary>
        public int RequisitesLength
        {
            // The fallback length for requisites is 200 when the attribute gives no positive
            // MaxLength.
            get
            {
                if (_structDoc != null)
                {
                    var atrVal = _structDoc["Requisites"];
                    if (atrVal != null && atrVal.Attribute != null && atrVal.Attribute.MaxLength > 0)
                    {
                        return atrVal.Attribute.MaxLength;
                    }
                    else
                    {
                        return 200;
                    }
                }
                else
                {
                    return 200;
                }
            }
        }

        /// <summary>
        /// Кол-во оригиналов/копий документа
        /// </summary>
        [RValidateProperty]
        public string DocCount {
            // The count is held as free text, so "2 originals / 1 copy" is accepted; validation
            // only checks that it is not empty.
            get {

                if (_structDoc != null)
                {
                    var val = _structDoc["DocCount"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }

            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["DocCount"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => DocCount);
                    }
                }
            }
        }

        /// <summary>
        /// Сумма документа
        /// </summary>
        [RValidateProperty]
        public decimal DocSumm {
            get {
                // A missing or unconvertible amount reads as 0, which VirtCheckValue rejects when
                // the document is being provided (DocSumm <= 0).
                decimal result = 0;
                if (_structDoc != null)
                {
                    var val = _structDoc["DocSumm"];
                    if (val != null && val.Value != null)
                    {
                        try { result = Convert.ToDecimal(val.Value); }
                        catch (Exception) { result = 0; }
                    }
                }
                return result;
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["DocSumm"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => DocSumm);
                    }
                }
            }
        }

        /// <summary>
        /// Комментарии
        /// </summary>
        [RValidateProperty]
        public string Comments {
            get {

                if (_structDoc != null)
                {
                    var val = _structDoc["Comments"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Comments"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => Comments);
                    }
                }
            }
        }
        /// <summary>
        /// Длинна для атрибута
        /// </summary>
        public int CommentsLength
        {
            // The fallback length for comments is 200 when no positive MaxLength is defined.
            get
            {
                if (_structDoc != null)
                {
                    var atrVal = _structDoc["Comments"];
                    if (atrVal != null && atrVal.Attribute != null && atrVal.Attribute.MaxLength > 0)
                    {
                        return atrVal.Attribute.MaxLength;
                    }
                    else
                    {
                        return 200;
                    }
                }
                else
                {
                    return 200;
                }
            }
        }

        /// <summary>
        /// Подтверждено соответствие
        /// </summary>
        public bool IsCorrect {
            get
            {
                bool isCorrect = false;
                if (_structDoc != null)
                {
                    var val = _structDoc["IsCorrect"];
                    if (val != null && val.Value != null)
                    {
                        // Convert.ToBoolean accepts true/false values and strings such as "True".
                        // Any other string, for example "yes", throws, and the getter then reports
                        // false.
                        try { isCorrect = Convert.ToBoolean(val.Value); }
                        catch (Exception) { isCorrect = false; }
                    }
                }
                return isCorrect;
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["IsCorrect"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => IsCorrect);
                        // Rejection is notified as well, because its required-reason rule depends
                        // on IsCorrect.
                        NotifyPropertyChanged(() => Rejection);
                    }
                }
            }

        }
        /// <summary>
        /// Причина отказа
        /// </summary>
        [RValidateProperty]
        public string Rejection {
            get {

                if (_structDoc != null)
                {
                    var val = _structDoc["Rejection"];
                    if (val != null && val.Value != null)
                    {
                        return val.Value.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                if (_structDoc != null)
                {
                    IAttributeValue atr = _structDoc["Rejection"];
                    if (atr != null)
                    {
                        atr.Value = value;
                        NotifyPropertyChanged(() => Rejection);
                    }
                }
            }
        }

        /// <summary>
        /// Длинна для атрибута
        /// </summary>
        public int RejectionLength {
            // The fallback length for a rejection reason is 400 when no positive MaxLength is
            // defined.
            get
            {
                if (_structDoc != null)
                {
                    var atrVal = _structDoc["Rejection"];
                    if (atrVal != null && atrVal.Attribute != null && atrVal.Attribute.MaxLength > 0)
                    {
                        return atrVal.Attribute.MaxLength;
                    }
                    else
                    {
                        return 400;
                    }
                }
                else
                {
                    return 400;
                }
            }
        }

        /// <summary>
        /// Признак удаления объекта
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                bool isDeleted = false;
                if (_structDoc != null)
                {
                    // The flag exists only when the underlying structure is an IBaseObject;
                    // otherwise the row always reads as not deleted.
                    IBaseObject obj = _structDoc as IBaseObject;
                    isDeleted = obj != null && obj.Deleted;
                }
                return isDeleted;
            }
            set
            {
                if (_structDoc != null)
                {
                    IBaseObject obj = _structDoc as IBaseObject;
                    if (obj != null)
                    {
                        obj.Deleted = value;
                    }
                   
                }

                // The notification is raised even when there is no structure to update, so views
                // re-read the flag in every case.
                NotifyPropertyChanged(() => IsDeleted);
            }
        }

        /// <summary>
        /// Признак редактирования предстаавленных данных
        /// </summary>
        public bool _isEditProvidedDoc = false;
        /// <summary>
        /// Changing the flag turns the provided-document rules in VirtCheckValue on or off. The
        /// setter notifies all of the provided-document fields so that views refresh both their
        /// state and their validation errors.
        /// </summary>
        public bool IsEditProvidedDoc {
            get { return _isEditProvidedDoc; }
            set { 
                if(_isEditProvidedDoc != value)
                {
                    _isEditProvidedDoc = value;
                    NotifyPropertyChanged(() => IsEditProvidedDoc);

                    NotifyPropertyChanged(() => Presenter);
                    NotifyPropertyChanged(() => ReceipDate);
                    NotifyPropertyChanged(() => Requisites);
                    NotifyPropertyChanged(() => DocCount);
                    NotifyPropertyChanged(() => DocSumm);
                    NotifyPropertyChanged(() => Comments);
                    NotifyPropertyChanged(() => IsCorrect);
                    NotifyPropertyChanged(() => Rejection);
                }
            }
        }
        /// <summary>
        /// Дополнительная проверка для класса
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Base errors come first and the class rules are added after them. Each rule reads the
            // current property value rather than propValue, so it checks what is already stored in
            // the structure.
            var result = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case ("Name"):
                    if (string.IsNullOrEmpty(this.Name))
                        result.Add(new RError("TEXT", "Необходимо ввести Наименование требуемого документа."));
                    break;
                case ("Requirements"):
                    if (string.IsNullOrEmpty(this.Requirements))
                        result.Add(new RError("TEXT", "Необходимо ввести Требования к документу."));
                    break;
                case ("ReceipDate"):
                    // Provided-document fields are required only in edit mode and after a
                    // presenter is chosen. For example, with IsEditProvidedDoc true, Presenter 5
                    // and no date, an error is added; with Presenter null, no error is added.
                    if (this.IsEditProvidedDoc && (this.Presenter != null) && !this.ReceipDate.HasValue)
                        result.Add(new RError("TEXT", "Необходимо ввести дату предоставления документа."));
                    break;
                case ("Requisites"):
                    if (this.IsEditProvidedDoc && (this.Presenter != null) && string.IsNullOrEmpty(this.Requisites))
                        result.Add(new RError("TEXT", "Необходимо ввести реквизиты предоставленного документа."));
                    break;
                case ("DocCount"):
                    if (this.IsEditProvidedDoc && (this.Presenter != null) && string.IsNullOrEmpty(this.DocCount))
                        result.Add(new RError("TEXT", "Необходимо ввести количество предоставленных оригиналов/копий."));
                    break;
                case ("DocSumm"):
                    // Zero counts as missing here; because an unreadable amount reads as 0, it
                    // also triggers this error.
                    if (this.IsEditProvidedDoc && (this.Presenter != null) && (this.DocSumm <= 0))
                        result.Add(new RError("TEXT", "Необходимо ввести общую сумму по предоставленному документу."));
                    break;
                case ("Rejection"):
                    // A rejection reason is required only for a provided document that is not
                    // confirmed correct; once IsCorrect is true, an empty reason is accepted.
                    if (this.IsEditProvidedDoc)
                        if ((this.Presenter != null) && (this.IsCorrect != true) && (string.IsNullOrEmpty(this.Rejection)))
                            result.Add(new RError("TEXT", "Необходимо ввести причину отказа принять документ."));
                    break;
            }
            // The collection may be empty, which means the property passed both the base checks
            // and these checks.
            return result;
        }

        /// <summary>
        /// загрузка, - здесь ничего не делаем
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

        }
    }
}
