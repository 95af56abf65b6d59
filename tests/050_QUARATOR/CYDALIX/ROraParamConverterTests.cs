/*
 * Checks how ROraParamConverter.ToObject turns an Oracle output parameter into the type a caller
 * asks for. Each test builds its parameter with Output, setting the value and status by hand
 * without opening a connection. The two-argument tests cover database nulls, Oracle types and
 * plain .NET values converted to the requested type. The three-argument tests pass a value of
 * their own: it comes back when the status is Success, and null comes back when the status is
 * NullFetched.
 */
using System;
using System.Data;
using NUnit.Framework;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.CYDALIX
{
    /// <summary>
    /// Output parameters of a stored procedure are converted back to the type that the business
    /// object declares; a database null becomes the type's default, or null for a nullable type.
    /// </summary>
    [TestFixture]
    public class ROraParamConverterTests
    {
        /// <summary>
        /// Status is set along with the value because in the three-argument tests the value is null
        /// both times and only the status tells the expected results apart.
        /// </summary>
        private static OracleParameter Output(OracleDbType type, object value, OracleParameterStatus status)
        {
            OracleParameter parameter = new OracleParameter("p", type);
            parameter.Direction = ParameterDirection.Output;
            parameter.Value = value;
            parameter.Status = status;
            return parameter;
        }

        [Test]
        public void NullFetchedGivesDefaultOrNullForNullable()
        {
            OracleParameter parameter = Output(OracleDbType.Decimal, OracleDecimal.Null, OracleParameterStatus.NullFetched);

            // The same null parameter gives 0 for long and an empty string, not null, for string;
            // only the nullable long? gets null.
            Assert.AreEqual(0L, ROraParamConverter.ToObject(parameter, typeof(long)));
            Assert.AreEqual(string.Empty, ROraParamConverter.ToObject(parameter, typeof(string)));
            Assert.IsNull(ROraParamConverter.ToObject(parameter, typeof(long?)));
        }

        [Test]
        public void ValuesAreConvertedToTheDeclaredType()
        {
            Assert.AreEqual(42, ROraParamConverter.ToObject(Output(OracleDbType.Decimal, new OracleDecimal(42m), OracleParameterStatus.Success), typeof(int)));
            // A plain decimal, not an OracleDecimal, is also taken as the value; 7.5 comes back
            // unchanged as decimal?.
            Assert.AreEqual(7.5m, ROraParamConverter.ToObject(Output(OracleDbType.Decimal, 7.5m, OracleParameterStatus.Success), typeof(decimal?)));
            Assert.AreEqual("Иванов", ROraParamConverter.ToObject(Output(OracleDbType.Varchar2, new OracleString("Иванов"), OracleParameterStatus.Success), typeof(string)));
            Assert.AreEqual(new DateTime(2020, 3, 5), ROraParamConverter.ToObject(Output(OracleDbType.Date, new OracleDate(new DateTime(2020, 3, 5)), OracleParameterStatus.Success), typeof(DateTime)));
        }

        [Test]
        public void NumberRequestedAsBoolOrFloatIsConverted()
        {
            // An Oracle number 1 is expected back as true, and 2.5 as the float 2.5f.
            Assert.AreEqual(true, ROraParamConverter.ToObject(Output(OracleDbType.Decimal, new OracleDecimal(1m), OracleParameterStatus.Success), typeof(bool)));
            Assert.AreEqual(2.5f, ROraParamConverter.ToObject(Output(OracleDbType.Decimal, new OracleDecimal(2.5m), OracleParameterStatus.Success), typeof(float)));
        }

        [Test]
        public void GivenValueBecomesNullWhenTheParameterFetchedNull()
        {
            Assert.AreEqual(5m, ROraParamConverter.ToObject(Output(OracleDbType.Decimal, null, OracleParameterStatus.Success), typeof(decimal?), 5m));
            Assert.IsNull(ROraParamConverter.ToObject(Output(OracleDbType.Decimal, null, OracleParameterStatus.NullFetched), typeof(decimal?), 5m));
        }

        [Test]
        public void GivenValueOfAnotherNullableTypeIsKept()
        {
            // The given 7L matches the requested long? and comes back as it is while the status is
            // Success.
            Assert.AreEqual(7L, ROraParamConverter.ToObject(Output(OracleDbType.Int64, null, OracleParameterStatus.Success), typeof(long?), 7L));
            Assert.IsNull(ROraParamConverter.ToObject(Output(OracleDbType.Int64, null, OracleParameterStatus.NullFetched), typeof(long?), 7L));
        }
    }
}
