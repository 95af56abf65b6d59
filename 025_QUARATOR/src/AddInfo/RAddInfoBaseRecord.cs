/*
 * Holds one category record whose attributed properties map to stored columns. Several mapped
 * properties are text encodings whose setters also derive typed state. CategoryTypeText sets
 * RecordType, FormatOrViewer fills either the viewer or FieldFormat and FieldFormatType,
 * DefaultValueText builds DefaultValue or marks it calculated, Flags unpacks the boolean flags and
 * ListQuery picks ListType. Group is loaded lazily through AddInfoFactory. IsVisible and
 * IsMustFillCategoryValue combine group membership with limitation checks. Equality and hashing
 * use the ObjectTypeID and CategoryID pair, while ordering uses CategoryID alone.
 */
using System;
using System.Collections;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Collections.Generic;

namespace QUARATOR.AddInfo
{
    public class RAddInfoBaseRecord : RBaseObject, IComparable<RAddInfoBaseRecord>, IName
    {
        public bool IsRoot
        {
            // A record counts as the root only when its ItemID is exactly zero.
            get { return ItemID == 0; }
        }

        #region Базовые Харрактериситики Категории

        #region Идентиификатоы

        [RSavedProperty(@"B87MBST", "ObjectTypeID")]
        public decimal ObjectTypeID { get; set; }

        [RSavedProperty(@"B87INCD", "CategoryID")]
        public Int32 CategoryID { get; set; }

        #endregion Идентиификаторы

        #region Основные Харрактеристики

        [RSavedProperty(@"B87INDS", "Name")]
        public string Name { get; set; }

        [RSavedProperty(@"B87CSTN", "ConstantName")]
        public string ConstantName { get; set; }

        public AddInfoRecordType RecordType { get; private set; }

        [RSavedProperty(@"B87INTP", "CategoryTypeText")]
        internal string CategoryTypeText
        {
            // Each record type maps to one letter, for example SingleList gives "C". A type with
            // no case here yields an empty string.
            get
            {
                string Result = "";
                switch (RecordType)
                {
                    case AddInfoRecordType.Field:
                        Result = "S";
                        break;

                    case AddInfoRecordType.SingleList:
                        Result = "C";
                        break;

                    case AddInfoRecordType.SingleEditedList:
                        Result = "L";
                        break;

                    case AddInfoRecordType.MultiList:
                        Result = "R";
                        break;

                    case AddInfoRecordType.MultiEditedList:
                        Result = "B";
                        break;

                    case AddInfoRecordType.BynaryData:
                        Result = "M";
                        break;
                }
                return Result;
            }

            set
            {
                // An unknown letter leaves RecordType as it was, so no code is rejected.
                switch (value)
                {
                    case "S":
                        RecordType = AddInfoRecordType.Field;
                        break;

                    case "C":
                        RecordType = AddInfoRecordType.SingleList;
                        break;

                    case "L":
                        RecordType = AddInfoRecordType.SingleEditedList;
                        break;

                    case "R":
                        RecordType = AddInfoRecordType.MultiList;
                        break;

                    case "B":
                        RecordType = AddInfoRecordType.MultiEditedList;
                        break;

                    case "M":
                        RecordType = AddInfoRecordType.BynaryData;
                        break;
                }
            }
        }

        [RSavedProperty(@"B87TAGO", "TagVisibilityID")]
        public int? TagVisibilityID { get; set; }

        [RSavedProperty(@"B87TAGE", "TagEditableID")]
        public int? TagEditableID { get; set; }

        [RSavedProperty(@"B87PROC", "FixProcedureName")]
        public string FixProcedureName { get; set; }

        [RSavedProperty(@"B87CRNT", "ItemID")]
        public decimal ItemID { get; set; }

        [RSavedProperty(@"B87PRNT", "ParentItemID")]
        public decimal ParentItemID { get; set; }

        [RSavedProperty(@"B87INTM", "FormatOrViewer")]
        public string FormatOrViewer
        {
            get
            {
                // Here "@Internal@" stands for an empty viewer. Note that a null viewer, its
                // initial value, is returned as null rather than as "@Internal@".
                if (RecordType == AddInfoRecordType.BynaryData)
                    return ExternalBinaryDataViewer == "" ? "@Internal@" : ExternalBinaryDataViewer;
                else
                    return FieldFormat;
            }

            set
            {
                // The value is routed by its content, not by RecordType. "@Internal@" or any text
                // containing "@FileName@" goes to the viewer, and everything else is treated as a
                // field format.
                if (value.Trim() == "@Internal@" || (value.Contains("@FileName@")))
                {
                    ExternalBinaryDataViewer = value;
                    // The "@Internal@" marker is stored as an empty viewer, so NeedExternalViewer
                    // returns false for it.
                    if (ExternalBinaryDataViewer.Trim().CompareTo("@Internal@") == 0)
                        ExternalBinaryDataViewer = "";
                }
                else
                {
                    FieldFormat = value;
                    // The format type is recomputed on every format assignment, so FieldFormat and
                    // FieldFormatType stay in step only through this setter.
                    FieldFormatType = GetFieldFormatType(FieldFormat);
                }
            }
        }

        private string externalBinaryDataViewer = null;

        public string ExternalBinaryDataViewer
        {
            get { return externalBinaryDataViewer; }
            private set { externalBinaryDataViewer = value; }
        }

        public AddInfoList DefaultValue { get; private set; }

        [RSavedProperty(@"B87DEVL", "DefaultValueText")]
        internal string DefaultValueText
        {
            get
            {
                // String.Format turns a null DefaultValue into an empty string.
                return String.Format("{0}", DefaultValue);
            }
            set
            {
                // The new list must exist before isCalculateDefaultValue runs, because that method
                // writes DefaultValue.Text.
                DefaultValue = new AddInfoList();
                IsCalculateDefault = isCalculateDefaultValue(value);
                if (IsCalculateDefault == false)
                    DefaultValue.ParseFromString(value);
            }
        }

        private bool isCalculateDefaultValue(string defaultValue)
        {
            bool Result = false;
            // The text must be longer than the 10-character prefix. "CALCULATE:X" stores "X" in
            // DefaultValue.Text and returns true, while exactly "CALCULATE:" returns false and is
            // parsed as a plain value.
            if ((defaultValue.Length > 10) && (defaultValue.Substring(0, 10).CompareTo("CALCULATE:") == 0))
            {
                DefaultValue.Text = defaultValue.Substring(10);
                Result = true;
            }
            return Result;
        }

        public bool IsCalculateDefault { get; private set; }

        [RSavedProperty(@"B87IMIC", "Flags")]
        public int Flags
        {
            get
            {
                // Seven bits are packed, and bit 0 is always written as false. For example,
                // IsReadOnlyCategory and IsUnique set bits 1 and 3, giving 2 + 8 = 10.
                BitArray firstFlagArray = new BitArray(7);
                firstFlagArray.Set(0, false);
                firstFlagArray.Set(1, IsReadOnlyCategory);
                firstFlagArray.Set(2, IsMustFill);
                firstFlagArray.Set(3, IsUnique);
                firstFlagArray.Set(4, IsMultiValueCategory);
                firstFlagArray.Set(5, IsCheckForEdit);
                firstFlagArray.Set(6, IsUniqueInstanceExternalViewer);

                int[] FlagsTemp = new int[1];
                firstFlagArray.CopyTo(FlagsTemp, 0);
                return FlagsTemp[0];
            }

            set
            {
                // The BitArray is built from the int's bytes, so on a little-endian machine bit i
                // is bit i of the value, and 10 sets IsReadOnlyCategory and IsUnique. Bit 0 and
                // all bits above 6 are ignored.
                byte[] byteData = BitConverter.GetBytes(value);
                BitArray firstFlagArray = new BitArray(byteData);

                IsReadOnlyCategory = firstFlagArray.Get(1);
                IsMustFill = firstFlagArray.Get(2);
                IsUnique = firstFlagArray.Get(3);
                IsMultiValueCategory = firstFlagArray.Get(4);
                IsCheckForEdit = firstFlagArray.Get(5);
                IsUniqueInstanceExternalViewer = firstFlagArray.Get(6);
            }
        }

        private decimal? groupID = null;

        [RSavedProperty(@"B87INGR", "GroupID")]
        public decimal? GroupID
        {
            get { return groupID; }

            set
            {
                groupID = value;
            }
        }

        private string listQuery = null;

        [RSavedProperty(@"LIST_QUERY", "ListQuery")]
        public string ListQuery
        {
            get { return listQuery; }
            set
            {
                listQuery = value;
                // Only an empty string gives ManualEditList. Any other value, null included, gives
                // QueryList.
                if (value == "")
                    ListType = AddInfoListType.ManualEditList;
                else
                    ListType = AddInfoListType.QueryList;
            }
        }

        public bool IsList
        {
            get
            {
                // BynaryData and Field are the two record types not treated as lists.
                return RecordType == AddInfoRecordType.SingleList ||
                       RecordType == AddInfoRecordType.SingleEditedList ||
                       RecordType == AddInfoRecordType.MultiList ||
                       RecordType == AddInfoRecordType.MultiEditedList;
            }
        }

        /// <summary>
        /// ListType changes only through the ListQuery setter.
        /// </summary>
        public AddInfoListType ListType { get; private set; }

        public string FieldFormat { get; set; }

        public AddInfoFieldFormatType FieldFormatType { get; private set; }

        private AddInfoCategoryGroupItem group = null;

        public AddInfoCategoryGroupItem Group
        {
            get
            {
                // The group is looked up only when GroupID is set and ObjectTypeID is positive. A
                // found group is cached and kept even if GroupID changes later, while a null
                // lookup is retried on the next access.
                if ((group == null) && (GroupID != null) && (ObjectTypeID > 0))
                {
                    group = AddInfoFactory.GetGroups(ObjectTypeID).GetByID((decimal)GroupID);
                }
                return group;
            }
        }

        public AddInfoCategoryLimitation Limitation { get; private set; }

        public bool IsReadOnlyCategory { get; private set; }

        public bool IsMustFill { get; private set; }

        public bool IsUnique { get; private set; }

        public bool IsMultiValueCategory { get; private set; }

        public bool IsCheckForEdit { get; private set; }

        #endregion Основные Харрактеристики

        #region Доп Хаарактеристики

        public bool IsUniqueInstanceExternalViewer { get; private set; }

        #endregion Доп Хаарактеристики

        #endregion Базовые хаарктеристики Категории

        #region Методы

        public RAddInfoBaseRecord()
            : base()
        {
        }

        protected override void OnLoaded(IDataRecord rec)
        {
        }

        /// <summary>
        /// Проверяет наличие категории в выбираемой для выбранного предмет учета группы и по ограничениям.
        /// </summary>
        /// <param name="selectedGroup">Группа в которую входит Предмет Учета.</param>
        /// <param name="objectLimitationValue">Ограничения значения Предмета Учета.</param>
        /// <returns></returns>
        public bool IsVisible(AddInfoCategoryGroup selectedGroup, AddInfoCategoryLimitation objectLimitationValue)
        {
            // A null or empty selected group applies no group filter. Otherwise the record's own
            // group must be present in the selected group.
            bool Result = true;
            if (selectedGroup != null && !selectedGroup.IsEmpty)
            {
                if (Group == null || selectedGroup.GetByID(Group.GroupID) == null)
                    Result = false;
            }
            // The limitation check runs only when both the record's limitation and the object's
            // limitation are present and non-empty.
            if (Result && Limitation != null && !Limitation.IsEmpty && objectLimitationValue != null && !objectLimitationValue.IsEmpty)
            {
                Result = Limitation.IsVisible(objectLimitationValue);
            }
            return Result;
        }

        public bool IsMustFillCategoryValue(AddInfoCategoryLimitation objectLimitationValue)
        {
            bool Result = false;
            // Passing a null group means only the limitation can hide the category. A hidden
            // category is never required.
            if (IsVisible(null, objectLimitationValue))
            {
                Result = IsMustFill;
                // The record's own IsMustFill flag takes precedence, and the limitation's rule is
                // consulted only when that flag is false.
                if (!Result && Limitation != null)
                    Result = Limitation.IsMustFill(objectLimitationValue);
            }
            return Result;
        }

        internal int CompareByItemID(decimal itemID)
        {
            return ItemID.CompareTo(itemID);
        }

        public bool NeedExternalViewer()
        {
            return !String.IsNullOrEmpty(ExternalBinaryDataViewer);
        }

        #region IComparable<AddInfoRecord> Members

        public int CompareTo(RAddInfoBaseRecord val)
        {
            // Ordering uses CategoryID only, whereas Equals also compares ObjectTypeID.
            return CompareTo(val.CategoryID);
        }

        internal int CompareTo(Int32 categoryID)
        {
            return CategoryID.CompareTo(categoryID);
        }

        #endregion IComparable<AddInfoRecord> Members

        /// <summary>
        /// Проверяет равенство объектов.
        /// </summary>
        /// <param name="obj">Объект для проверки равенства.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            bool Result = false;
            // Exact type equality is required, so a derived instance never equals a base instance
            // here.
            if (obj != null && this.GetType() == obj.GetType())
            {
                RAddInfoBaseRecord data = obj as RAddInfoBaseRecord;
                if ((this.ObjectTypeID == data.ObjectTypeID) && (this.CategoryID == data.CategoryID))
                    Result = true;
                else
                    Result = base.Equals(obj);
            }
            return Result;
        }

        public override int GetHashCode()
        {
            // The hash is taken from a key such as "5:12" for ObjectTypeID 5 and CategoryID 12,
            // the same pair Equals compares.
            string tempStr = String.Format("{0}:{1}", ObjectTypeID, CategoryID);
            return tempStr.GetHashCode();
        }

        public AIPossibleValue GetCalculateDefaultValue()
        {
            // The returned value is a fresh placeholder marked with ListValueFlag.Calculate.
            return new AIPossibleValue(@"<Вычислимое значение>", @"<Вычислимое значение>", ListValueFlag.Calculate);
        }

        #endregion Методы

        #region Private Methods

        /// <summary>
        /// Расчитывает тип свойства на оснвании формата поля.
        /// Тип поля выбирается последовательно в следующей цепочек и как только переход будет удачным возвращается
        /// найденный тип поля.
        /// 1. Парсинг строки в качестве даты.
        /// 2. Парсинг строки в качестве числа.
        /// 3. Обработка строки в качестве маски ввода.
        /// </summary>
        /// <param name="format">Формат поля.</param>
        /// <returns>Тип формата поля.</returns>
        private AddInfoFieldFormatType GetFieldFormatType(string format)
        {
            AddInfoFieldFormatType Result = AddInfoFieldFormatType.None;
            // An empty format gives None without any probing.
            if (format.CompareTo("") != 0)
            {
                if (Result == AddInfoFieldFormatType.None)
                {
                    DateTime DT = DateTime.Now;
                    try
                    {
                        // A date format changes the output when the current time is formatted with
                        // it, for example "dd.MM.yyyy". Unknown specifiers throw FormatException,
                        // which is swallowed so the number probe can run next.
                        string Temp = DT.ToString(format);
                        if ((Temp != format) && (format != "@Internal@"))
                            Result = AddInfoFieldFormatType.DateTime;
                    }
                    catch (FormatException)
                    {
                    }
                }

                if (Result == AddInfoFieldFormatType.None)
                {
                    double DT = 0;
                    try
                    {
                        // Zero is formatted with the format. "#,##0" turns into "0", which differs
                        // from the format, so the result is Number.
                        string Temp = DT.ToString(format);
                        if (Temp.CompareTo(format) != 0)
                            Result = AddInfoFieldFormatType.Number;
                    }
                    catch (FormatException)
                    {
                    }
                }

                // A format that neither probe changes is taken to be an input mask.
                if (Result == AddInfoFieldFormatType.None)
                    Result = AddInfoFieldFormatType.InputMask;
            }
            return Result;
        }

        #endregion Private Methods
    }
}
