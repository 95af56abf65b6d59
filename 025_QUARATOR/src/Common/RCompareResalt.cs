/*
 * Holds the result of comparing a compound property: sub-property results collected in DifList
 * decide equality, the kind of difference, the protocol and the readable text, all recomputed on
 * each read. AreEqual walks the children, calls each child's AreEqual, folds their difference
 * kinds into one and prefixes each child's protocol with this property's name. Differense,
 * DifCount and ToString read AreEqual again, so reading any of them refreshes DifferentType and
 * DiffProtocol. AreEqualBesides repeats the walk but lets dotted ignore paths excuse differences,
 * descending into nested compound results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.ORM;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Common
{
    /// <summary>
    /// Результат комплексного сравнения свойст (когда есть под свойство для сравнения)
    /// </summary>
    public class RCompareResalt : RCompareResultBase
    {
        private List<RCompareResultBase> _difList = new List<RCompareResultBase>();
        public List<RCompareResultBase> DifList
        {
            get
            {
                if (_difList == null)
                {
                    _difList = new List<RCompareResultBase>();
                }
                return _difList;
            }
        }
        int _difCount = 0;
        public int DifCount
        {
            get
            {
                // The count is rebuilt on every read; each child AreEqual call also rebuilds
                // that child's protocol.
                _difCount = 0;
                foreach (var dif in DifList)
                {
                    if (dif.AreEqual == false)
                        _difCount++;
                }
                return _difCount;
            }
        }
        public override bool AreEqual
        {
            get
            {
                // With no children the base comparison of BaseValue and OtherValue decides, and
                // that comparison sets DifferentType itself.
                if (DifList.Count == 0)
                {
                    DifferentType = CompareDifferentType.None;
                    return base.AreEqual;
                }
                // Folding example: two children reporting SimpleDif give SimpleDif; SimpleDif then
                // OnlyBaseValue gives Mixsed, and once Mixsed it stays Mixsed.
                CompareDifferentType difType = CompareDifferentType.None;
                // Cleared first so repeated reads rebuild the protocol instead of appending the
                // same entries again.
                DiffProtocol.Clear();

                foreach (var dif in DifList)
                {
                    if (!dif.AreEqual)
                    {
                        if (difType == CompareDifferentType.None)
                            difType = dif.DifferentType;
                        else if (difType != dif.DifferentType)
                            difType = CompareDifferentType.Mixsed;
                        // Entries are appended with no separator, each shaped like
                        // "Address=>City(a=>b)" where the part after the arrow is the child's own
                        // protocol.
                        DiffProtocol.AppendFormat("{0}=>{1}", PropertyName, dif.DiffProtocol);
                    }
                }
                DifferentType = difType;
                // A child counts only when its own AreEqual is false, so a preserved child that
                // reports equal never adds a difference here.
                return DifferentType == CompareDifferentType.None;
            }
        }

        private bool _preserved;

        /// <summary>
        /// для толстых отчетав когда контрл не отвечяет
        /// определяет то что свойство пренбрежимо 
        /// </summary>
        public override bool Preserved { get { return _preserved; } }

        /// <summary>
        /// Описание различий
        /// </summary>
        public override string Differense
        {
            get
            {
                // When unequal, the text has one line per differing child as "Name=Differense".
                if (AreEqual)
                    return string.Empty;
                var sb = new StringBuilder();
                foreach (var dif in DifList)
                {
                    if (!dif.AreEqual)
                        sb.AppendFormat("{0}={1}{2}", dif.Name, dif.Differense, System.Environment.NewLine);
                }
                return sb.ToString();
            }
        }

        #region ctr

        /// <summary>
        /// Создаёт экземпляр результата сравнения содержащий сложное свойсвство.
        /// </summary>
        public RCompareResalt(string propName, object baseValue, object otherValue, string name)
            : base(propName, baseValue, otherValue, name)
        {
        }
        #endregion

        #region ToString
        /// <summary>
        /// Вывод строки свойств
        /// </summary>
        public override string ToString()
        {
            return String.Format("PropertyName '{0}' AreEqual='{1}'  (pr={2})", PropertyName, AreEqual, this.Preserved);
        }
        #endregion

        /// <summary>
        /// Первое совадение
        /// </summary>
        public bool AreEqualBesides(IList<string> ignoreList)
        {
            // Returns true only if every differing child is excused by an ignore path; children
            // that are equal need no entry.
            bool ret = true;

            foreach (var dif in DifList)
            {
                if (dif.AreEqual)
                    continue;
                bool ignored = false;
                foreach (var prop in ignoreList)
                {
                    //1:изучить адрес.  если в адресе С конкретным свойством на первом уровне
                    //2:вчистую пропустить различие

                    var prtList = prop.Split('.');
                    // The first segment must match the child's PropertyName; only the first
                    // matching entry is consulted, later entries with the same first segment are
                    // not tried.
                    if (dif.PropertyName == prtList[0])
                    {
                        if (prtList.Length == 1)
                        {
                            ignored = true;
                            break;
                        }
                        var subPth = prop.Substring(prtList[0].Length + 1);
                        // A path ending in a dot leaves an empty rest, so ignored stays false and
                        // the difference counts.
                        if (string.IsNullOrWhiteSpace(subPth))
                        {
                            break;
                        }
                        // The rest of the path alone is passed down, so other ignore entries do
                        // not apply inside the child; for example "Address.City" excuses Address
                        // only if City is its sole difference.
                        ignored = (dif as RCompareResalt).AreEqualBesides(new string[] { subPth });
                        break;
                    }
                }
                if (!ignored)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
    }
}
