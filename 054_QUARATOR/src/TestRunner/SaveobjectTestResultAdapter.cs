/*
 * Carries an object test result to the RVALIDATE.Save_object_Test_Result service. The constructor
 * copies every stored field of an RObjectTestResultBase into properties tagged with service
 * parameter names. The caller runs Execute and then reads ResultID back. Because the setters are
 * private, the values are fixed once the adapter is constructed.
 */
using QUARATOR.Common;
using QUARATOR.TestRunner;
using QUARATOR.Interfaces;
using System.Data;

namespace QUARATOR.TestRunner
{
    /// <summary>
    /// Сохранение результата  о тесте по объекту
    /// </summary>
    [RServiceName("RVALIDATE.Save_object_Test_Result", AutoAddErrorParam = false)]
    class SaveobjectTestResultAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Sent with the result's current ID. RObjectTestResultBase.Save reads it back after
        /// Execute and stores it as the record's ID.
        /// </summary>
        [RServiceProperty("ResultID", Direction = ParameterDirection.InputOutput,OutDbType=DbParameterType.Numeric)]
        public decimal ResultID { get; private set; }

      [RServiceProperty("TestID")]
        public decimal TestID { get; private set; }  

        [RServiceProperty("TestSessionID")]
     public long TestSessionID { get; private set; }  

        /// <summary>
        /// Declared as decimal? while the source property is long?. The implicit conversion maps
        /// null to null and any other value to the same number.
        /// </summary>
        [RServiceProperty("TestedObjectType")]
      public decimal? TestedObjectType { get; private set; }  

        [RServiceProperty("TestedObjectId")]
        public decimal? TestedObjectId { get; private set; }         

        [RServiceProperty("Name")]
        public string Name { get; private set; }  

        [RServiceProperty("Error")]
        public string Error { get; private set; }  

        [RServiceProperty("Warning")]
        public string Warning { get; private set; }  

        [RServiceProperty("Description")]
        public string Description { get; private set; } 

        [RServiceProperty("ProtocolID")]
        public decimal ProtocolID { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }
        

        public SaveobjectTestResultAdapter(RObjectTestResultBase objectTestResult)
        {
            ResultID = objectTestResult.ID;
            TestedObjectType = objectTestResult.TestedObjectType;
            TestSessionID = objectTestResult.TestSessionID;
            TestedObjectId = objectTestResult.TestedObjectId;
            Error = objectTestResult.Error;
            Name = objectTestResult.Name;
            Warning = objectTestResult.Warning;
            Description = objectTestResult.Description;
            ProtocolID = objectTestResult.ProtocolID;
            TestID = objectTestResult.TestID;
            // New is set to true for every adapter built by this constructor, whatever ID the
            // result already has.
            New = true;                                        
        }
    }
}
