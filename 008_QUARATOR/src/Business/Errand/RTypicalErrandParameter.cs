using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Errand
{
    /// <summary>
    /// Типовая характеристика поручения: the template of an errand parameter, found by its code.
    /// A parameter with IDTP belongs to that category of errands only. Its allowed values come
    /// from the standard or the user collection named by ListTypeID, or are free when it has none.
    /// </summary>
    [RLoadProcedure("IQ_BASE.T52_GetCRS", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("p_nTPID", "", "ID", LoadOraType = DbParameterType.UNumber, LoadDirection = ParameterDirection.Input)]
    [RSavedClassProperty("T52NAME", "", "Name")]
    public class RTypicalErrandParameter : RObject
    {
        /// <summary>
        /// The allowed values are the standard collection ListTypeID
        /// </summary>
        public const int StandardListKind = 1;

        /// <summary>
        /// The allowed values are the user collection ListTypeID
        /// </summary>
        public const int UserListKind = 2;

        private string m_Code;
        private decimal? m_IDTP;
        private int m_ListKind;
        private int? m_ListTypeID;

        public RTypicalErrandParameter()
        {
        }

        /// <summary>
        /// Код характеристики
        /// </summary>
        [RSavedProperty("T52CODE", "")]
        public string Code
        {
            get { CheckLoad(); return m_Code; }
            set { m_Code = value; RaisePropertyChanged(() => Code); }
        }

        /// <summary>
        /// Категория поручения, к которой относится характеристика; null for all categories
        /// </summary>
        [RSavedProperty("T52IDTP", "")]
        public decimal? IDTP
        {
            get { CheckLoad(); return m_IDTP; }
            set { m_IDTP = value; RaisePropertyChanged(() => IDTP); }
        }

        [RSavedProperty("T52LSTK", "")]
        public int ListKind
        {
            get { CheckLoad(); return m_ListKind; }
            set { m_ListKind = value; RaisePropertyChanged(() => ListKind); }
        }

        [RSavedProperty("T52LSTT", "")]
        public int? ListTypeID
        {
            get { CheckLoad(); return m_ListTypeID; }
            set { m_ListTypeID = value; RaisePropertyChanged(() => ListTypeID); }
        }

        public bool IsStandardPossibleListValues
        {
            get { return ListKind == StandardListKind && ListTypeID.HasValue; }
        }

        public bool IsUserPossibleListValues
        {
            get { return ListKind == UserListKind && ListTypeID.HasValue; }
        }

        /// <summary>
        /// The allowed values, each with the item's ID as its value; null when the parameter takes
        /// any value.
        /// </summary>
        public INamedValueCollection GetPossibleListValues(object context, ICollection<INamedValue> parameters, IRSaveProvider provider)
        {
            IEnumerable<IStandardCollectionItem> items;
            if (IsStandardPossibleListValues)
                items = RStandardCollectionPull.GetStandardCollection((RStandardCollectionTypes)ListTypeID.Value);
            else if (IsUserPossibleListValues)
                items = RUserCollectionPull.GetUserCollection((RUserCollectionTypes)ListTypeID.Value);
            else
                return null;

            NamedValueCollection result = new NamedValueCollection();
            foreach (IStandardCollectionItem item in items)
                result.Add(new NamedValue(item.ID, item.Name));
            return result;
        }
    }
}
