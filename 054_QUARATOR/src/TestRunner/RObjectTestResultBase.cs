/*
 * Holds one per-object test result: the test and session it belongs to, the tested object's type
 * and id, and a name, error, warning and description. Save hands a snapshot of these properties to
 * SaveobjectTestResultAdapter and keeps the returned ResultID as ID. There are two ways to read a
 * result back. Load() queries R18 by TestSessionID and ID, and Load(row) takes a row the caller
 * already has. Both end in VirtLoad, so ID and TestSessionID must be set before calling Load().
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;


namespace QUARATOR.TestRunner
{
    public class RObjectTestResultBase
    {
       #region Данные
        
        private decimal _testdId;
        [RSavedProperty("", "TestID")]
        public decimal TestID
        {
            get {
              
                return _testdId;
            }
            set { _testdId = value; }
        }

        private long? _testedObjectType;
        [RSavedProperty("", "TestedObjectType")]
        public long? TestedObjectType
        {
            get { return _testedObjectType; }
            set { _testedObjectType = value; }
        }

        private decimal? _testedObjectId;
        [RSavedProperty("", "TestedObjectId")]
        public decimal? TestedObjectId
        {
            get { return _testedObjectId; }
            set { _testedObjectId = value; }
        }

        private string _name;
        [RSavedProperty("", "Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private string _warning;
        [RSavedProperty("", "Warning")]
        public string Warning
        {
            get { return _warning; }
            set { _warning = value; }
        }

        private string _description;
        [RSavedProperty("", "Description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private decimal _protocolID;
 	[RSavedProperty("", "ProtocolID")]
        public decimal ProtocolID
        {
            get { return _protocolID; }
            set { _protocolID = value; }
        }
        public string Protocol { get; set; }

        #endregion

 
        /// <summary>
        /// ID is not set here and stays 0 until Save or a load assigns it.
        /// </summary>
        public RObjectTestResultBase(decimal testId,long testSessionId)
        {
            TestID = testId;
            TestSessionID = testSessionId;
        }

        /// <summary>
        /// Установить ошибку
        /// </summary>
        /// <param name="text">текст ошибки</param>
        /// <param name="isError">является ли ошибкой или  предупреждением</param>
        public void SetError(string text,bool isError)
        {
            // Only one of Error and Warning is written per call. The other keeps whatever it held,
            // so a later warning does not clear an earlier error.
            if (isError)
                Error = text;
            else
                Warning = text;
        }

        /// <summary>
        /// Сохранить
        /// </summary>
        /// <param name="pConnection"></param>
        public void Save(IRSaveProvider pConnection)
        {
            // The adapter copies the current property values in its constructor, so changes made
            // after this line are not part of the save.
            var add = new SaveobjectTestResultAdapter(this);
            add.Execute(pConnection);
            // ID is taken from the adapter's ResultID after Execute. ResultID is an input-output
            // parameter, so a record that already has an ID sends that value in.
            ID = add.ResultID; 
        }

        /// <summary>
        /// Загрузить
        /// </summary>
        public void Load()
        {
            // The provider comes from the shared pool and is disposed at the end of the using
            // block, after the reader has been closed.
            using (IRSaveProvider save = REnvironment.Current.SaveProviderPool.GetProvider())
            {

                // The :TestSessionID and :ID placeholders are bound by name from the two
                // Parameters added below.
                string sl = "Select * from R18 where r18snid=:TestSessionID and R18TRID=:ID";
                RBaseCommand rbc = new RBaseCommand(sl);
                rbc.Parameters.Add("TestSessionID", TestSessionID);
                rbc.Parameters.Add("ID", ID);
                using (IDataReader reader = save.ExecuteReader(rbc.SQL, rbc.Parameters))
                {
                    // Only the first matching row is read, and any further rows are ignored.
                    if (reader.Read())
                    {
                        VirtLoad(reader);
                    }
                    else
                    {
                        // When no row exists for this session and ID, the method throws
                        // DllNotFoundException instead of leaving an empty object.
                        throw new System.DllNotFoundException("Не найдено " );
                    }
                }
            }
        }

        public void Load(System.Data.IDataRecord row)
        {
            VirtLoad(row);
        }

        protected void VirtLoad(IDataRecord row)
        {
            Object val;
            val = row["R18TRID"];
            // Each column is copied only when it is not DBNull. A null column leaves the property
            // at its current value rather than clearing it.
            if (val != System.DBNull.Value)
            {
                ID = Convert.ToDecimal(val);
            }

            val = row["R18SNID"];
            if (val != System.DBNull.Value)
            {
                TestSessionID = Convert.ToInt64(val);
            }
            
            val = row["R18OBTP"];
            if (val != System.DBNull.Value)
            {
                TestedObjectType = Convert.ToInt64(val);
            }

            val = row["R18OBID"];
            if (val != System.DBNull.Value)
            {
                TestedObjectId = Convert.ToDecimal(val);
            }

            // R18ERRR fills Error, the same property SetError writes when isError is true.
            val = row["R18ERRR"];
            if (val != System.DBNull.Value)
            {
                Error = val.ToString();
            }

            val = row["R18NAME"];
            if (val != System.DBNull.Value)
            {
                Name = val.ToString();
            }

            val = row["R18WARN"];
            if (val != System.DBNull.Value)
            {
                Warning = val.ToString();
            }

            val = row["R18DESC"];
            if (val != System.DBNull.Value)
            {
                Description = val.ToString();
            }
        }

        /// <summary>
        /// Результат прогона
        /// </summary>
        [RSavedProperty("", "TestSessionID")]
        public long TestSessionID { get; set; }
        /// <summary>
        /// id процесса прогона
        /// </summary>
      
        public decimal ID { get; set; }
        /// <summary>
        /// Ошибка
        /// </summary>
        public string Error { get; set; }

        

       
       

    }
}
