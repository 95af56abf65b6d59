/*
 * Holds settlement positions read through the stored procedure named in the RReadCollection
 * attribute. Filter values are set in the constructor or in Load, and Load then reads through the
 * base class. Properties marked RServiceProperty carry parameter names. The agreement and the
 * states are marked RNonServiceProperty and are supplied instead through the private AgreeID and
 * State properties, which derive an ID and a comma-separated list from them.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Interfaces.TypeManager;

namespace QUARATOR.Business.ProviderServices
{
    [RReadCollection("PROVIDER_PAYMENT.Settlement_ListGetCRS", AutoAddErrorParam = false, Method = RReadMethod.NewType, ColID = "j21obid")]
    public class RSettlementPositionCollection : RObjectCollection<RSettlementPosition>
    {
        /// <summary>
        /// Stores the filters without reading anything; Load or base.Load must still be called to
        /// fill the collection.
        /// </summary>
        public RSettlementPositionCollection(RLegalAgree p_objAgree, DateTime? p_dtDateFrom,
            DateTime? p_dtDateTo, IStateCollection p_objStates)
        {
            this.Agree = p_objAgree;
            this.DateFrom = p_dtDateFrom;
            this.DateTo = p_dtDateTo;
            this.States = p_objStates;
        }
        /// <summary>
        /// Wraps an existing sequence of positions; the filter properties keep their null defaults.
        /// </summary>
        public RSettlementPositionCollection(IEnumerable<RSettlementPosition> coll)
            : base(coll)
        {
        }

        private RLegalAgree objAgree = null; //Договор
        [RNonServiceProperty]
        public RLegalAgree Agree
        {
            get { return objAgree; }
            set { objAgree = value; }
        }

        private DateTime? dtFrom = null; //Дата - из
        [RServiceProperty("p_dtFROM")]
        public DateTime? DateFrom
        {
            get { return dtFrom; }
            set { dtFrom = value; }
        }

        private DateTime? dtTo = null; //Дата - до
        [RServiceProperty("p_dtTO")]
        public DateTime? DateTo
        {
            get { return dtTo; }
            set { dtTo = value; }
        }

        private IStateCollection objStates = null; //Состояния
        [RNonServiceProperty]
        public IStateCollection States
        {
            get { return objStates; }
            set { objStates = value; }
        }

        /// <summary>
        /// Gives the agreement's ID, or null when no agreement is set.
        /// </summary>
        [RServiceProperty("p_nAGID")]
        private decimal? AgreeID
        {
            get
            {
                if (this.Agree != null)
                    return this.Agree.ID;
                else
                    return null;
            }
        }

        /// <summary>
        /// Joins the ApplicationStateID of each state with commas in enumeration order. For
        /// example, states 3 and 7 give "3,7"; null or empty States give an empty string.
        /// </summary>
        [RServiceProperty("p_sStates")]
        private string State
        {
            get
            {
                string strResult = string.Empty;
                if(States != null)
                    foreach (IState objState in States)
                    {
                        if (strResult == string.Empty)
                            strResult = objState.ApplicationStateID.ToString();
                        else
                            strResult += "," + objState.ApplicationStateID.ToString();
                    }
                return strResult;
            }
        }

        private string strExportFHTPList = null;

        [RServiceProperty("p_ExportFHTPList")]
        public string ExportFHTPList
        {
            // Never returns null: an unset value is replaced by an empty string on first read, and
            // that string is kept.
            get
            {
                if (strExportFHTPList == null)
                    strExportFHTPList = string.Empty;
                return strExportFHTPList;
            }
            set { strExportFHTPList = value; }
        }

        public enum ReadingModeType
        {
            Normal = 0,
            ForExport = 1
        }
        private ReadingModeType readingMode = ReadingModeType.Normal;

        [RNonServiceProperty]
        public ReadingModeType ReadingMode
        {
            get { return readingMode; }
            set { readingMode = value; }
        }

        /// <summary>
        /// Passes the reading mode as its integer value, 0 for Normal and 1 for ForExport. The
        /// setter casts any integer back without a range check.
        /// </summary>
        [RServiceProperty("p_ExportMode")]
        private int ReadingModeInt
        {
            get { return (int)ReadingMode; }
            set { ReadingMode = (ReadingModeType)value; }
        }

        /// <summary>
        /// Overwrites all four filters, including with nulls, before reading, so values from an
        /// earlier load do not carry over.
        /// </summary>
        public void Load(RLegalAgree p_objAgree, DateTime? p_dtDateFrom,
            DateTime? p_dtDateTo, IStateCollection p_objStates)
        {
            this.Agree = p_objAgree;
            this.DateFrom = p_dtDateFrom;
            this.DateTo = p_dtDateTo;
            this.States = p_objStates;
            base.Load();
        }
    }
}
