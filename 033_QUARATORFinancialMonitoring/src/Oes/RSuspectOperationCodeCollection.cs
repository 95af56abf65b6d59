/*
 * Keeps the list of coded flags attached to the record whose ID is Oes.ID, and lets callers see it
 * as typed views. Each view maps items of one CodeType, or one MemberTypeID, to entries of the
 * matching SuspectOperationCodesReference list by CodeID, and caches the result on first read.
 * Some setters swap the items of a CodeType for new RSuspectOperationCode objects built from the
 * given reference codes. The others only change MemberTypeID on items that already exist. Items
 * can also be copied in from another collection keyed by a document ID. Save removes duplicates,
 * deletes the stored codes for the record and writes the current set back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.Business.Core.Services;
using QUARATOR.FinancialMonitoring.Oes.Exceptions;
using QUARATOR.Collection;
using System.Collections.ObjectModel;

namespace QUARATOR.FinancialMonitoring.Oes
{
    [RReadCollection("OES.SuspectOperationCodes_Get", AutoAddErrorParam = false, Method = RReadMethod.Execute)]
    internal class RSuspectOperationCodeCollection : RBaseObjectCollection<RSuspectOperationCode>
    {
        /// <summary>
        /// Used only by Save, to drop duplicate items through Distinct before writing.
        /// </summary>
        private IEqualityComparer<RSuspectOperationCode> comparer = new RSuspectOperationCodeComparer();

        /// <summary>
        /// Oes must be set before anything reads OesID, because that property goes through Oes.ID.
        /// </summary>
        public RSuspectOperationCodeCollection(IOesBase oes)
        {
            Oes = oes;
        }

        #region Properties

        /// <summary>
        /// Reads the ID from Oes on every call, so reassigning Oes changes the parameter used by
        /// later reads and by the deleter in Save.
        /// </summary>
        [RServiceProperty("p_nOEID")]
        private decimal OesID
        {
            get { return Oes.ID; }
        }

        public IOesBase Oes { get; set; }

        private List<ISuspectOperationRefCode> m_SuspectCodes;
        public List<ISuspectOperationRefCode> SuspectCodes
        {
            get
            {
                // The list is built once and reused, so later Add or Remove calls on the
                // collection do not show up in it until Reset clears the field.
                if (m_SuspectCodes == null)
                {
                    // Each SuspectCode item becomes the first reference entry with the same
                    // CodeID, or null when none matches, so the list has one entry per item, nulls
                    // included.
                    m_SuspectCodes = this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.SuspectCode)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodes;
            }
            set
            {
                // The matching items are copied with ToList first, because calling Remove while
                // enumerating the collection itself would break the enumeration.
                var allCodes = (from innerCode in this where innerCode.CodeType == SuspectOperationCodeType.SuspectCode select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    Remove(item);
                }

                // Each given reference code becomes a new item created with true as its third
                // argument. The cached m_SuspectCodes is left as it was, and IsChanged relies on
                // that gap.
                foreach (var item in value)
                {
                    var newItem = new RSuspectOperationCode(Oes, item, true);

                    Add(newItem);
                }
            }
        }

        private List<ISuspectOperationRefCode> m_SuspectCodesForPayer;
        public List<ISuspectOperationRefCode> SuspectCodesForPayer
        {
            get
            {
                if (m_SuspectCodesForPayer == null)
                {
                    // This filter checks MemberTypeID == 1 only, so it picks items of any
                    // CodeType, not only suspect codes.
                    m_SuspectCodesForPayer = this.Where(innerCode => innerCode.MemberTypeID == 1)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodesForPayer;
            }
            set
            {
                // The setter never adds or removes items. It first clears member type 1 to 0, then
                // sets 1 on every existing item whose CodeID appears in value. Codes in value with
                // no matching item are ignored.
                var allCodes = (from innerCode in this where innerCode.MemberTypeID == 1 select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    item.MemberTypeID = 0;
                }
                // An item holds only one MemberTypeID, so this overwrites any other role. For
                // example, an item with CodeID 7 and MemberTypeID 2 that is passed here ends up
                // with 1 and leaves the representative list.
                foreach (var item in value)
                {
                    foreach (var code in this)
                    {
                        if (item.CodeID == code.CodeID)
                        {
                            code.MemberTypeID = 1;
                        }
                    }
                }
            }
        }

        private List<ISuspectOperationRefCode> m_SuspectCodesForPayerRepresentative;
        /// <summary>
        /// This works like SuspectCodesForPayer but with MemberTypeID 2. Whichever role setter runs
        /// last wins for an item that both lists name.
        /// </summary>
        public List<ISuspectOperationRefCode> SuspectCodesForPayerRepresentative
        {
            get
            {
                if (m_SuspectCodesForPayerRepresentative == null)
                {
                    m_SuspectCodesForPayerRepresentative = this.Where(innerCode => innerCode.MemberTypeID == 2)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodesForPayerRepresentative;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.MemberTypeID == 2 select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    item.MemberTypeID = 0;
                }
                foreach (var item in value)
                {
                    foreach (var code in this)
                    {
                        if (item.CodeID == code.CodeID)
                        {
                            code.MemberTypeID = 2;
                        }
                    }
                }
            }
        }

        private List<ISuspectOperationRefCode> m_SuspectCodesForReceiverRepresentative;
        /// <summary>
        /// This follows the same pattern with MemberTypeID 3.
        /// </summary>
        public List<ISuspectOperationRefCode> SuspectCodesForReceiverRepresentative
        {
            get
            {
                if (m_SuspectCodesForReceiverRepresentative == null)
                {
                    m_SuspectCodesForReceiverRepresentative = this.Where(innerCode => innerCode.MemberTypeID == 3)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodesForReceiverRepresentative;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.MemberTypeID == 3 select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    item.MemberTypeID = 0;
                }
                foreach (var item in value)
                {
                    foreach (var code in this)
                    {
                        if (item.CodeID == code.CodeID)
                        {
                            code.MemberTypeID = 3;
                        }
                    }
                }
            }
        }

        private List<ISuspectOperationRefCode> m_SuspectCodesForReceiver;
        /// <summary>
        /// This follows the same pattern with MemberTypeID 4.
        /// </summary>
        public List<ISuspectOperationRefCode> SuspectCodesForReceiver
        {
            get
            {
                if (m_SuspectCodesForReceiver == null)
                {
                    m_SuspectCodesForReceiver = this.Where(innerCode => innerCode.MemberTypeID == 4)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodesForReceiver;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.MemberTypeID == 4 select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    item.MemberTypeID = 0;
                }
                foreach (var item in value)
                {
                    foreach (var code in this)
                    {
                        if (item.CodeID == code.CodeID)
                        {
                            code.MemberTypeID = 4;
                        }
                    }
                }
            }
        }

        private List<ISuspectOperationRefCode> m_SuspectCodesForChargePerson;
        /// <summary>
        /// This follows the same pattern with MemberTypeID 5.
        /// </summary>
        public List<ISuspectOperationRefCode> SuspectCodesForChargePerson
        {
            get
            {
                if (m_SuspectCodesForChargePerson == null)
                {
                    m_SuspectCodesForChargePerson = this.Where(innerCode => innerCode.MemberTypeID == 5)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_SuspectCodesForChargePerson;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.MemberTypeID == 5 select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    item.MemberTypeID = 0;
                }
                foreach (var item in value)
                {
                    foreach (var code in this)
                    {
                        if (item.CodeID == code.CodeID)
                        {
                            code.MemberTypeID = 5;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// главный код (где-то может использоваться, как код ОСОО)
        /// </summary>
        public ISuspectOperationRefCode MainCode
        {
            get
            {
                // When no item is marked main, there is no main code and the result is null.
                var mainCode = this.Where(code => code.CodeType == SuspectOperationCodeType.SuspectCode && code.IsMain).FirstOrDefault();
                if (mainCode == null) return null;
                // The lookup goes through the cached SuspectCodes list, not the reference table
                // directly, so the result is an object from that list and compares equal to it by
                // reference.
                return SuspectCodes.Where(refCode => refCode.CodeID == mainCode.CodeID).FirstOrDefault();
            }
            set
            {
                // Passing null does nothing, so the current main item stays in place.
                if (value != null)
                {
                    var oldMain = this.Where(code => code.CodeType == SuspectOperationCodeType.SuspectCode && code.IsMain).FirstOrDefault();
                    var newMain = new RSuspectOperationCode(Oes, value, true);
                    newMain.IsMain = true;

                    Add(newMain);
                    // The new main item is added before the old one is found and removed, so for a
                    // short time two items are marked IsMain. The old item is the one found before
                    // the Add.
                    Remove(oldMain);
                }
            }
        }

        /// <summary>
        /// доп. признаки ОСОО
        /// </summary>
        private List<ISuspectOperationRefCode> m_AdditionalSuspectCodes;
        public List<ISuspectOperationRefCode> AdditionalSuspectCodes
        {
            get
            {
                if (m_AdditionalSuspectCodes == null)
                    m_AdditionalSuspectCodes = SuspectCodes.Where(refCode => refCode != MainCode).ToList();
                return m_AdditionalSuspectCodes;
            }
            set
            {
                // Only non-main SuspectCode items are removed, so the item marked IsMain survives
                // a replacement of the additional codes.
                var allCodes = (from innerCode in this where innerCode.CodeType == SuspectOperationCodeType.SuspectCode && !innerCode.IsMain select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    Remove(item);
                }

                foreach (var item in value)
                {
                    var newItem = new RSuspectOperationCode(Oes, item, true);

                    Add(newItem);
                }
            }
        }

        /// <summary>
        /// коды необычных операций
        /// </summary>
        private List<IUnusualOperationRefCode> m_UnusualCodes;
        public List<IUnusualOperationRefCode> UnusualCodes
        {
            get
            {
                if (m_UnusualCodes == null)
                {
                    // This mirrors SuspectCodes, but matches UnusualCode items against the
                    // UnusualOperationCodes reference list.
                    m_UnusualCodes = this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.UnusualCode)
                                         .Select(innerCode => SuspectOperationCodesReference.UnusualOperationCodes.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_UnusualCodes;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.CodeType == SuspectOperationCodeType.UnusualCode select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    Remove(item);
                }

                foreach (var item in value)
                {
                    var newItem = new RSuspectOperationCode(Oes, item, true);

                    Add(newItem);
                }
            }
        }

        /// <summary>
        /// Критерии 280 банка
        /// </summary>
        private List<ISuspectOperationRefBankCriteria> m_BankCriterias;
        public List<ISuspectOperationRefBankCriteria> BankCriterias
        {
            get
            {
                if (m_BankCriterias == null)
                {
                    // This mirrors SuspectCodes, but matches BankCriteria items against
                    // SuspectOperationBankCriterias. Entries with no reference match again become
                    // null.
                    m_BankCriterias = this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.BankCriteria)
                                         .Select(innerCode => SuspectOperationCodesReference.SuspectOperationBankCriterias.Where(refCode => refCode.CodeID == innerCode.CodeID).FirstOrDefault()).ToList();
                }

                return m_BankCriterias;
            }
            set
            {
                var allCodes = (from innerCode in this where innerCode.CodeType == SuspectOperationCodeType.BankCriteria select innerCode).ToList();
                foreach (var item in allCodes)
                {
                    Remove(item);
                }

                foreach (var item in value)
                {
                    var newItem = new RSuspectOperationCode(Oes, item, true);

                    Add(newItem);
                }
            }
        }

        /// <summary>
        /// Clears four caches so that their next read rebuilds them from the items. The five
        /// per-member-type caches and MainCode are not touched here.
        /// </summary>
        private void Reset()
        {
            m_SuspectCodes = null;
            m_UnusualCodes = null;
            m_BankCriterias = null;
            m_AdditionalSuspectCodes = null;
        }

        #endregion

        #region Load

        private void LoadFromCollection(RBaseObjectCollection<RSuspectOperationCode> coll)
        {
            // Reset follows Clear so the cached views are rebuilt from the copied items, not from
            // what was loaded before.
            Clear();
            Reset();

            this.AddRange(coll);
            foreach (var item in this)
            {
                // Every copied item is flagged New, and Save later sets its Oes to this
                // collection's Oes. Items taken from another document's codes are therefore saved
                // under this record.
                item.New = true;
            }
        }

        public void LoadByOperationalDocumentID(decimal nOperationalDocumentID)
        {
            // A separate collection type reads the codes for the document ID. Its items are then
            // moved in through LoadFromCollection.
            var coll = new RSuspectOperationCodeCollection2(nOperationalDocumentID);
            coll.Load();
            LoadFromCollection(coll);
        }

        #endregion

        #region Save

        protected override bool IsChanged
        {
            get
            {
                // The base check comes first. The comparisons below only look for CodeID
                // differences between the cached views and the current items.
                bool result = base.IsChanged;
                if (result)
                    return true;

                // если есть подозрительные признаки в рег. дубоументе, которых нет в этой коллекции
                if (SuspectCodes != null)
                {
                    // The first pass looks for cached codes with no item of the same CodeType and
                    // CodeID. For example, a cache of {3, 5} and items {3, 8} fail on 5.
                    foreach (var outerCode in SuspectCodes)
                    {
                        result |= this.Count(innerCode => innerCode.CodeType == SuspectOperationCodeType.SuspectCode && innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;

                    // The second pass goes the other way and finds 8 in that example. A cache that
                    // is still null gets built from the current items by the getter, so it never
                    // reports a difference.
                    foreach (var innerCode in this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.SuspectCode))
                    {
                        result |= SuspectCodes.Count(outerCode => innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;
                }

                // если есть коды необычных операций в рег. документе, которых нет в этой коллекции
                if (UnusualCodes != null)
                {
                    foreach (var outerCode in UnusualCodes)
                    {
                        result |= this.Count(innerCode => innerCode.CodeType == SuspectOperationCodeType.UnusualCode && innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;

                    foreach (var innerCode in this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.UnusualCode))
                    {
                        result |= UnusualCodes.Count(outerCode => innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;
                }

                // если есть критерии 280 банка в рег. документе, которых нет в этой коллекции
                if (BankCriterias != null)
                {
                    foreach (var outerCode in BankCriterias)
                    {
                        result |= this.Count(innerCode => innerCode.CodeType == SuspectOperationCodeType.BankCriteria && innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;

                    foreach (var innerCode in this.Where(innerCode => innerCode.CodeType == SuspectOperationCodeType.BankCriteria))
                    {
                        result |= BankCriterias.Count(outerCode => innerCode.CodeID == outerCode.CodeID) == 0;
                    }
                    if (result)
                        return true;
                }

                return false;
            }
        }

        public override void Save(IRSaveProvider provider)
        {
            // ToList takes a copy before Clear, because Distinct is deferred and needs a source
            // that Clear does not empty. Distinct keeps the first item of each group the comparer
            // treats as equal, in the original order.
            var distinctCollection = this.ToList().Distinct(comparer);
            this.Clear();
            foreach (var item in distinctCollection)
            {
                this.Add(item);
            }

            // Changed is checked here, not the IsChanged override, and the delete and re-flag
            // steps run only when it is true.
            if (Changed)
            {
                // All stored codes for OesID are deleted before base.Save. Any item the collection
                // still holds has to be written again.
                new SuspectOperationInfoCodesDeleter { SuspectOperationInfoID = this.OesID }.Execute(provider);

                // Existing items that are not deleted are flagged New, so base.Save deals with
                // them as new rows after the delete. Deleted items are skipped and so are not
                // written back.
                foreach (var item in from code in this where !code.New && !code.Deleted select code)
                {
                    item.New = true;
                }

                // New items, including those just re-flagged and those copied by
                // LoadFromCollection, are bound to this collection's Oes before saving.
                foreach (var item in from code in this where code.New select code)
                {
                    item.Oes = this.Oes;
                }
            }

            base.Save(provider);
        }

        #endregion
    }
}
