/*
 * Base for a stored test run result in table R17. It records which test and session the result
 * belongs to, the workstation, the run date, a result flag and an optional parent test. It plugs
 * into RBaseViewObject through VirtLoad and VirtSave. Loading queries R17 by ID and copies the
 * row's columns into the properties. Saving goes through SaveRTestResultAdapter and keeps the
 * returned ThisID as ID. Most getters call CheckLoad before returning, and each setter raises a
 * change notification.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;


namespace QUARATOR.TypeManager.Test
{
    public abstract class RBaseResult : RBaseViewObject
    {
        #region Данные

        private decimal _testID;
        /// <summary>
        /// This attribute applies to the TestSessionID auto-property below it, not to _testID.
        /// TestSessionID's getter does not call CheckLoad.
        /// </summary>
        [RSavedProperty("", "TestSessionID")]
        public long TestSessionID { get; set; }

        [RSavedProperty("", "TestID")]
        public decimal TestID
        {
            get {
                CheckLoad();
                return _testID; }
            set { _testID = value;
            NotifyPropertyChanged(() => TestID);
            }
        }

        private decimal _workID;
        [RSavedProperty("", "WorkID")]
        public decimal WorkID
        {
            get {
                CheckLoad();
                return _workID; }
            set { _workID = value; 
            NotifyPropertyChanged(() => WorkID);
            }
        }

        private DateTime _testDate;
        [RSavedProperty("", "TestDate")]
        public DateTime TestDate
        {
            get {
                CheckLoad();
                return _testDate; }
            set { _testDate = value;
            NotifyPropertyChanged(() => TestDate);
            }
        }

        private TestResultFlags _flag;
        [RSavedProperty("", "Flag")]
        public TestResultFlags Flag
        {
            // Unlike the other data getters, Flag does not call CheckLoad, so it returns the field
            // as it currently stands.
            get { return _flag; }
            set { _flag = value;
            NotifyPropertyChanged(() => Flag);
            }
        }

        private decimal? _parentTestID;
        [RSavedProperty("", "ParentTestID")]
        public decimal? ParentTestID
        {
            get {
                CheckLoad();
                return _parentTestID; }
            set { _parentTestID = value;
            NotifyPropertyChanged(() => ParentTestID);
            }
        }
        #endregion

        public RBaseResult()
        {
            // New results are stamped with the current time and workstation. VirtLoad(row)
            // overwrites both when R17DATE and R17OFID are not null.
            TestDate = DateTime.Now;
            WorkID = REnvironment.Current.Workstation.ID;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so TestDate and WorkID are set before
        /// TestID and TestSessionID.
        /// </summary>
        public RBaseResult(decimal testId,long testSessionID)
            : this() 
        {
            TestID = testId;
            TestSessionID = testSessionID;
        }

        public RBaseResult(long testSessionID)
            : this()
        {
            TestSessionID = testSessionID;
        }
        /// <summary>
        /// This query is static and shared by all instances. :ID is bound from the ID property when
        /// the query runs.
        /// </summary>
        private static string sSQL = "Select * from R17 where R17RTID=:ID";
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
         
          
            RBaseCommand rbc = new RBaseCommand(sSQL);
            rbc.Parameters.Add("ID", ID);
            using (IDataReader reader = pConnection.ExecuteReader(rbc.SQL,rbc.Parameters))
            {
                // Only the first row is passed to Load, and any further rows are ignored.
                if (reader.Read())
                {
                    Load(reader);
                }
                else
                {
                    // A missing row throws RReportNotFoundException carrying the ID that was
                    // requested.
                    throw new RReportNotFoundException(ID);
                }
            }

        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {   
            var add = new SaveRTestResultAdapter(this);
            add.Execute(pConnection);
            // After Execute, ID is replaced by the adapter's ThisID.
            ID = add.ThisID; 
        }


        protected override void VirtLoad(System.Data.IDataRecord row)
        {
            // Each column is copied only when it is not DBNull, and always through the property
            // setter, so every assigned value raises a change notification.
            Object val = row["R17RTID"];
            if (val != System.DBNull.Value)
            {
                ID = Convert.ToDecimal(val);
            }


            val = row["R17SNID"];
            if (val != System.DBNull.Value)
            {
                TestSessionID = Convert.ToInt64(val);
            }

            val = row["R17TCID"];
            if (val != System.DBNull.Value)
            {
                TestID = Convert.ToDecimal(val);
            }

            val = row["R17OFID"];
            if (val != System.DBNull.Value)
            {
                WorkID = Convert.ToDecimal(val);
            }

            val = row["R17DATE"];
            if (val != System.DBNull.Value)
            {
                TestDate = Convert.ToDateTime(val);
            }

            val = row["R17FLAG"];
            TestResultFlags flag;
            // Enum.TryParse accepts a member name or a numeric string such as "2". Text it cannot
            // parse leaves Flag unchanged.
            if (val != System.DBNull.Value && Enum.TryParse(val.ToString(), out flag) )
            {
                Flag = flag;
            }

            val = row["R17PRID"];
            if (val != System.DBNull.Value)
            {
                ParentTestID = Convert.ToDecimal(val);
            }
        }

    }
}
