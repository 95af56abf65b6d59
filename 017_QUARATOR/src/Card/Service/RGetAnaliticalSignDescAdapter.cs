using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    /// <summary>
    /// Сервис получения описания аналитического признака (мошеннические признаки).
    /// </summary>
    [RServiceName("SERV.GET_T90AVDS", 
        AutoAddErrorParam = false,
        ThisOnly = true)]
    internal class RGetAnaliticalSignDescAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Parameters are bound by the names "FHTP", "ACOD" and "AVAL", so renaming the properties
        /// is harmless but changing these names breaks the call.
        /// </summary>
        public RGetAnaliticalSignDescAdapter(int pFHTP, string pACOD, string pAVAL)
        {
            // The document type, sign code and sign value together select the description of one
            // fraud-related analytical sign value.
            this.DocTypeId = pFHTP;
            this.AnaliticalSignId = pACOD;
            // The description comes back as the function's return value, limited to 254
            // characters, and is read from AnaliticalSignValueDesc after the call.
            this.AnaliticalSignValue = pAVAL;
        }

        /// <summary>
        /// Ид. типа документа.
        /// </summary>
        [RServiceProperty("FHTP")]
        public int DocTypeId { get; set; }

        /// <summary>
        /// Ид. аналитического признака.
        /// </summary>
        [RServiceProperty("ACOD")]
        public string AnaliticalSignId { get; set; }

        /// <summary>
        /// Значение аналитического признака.
        /// </summary>
        [RServiceProperty("AVAL")]
        public string AnaliticalSignValue { get; set; }

        /// <summary>
        /// Описание значения аналитического признака.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.VarChar, Size = 254)]
        public string AnaliticalSignValueDesc { get; set; }
    }
}
