/*
 * Turns one row of a stop-list search result into a bindable match. The constructor reads the
 * row's columns and takes the check mark and remark from StoplistMatchParametersCache, using the
 * row's own remark as fallback. Mask finds the matched search mask on demand in
 * RStoplistCollection. Save writes the match back with a status that follows Checked, while Delete
 * passes the row's original status to StoplistMatchDeleter; both use the caller's save provider.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Совпадение клиента с записью стоп-листа: строка результата поиска. Отметка и примечание
    /// берутся из StoplistMatchParametersCache, так как модели строятся заново при каждом чтении.
    /// </summary>
    public class StopListMatchViewModel : ObservableObject
    {
        private readonly decimal m_nMatchID;
        private readonly decimal m_nBitMask;
        private IStoplistSearchMask m_Mask;
        private bool m_bChecked;
        private string m_sRemark;

        public StopListMatchViewModel(DataRow row)
        {
            // Missing (DBNull) numeric columns become 0 through ToDecimal, so an absent MatchID or
            // MemberID reads as 0.
            m_nMatchID = ToDecimal(row, "MatchID");
            StoplistEntryID = ToDecimal(row, "StopListEntryID");
            StoplistID = ToDecimal(row, "StopListID");
            StoplistSubjectNumber = ToDecimal(row, "TerroristNumber");
            StoplistSubjectName = Convert.ToString(row["TerroristName"]);
            MemberID = ToDecimal(row, "MemberID");
            // Status columns come back as decimals and are narrowed to long or int before the enum
            // cast.
            MemberStatus = (RObjectStandardTypes)(long)ToDecimal(row, "MemberStatus");
            MatchStatus = (StoplistMatchStatus)(int)ToDecimal(row, "MatchStatus");
            m_nBitMask = ToDecimal(row, "Mask");
            // Coefficient stays null when the column is DBNull rather than becoming 0.
            if (row["Coefficient"] != DBNull.Value)
                Coefficient = Convert.ToSingle(row["Coefficient"]);

            // Cache lookups use stop list, member, subject number and bit mask. With no cached
            // entry, the mark is DefaultMatchCheckState and the remark is the row's Remark, or
            // null when that column is DBNull.
            m_bChecked = StoplistMatchParametersCache.getMatchCheck(StoplistID, MemberID, StoplistSubjectNumber, m_nBitMask);
            m_sRemark = StoplistMatchParametersCache.getMatchRemark(StoplistID, MemberID, StoplistSubjectNumber, m_nBitMask,
                row["Remark"] == DBNull.Value ? null : Convert.ToString(row["Remark"]));
        }

        public decimal StoplistEntryID { get; set; }
        public decimal StoplistID { get; set; }
        public decimal StoplistSubjectNumber { get; set; }
        public string StoplistSubjectName { get; set; }
        public decimal MemberID { get; private set; }
        public RObjectStandardTypes MemberStatus { get; private set; }
        public StoplistMatchStatus MatchStatus { get; private set; }
        public float? Coefficient { get; set; }

        /// <summary>
        /// Маска стоп-листа, по которой найдено совпадение
        /// </summary>
        public IStoplistSearchMask Mask
        {
            get
            {
                // A mask that cannot be found leaves m_Mask null, so the search runs again on the
                // next read.
                if (m_Mask == null)
                {
                    var stoplist = RStoplistCollection.StoplistCollection.FirstOrDefault(s => ((IBDObjectReference)s).ID == StoplistID) as RStoplist;
                    if (stoplist != null)
                        m_Mask = stoplist.StoplistSearchMasks.FirstOrDefault(m => m.BitMask == m_nBitMask);
                }
                return m_Mask;
            }
        }

        /// <summary>
        /// Совпадение подтверждено
        /// </summary>
        public bool Checked
        {
            get { return m_bChecked; }
            set
            {
                // The setter changes only this instance. The mark survives a rebuild of the model
                // only if it is also stored with StoplistMatchParametersCache.setMatchCheck.
                m_bChecked = value;
                RaisePropertyChanged(() => Checked);
            }
        }

        public string Remark
        {
            get { return m_sRemark; }
            set
            {
                // As with Checked, the remark reaches the cache only through
                // StoplistMatchParametersCache.setMatchRemark.
                m_sRemark = value;
                RaisePropertyChanged(() => Remark);
            }
        }

        /// <summary>
        /// Сохраняет совпадение: отмеченное как подтвержденное, неотмеченное как исключенное
        /// </summary>
        public void Save(bool isNew, IRSaveProvider provider)
        {
            // The saved status is chosen from Checked, not from MatchStatus: true gives Approved
            // and false gives Excluded.
            var match = new RStoplistMatch(m_nMatchID, StoplistEntryID, StoplistID, StoplistSubjectNumber, MemberID, MemberStatus,
                Checked ? StoplistMatchStatus.Approved : StoplistMatchStatus.Excluded, m_nBitMask);
            match.New = isNew;
            match.Remark = Remark;
            match.MatchingCoefficient = Coefficient;
            match.Save(provider);
        }

        /// <summary>
        /// Удаляет совпадение
        /// </summary>
        public void Delete(IRSaveProvider provider)
        {
            new StoplistMatchDeleter
            {
                // The deleter is given the status read from the row, which can differ from the one
                // Save would write if Checked has changed since.
                StoplistID = StoplistID,
                StoplistSubjectNumber = StoplistSubjectNumber,
                MemberID = MemberID,
                MemberTypeID = (decimal)MemberStatus,
                MatchStatus = MatchStatus,
                Mask = m_nBitMask
            }.Execute(provider);
        }

        private static decimal ToDecimal(DataRow row, string column)
        {
            return row[column] == DBNull.Value ? 0 : Convert.ToDecimal(row[column]);
        }
    }
}
