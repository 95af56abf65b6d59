/*
 * Holds one account definition parsed from a comma-separated entry of an account formula and
 * exposes its parts as editable, change-notifying properties. The constructor stores the owning
 * document and account, then either only assigns the ID for a blank entry or parses the entry and
 * records saved properties through SavedPropColl. Metod picks how the rest of the entry is read:
 * method 0 fills ObjectIdSign, ObjectType, ACGN and an optional Curc, and every method reads
 * AccountNum. ObjectType also drives the filter of GroupAccountCollectionView, which lists only
 * the account groups whose member type matches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Класс определения счета. Входит в класс RFinAccount.
    /// «ПОЛЕ 1»;«ПОЛЕ 2»;«ПОЛЕ 3»;«ПОЛЕ 4»;«ПОЛЕ 5»;«ПОЛЕ 6»;«ПОЛЕ 7».
    /// </summary>
    public class RDefinitionOfAccount : RBaseViewObject
    {
        private string objectIdSign = "";
        /// <summary>
        /// The default "0" makes the group filter below let every account group through.
        /// </summary>
        private string objectType = "0";
        private string accountNum = "";
        private RFinAccount _baseAccount;
        private RTypicalOperationDocument _baseDocument;
        public RTypicalOperationDocument BaseDocument { get { return _baseDocument; } }
        public RDefinitionOfAccount() { }
        /// <summary>
        /// Полный конструктор.
        /// </summary>
        /// <param name="iD">Номер в строке формулы.</param>
        /// <param name="set">Строка с определением счета.</param>
        public RDefinitionOfAccount(RTypicalOperationDocument baseDocument, RFinAccount baseAccount, int iD, string set) // номер, способ определения, признак объекта, тип объекта, счет грамматики, номер счета
        {
            _baseAccount = baseAccount;
            _baseDocument = baseDocument;
            // A blank entry gives an empty definition that only carries its position number;
            // nothing is parsed and no saved properties are recorded.
            if (string.IsNullOrWhiteSpace(set))
            {
                SetID(iD);
                return;
            }
            Parse(set);
            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Fields by position: 0 ID, 1 Metod, 2 object sign, 3 object type, 4 ACGN, 5 account
        /// number, 6 optional Curc. For example "1,2,,,,12345," gives ID 1, Metod 2 and AccountNum
        /// "12345", and fields 2 to 4 and 6 are ignored because Metod is not 0.
        /// </summary>
        private void Parse(string set)
        {
            try
            {
                var propertizes = set.Split(',');
                this.ID = Convert.ToInt16(propertizes[0]);
                Metod = Convert.ToInt16(propertizes[1]);
                if (Metod == 0)
                {
                    ObjectIdSign = propertizes[2];
                    ObjectType = propertizes[3];
                    ACGN = Convert.ToInt32(propertizes[4]);
                    decimal _Curc;
                    // Curc is optional: a missing seventh field, or one that does not parse as a
                    // decimal, leaves Curc at its current value, which is null on a new object.
                    if (propertizes.Length > 6
                        && decimal.TryParse(propertizes[6], out _Curc))
                    {
                        Curc = _Curc;
                    }
                }
                // AccountNum is read for every method, so an entry needs at least six fields even
                // when Metod is 0; "1,0,X,2,5" fails here with an index error.
                AccountNum = propertizes[5];
            }
            catch
            {
                // Any failure, including a missing field or a number outside the Int16 or Int32
                // range, comes out as this one exception; RDefinitionOfAccountCollection catches
                // it and drops the entry.
                throw new Exception("Не корректный формат строки");
            }
        }
        /// <summary>
        /// Перегружаем для корректной работы ObservableCollection и .Contains(...).
        /// </summary>
        public override bool Equals(object obj)
        {
            return TrueEquals(obj);
        }
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        /// <summary>
        /// The list is built once on first read. Entries 0, 1 and 2 match the Metod values that
        /// Parse and Serialaze handle, and each Tag says what the object sign field must hold for
        /// that method.
        /// </summary>
        List<CutObject> _metodCollection = null;
        public List<CutObject> MetodCollection
        {
            get
            {
                if (_metodCollection == null)
                {
                    _metodCollection = new List<CutObject>();
                    _metodCollection.Add(new CutObject { ID = 0, Name = "По объекту", Tag = "Аналитический признак должен содержать идентификатор объекта у которого нужно взять счет" });
                    _metodCollection.Add(new CutObject { ID = 1, Name = "ID счета", Tag = "Аналитический признак должен содержать идентификатор счета" });
                    _metodCollection.Add(new CutObject { ID = 2, Name = "Н-р счета", Tag = "Аналитический признак должен содержать номер счета" });
                }
                return _metodCollection;
            }
        }
        decimal metod;
        [RSavedProperty("", "Metod")]
        public decimal Metod
        {
            get { return metod; }
            set
            {
                metod = value;
                NotifyPropertyChanged("Metod");
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Признак объекта.
        /// </summary>
        [RSavedProperty("", "ObjectIdSign")]
        public string ObjectIdSign
        {
            get { return objectIdSign; }
            set
            {
                objectIdSign = value;
                NotifyPropertyChanged(() => ObjectIdSign);
                NotifyPropertyChanged(() => Changed);
            }
        }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        [RSavedProperty("", "ObjectType")]
        public string ObjectType
        {
            get { return objectType; }
            set
            {
                objectType = value;
                // The view is refreshed before the notifications, so the group list is already
                // filtered by the new type when listeners react.
                GroupAccountCollectionView.Refresh();
                NotifyPropertyChanged(() => ObjectType);
                NotifyPropertyChanged(() => Changed);
            }
        }

        /// <summary>
        /// Счег грамматики.
        /// </summary>
        decimal? _acgn;
        [RSavedProperty("", "ACGN")]
        public decimal ACGN
        {
            // An unset value reads as 0, so Serialaze writes 0 for a definition that never had
            // ACGN assigned.
            get { return _acgn ?? 0; }
            set
            {
                _acgn = value;
                NotifyPropertyChanged(() => ACGN);
                NotifyPropertyChanged(() => Changed);
            }
        }
        /// <summary>
        /// Номер счета.
        /// </summary>
        [RSavedProperty("", "AccountNum")]
        public string AccountNum
        {
            get { return accountNum; }
            set
            {
                accountNum = value;
                NotifyPropertyChanged(() => AccountNum);
                NotifyPropertyChanged(() => Changed);
            }
        }

        RListCollectionView _groupAccountCollectionView;
        public RListCollectionView GroupAccountCollectionView
        {
            get
            {
                if (_groupAccountCollectionView == null)
                {
                    // The view is created lazily over the shared account group collection. The
                    // filter reads ObjectType on every evaluation, so after the type changes only
                    // a Refresh is needed.
                    _groupAccountCollectionView = new RListCollectionView(RAccountGroupNamesCollection.GroupAccountCollection);
                    _groupAccountCollectionView.Filter = ValuesCollectionFilter;
                }
                return _groupAccountCollectionView;
            }
        }

        /// <summary>
        /// The filter keeps every item when ObjectType is not a number or is 0. Otherwise it keeps
        /// only RAccountType items whose MemberType equals it. With ObjectType "3", a group of
        /// member type 3 stays, while a group of type 1 or any non-RAccountType item is hidden.
        /// </summary>
        private bool ValuesCollectionFilter(object obj)
        {
            decimal type;
            if (decimal.TryParse(ObjectType, out type))
            {
                if (type == 0)
                {
                    return true;
                }
                RAccountType AT = obj as RAccountType;
                if (AT != null && AT.MemberType == type)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null means no currency value was given, and Serialaze then writes an empty seventh
        /// field.
        /// </summary>
        decimal? _curc = null;
        [RSavedProperty("", "Curc")]
        public decimal? Curc
        {
            get
            {
                return _curc;
            }
            set
            {
                _curc = value;
                NotifyPropertyChanged(() => Curc);
                NotifyPropertyChanged(() => Changed);
            }
        }

        #region Methods.

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Saving only records the current property values in SavedPropColl; the text form goes
            // into the account formula through the collection's Serialaze.
            SavedPropColl.SetDinProp(this);
        }


        #endregion
        /// <summary>
        /// Lets the collection renumber definitions while it serializes them.
        /// </summary>
        internal void SetId(decimal Id)
        {
            SetID(Id);
        }
    }
}
