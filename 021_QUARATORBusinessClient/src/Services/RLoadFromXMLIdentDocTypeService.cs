using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Класс для сохранения документа вида удостоверения из xml
    /// </summary>
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RServiceName("IDENTDOC.DocumentType_SaveFromClobXML", AutoAddErrorParam = false)]
    internal class RLoadFromXMLIdentDocTypeService : RExecServiceAdapter 
    {
        /// <summary>
        /// Конструктор для сохранения xml-документа
        /// </summary>
        /// <param name="clobContent">Тело xml-документа</param>
        public RLoadFromXMLIdentDocTypeService(string clobContent)
        {
            // The whole XML of the node is sent as a single CLOB parameter; the procedure parses
            // it.
            ClobContent = clobContent;
        }

        /// <summary>
        /// Тело документа
        /// </summary>
        [RServiceProperty("p_sCLOB")]
        public string ClobContent { get; set; }

        /// <summary>
        /// Сохраненный по внешнему источнику документ вида удостоверения
        /// </summary>
        [RServiceProperty("p_nDCTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal DCTP { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Error { get; set; }

        /// <summary>
        /// Параметанизированное сообщение об ошибке
        /// </summary>
        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
