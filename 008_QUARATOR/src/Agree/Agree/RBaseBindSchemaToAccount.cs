/*
 * Binds an account to a tariff schema for a period and maps each field of that binding to an
 * N38-prefixed column for saving. Loading goes through INTEREST.GET_N38. Four properties (ACNC,
 * TSPC, TSSD, APTR) carry a second attribute with an InputOutput load direction, which makes them
 * that procedure's parameters. The four-argument constructor sets exactly these, so it builds the
 * key to load by. Every getter calls CheckLoad before reading its field, and every setter writes
 * the field and raises a change notification.
 */
using System;
using System.Linq.Expressions;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Agree.Agree
{
    [RLoadProcedure("INTEREST.GET_N38", AutoAddErrorParam = false)]
    public class RBaseBindSchemaToAccount : RBaseObject
    {
        /// <summary>
        /// Backing fields for the properties below; they keep their defaults (zero,
        /// DateTime.MinValue, null) until a setter or the load fills them.
        /// </summary>
        private decimal _agreementId;
        private decimal _accountNumberCode;
        private decimal _tarifSchemaCode;
        private decimal _schemaCode;
        private DateTime _startDateSchema;
        private DateTime _endDateSchema;
        private decimal _employerId;
        private DateTime _alterationDate;
        private string _comment;
        private decimal _flag;
        private decimal _accountPointer;
        private decimal _sheduleSchema;

        public RBaseBindSchemaToAccount() { }

        /// <summary>
        /// Arguments go through the property setters rather than the fields, so each assignment
        /// also raises its change notification; these are the four values the load procedure reads.
        /// </summary>
        public RBaseBindSchemaToAccount(decimal acnc, decimal tspc, DateTime tssd, decimal aptr)
            : this()
        {
            AccountNumberCode = acnc;
            TarifSchemaCode = tspc;
            StartDateSchema = tssd;
            AccountPointer = aptr;
        }


        [RSavedProperty("N38AGID")]
        public decimal AgreementId
        { get { CheckLoad(); return _agreementId; } set { _agreementId = value; NotifyPropertyChanged(() => AgreementId); } }

        /// <summary>
        /// The plain attribute names the saved column; the InputOutput one binds the property to
        /// the ACNC parameter of the load procedure, which can also write a value back into it.
        /// </summary>
        [RSavedProperty("ACNC", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.UNumber)]
        [RSavedProperty("N38ACNC")]
        public decimal AccountNumberCode
        { get { CheckLoad(); return _accountNumberCode; } set { _accountNumberCode = value; NotifyPropertyChanged(() => AccountNumberCode); } }

        [RSavedProperty("N38TSPC")]
        [RSavedProperty("TSPC", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.UNumber)]
        public decimal TarifSchemaCode
        { get { CheckLoad(); return _tarifSchemaCode; } set { _tarifSchemaCode = value; NotifyPropertyChanged(() => TarifSchemaCode); } }

        [RSavedProperty("N38INSC")]
        public decimal SchemaCode
        { get { CheckLoad(); return _schemaCode; } set { _schemaCode = value; NotifyPropertyChanged(() => SchemaCode); } }

        [RSavedProperty("N38TSSD")]
        [RSavedProperty("TSSD", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Date)]

        public DateTime StartDateSchema
        { get { CheckLoad(); return _startDateSchema; } set { _startDateSchema = value; NotifyPropertyChanged(() => StartDateSchema); } }

        [RSavedProperty("N38TSED")]
        public DateTime EndDateSchema
        { get { CheckLoad(); return _endDateSchema; } set { _endDateSchema = value; NotifyPropertyChanged(() => EndDateSchema); } }

        [RSavedProperty("N38EMID")]
        public decimal EmployerId
        { get { CheckLoad(); return _employerId; } set { _employerId = value; NotifyPropertyChanged(() => EmployerId); } }

        [RSavedProperty("N38ALDT")]
        public DateTime AlterationDate
        { get { CheckLoad(); return _alterationDate; } set { _alterationDate = value; NotifyPropertyChanged(() => AlterationDate); } }

        [RSavedProperty("N38COMM")]
        public String Comment
        { get { CheckLoad(); return _comment; } set { _comment = value; NotifyPropertyChanged(() => Comment); } }

        [RSavedProperty("N38FLAG")]
        public decimal Flag
        { get { CheckLoad(); return _flag; } set { _flag = value; NotifyPropertyChanged(() => Flag); } }

        [RSavedProperty("N38APTR")]
        [RSavedProperty("APTR", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.UNumber)]
        public decimal AccountPointer
        { get { CheckLoad(); return _accountPointer; } set { _accountPointer = value; NotifyPropertyChanged(() => AccountPointer); } }

        [RSavedProperty("N38OBID")]
        public decimal SheduleSchema
        { get { CheckLoad(); return _sheduleSchema; } set { _sheduleSchema = value; NotifyPropertyChanged(() => SheduleSchema); } }
    }    
}
