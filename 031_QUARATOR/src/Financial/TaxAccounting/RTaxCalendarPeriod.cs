/*
 * Holds one client's tax output period with a start date, an optional end date, a day count and a
 * comment. The class attributes tie save, delete and load to stored procedures, and the client id
 * and begin date are passed as input keys. The BeginDate and EndDate setters keep the start no
 * later than the end by moving whichever bound the other one passed. DayCount is another way to
 * set EndDate, counted from BeginDate. Client is fetched from the client id the first time it is
 * read.
 */
using System;
using System.Data;
using System.Xml.Serialization;

using QUARATOR.Business.Client;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Common;


namespace QUARATOR.Financial.TaxAccounting
{
    [RSavedProcedure("TAXACCOUNTING.SaveTaxOutPeriod", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "PNEW", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.OneChar)]
    [RDeleteProcedure("TAXACCOUNTING.DeleteTaxOutPeriod", AutoAddErrorParam = false)]
    [RLoadProcedure("TAXACCOUNTING.GetTaxOutPeriodCRS")]
    public class RTaxCalendarPeriod : RBaseObject
    {
        #region - Constructors -

        /// <summary>
        /// Stores the client id, which load and delete pass as POBID.
        /// </summary>
        public RTaxCalendarPeriod(decimal ClientId)
            : base(true)
        {
            _clid = ClientId;
        }

        public RTaxCalendarPeriod() : base() {}

        #endregion

        #region - Props -

        private decimal _clid;

        [RSavedProperty("POBID", LoadDirection = ParameterDirection.Input, DeleteName="POBID")]
        internal decimal Clid
        {
            get { return _clid; }
            set { _clid = value; }
        }

        private INatural _client;

        public INatural Client
        {
            get
            {
                // The first read caches the fetched client. Changing Clid later does not change
                // what Client returns. If the cast to INatural fails, the field stays null and the
                // fetch is tried again on the next read.
                if (_client == null)
                    _client = RBusinessObjectFactory.Current.GetObject(_clid, RObjectStandardTypes.NaturalClient) as INatural;

                return _client;
            }
        }

        private DateTime _beginDate;

        [RSavedProperty("PBDAT", "PDBEG", LoadDirection = ParameterDirection.Input, DeleteName = "PDBEG")]
        public DateTime BeginDate
        {
            get
            {
                return _beginDate;
            }
            set
            {
                _beginDate = value;

                // Moving the start past the end pulls the end forward. With end 10 March and a new
                // begin of 15 March, EndDate becomes 15 March. The EndDate setter then sees equal
                // dates and does not call back here.
                if (_endDate.HasValue &&_beginDate > _endDate.Value)
                    EndDate = _beginDate;

                NotifyPropertyChanged<DateTime>(() => BeginDate);
            }
        }

        private int _daycount;
        [RSavedProperty("T82DCNT", "")]
        public int DayCount
        {
            get
            {
                CheckLoad();
                return _daycount;
            }
            set
            {
                _daycount = value;

                // The end date is counted from the current BeginDate: begin 1 January with 30 days
                // gives 31 January. A negative count puts the end before the start, and the
                // EndDate setter then moves BeginDate back to it.
                EndDate = BeginDate.AddDays(_daycount);
            }
        }

        private DateTime? _endDate;
        [RSavedProperty("", "PDEND")]
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                
                // This mirrors the BeginDate rule: an end earlier than the start drags the start
                // back to it. A null end skips the check.
                if (_endDate.HasValue && _beginDate > _endDate.Value)
                    BeginDate = _endDate.Value;

                NotifyPropertyChanged<DateTime?>(() => EndDate);
            }
        }

        private string _comm;
        [RSavedProperty("T82COMM", "PCOMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return _comm;
            }
            set
            {
                _comm = value;
                NotifyPropertyChanged<string>(() => Comment);
            }
        }
        #endregion
    }
}
