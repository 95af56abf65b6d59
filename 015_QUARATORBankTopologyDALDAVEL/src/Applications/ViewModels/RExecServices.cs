/*
 * Declares two parameter adapters for named service calls, each built on RExecServiceAdapter.
 * Every property carries an attribute giving the parameter's name, direction and database type.
 * GetKassesXmlList sends a subdivision tag, a state flag and a list mode, and receives an XML list
 * through its output property nRET. SaveKassesXmlList sends a single XML document and declares no
 * output.
 */
using System;
using System.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [RServiceName("DIVISION.GetKassesXmlList", AutoAddErrorParam = false)]
    public class GetKassesXmlList : RExecServiceAdapter
    {
        /// <summary>
        /// Arguments are stored as given, with no checks; a null tag or null numbers stay null in
        /// the input properties.
        /// </summary>
        public GetKassesXmlList(string psOWID, decimal? pnOWST, decimal? pnKMOD) : base()
        {
            sOWID = psOWID;

            nOWST = pnOWST;

            nKMOD = pnKMOD;
        }

        /// <summary>
        /// тег подразделения для выгрузки списка касс
        /// </summary>
        [RServiceProperty("sOWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
        public string sOWID { get; set; }

        /// <summary>
        /// признак состояний "кассы" в системе
        /// </summary>
        [RServiceProperty("nOWST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? nOWST { get; set; }

        /// <summary>
        /// код режима выдачи списка
        /// </summary>
        [RServiceProperty("nKMOD", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? nKMOD { get; set; }

        /// <summary>
        /// выходной XML
        /// </summary>
        [RServiceProperty("nRET", Direction = ParameterDirection.Output, OutDbType = DbParameterType.XML)]
        public string nRET { get; set; }
    }

    /// <summary>
    /// Unlike GetKassesXmlList, this call has only an input parameter, so there is no result
    /// property to read back after it runs.
    /// </summary>
    [RServiceName("DIVISION.SaveKassesXmlList", AutoAddErrorParam = false)]
    public class SaveKassesXmlList : RExecServiceAdapter
    {
        /// <summary>
        /// The XML text is passed through unchanged; nothing here parses or validates it.
        /// </summary>
        public SaveKassesXmlList(string nXmlList) : base()
        {
            XmlList = nXmlList;
        }

        /// <summary>
        /// входной XML
        /// </summary>
        [RServiceProperty("XmlList", Direction = ParameterDirection.Input, OutDbType = DbParameterType.XML)]
        public string XmlList { get; set; }
    }

}
