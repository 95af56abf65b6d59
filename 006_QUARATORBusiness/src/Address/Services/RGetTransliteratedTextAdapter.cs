/*
 * Sends the text in TextRus to REGISTR.TRANSLITER as p_sRus and receives the result through the
 * output parameter p_sEng into TextEng.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Address.Services
{
    [RServiceName("REGISTR.TRANSLITER", AutoAddErrorParam = false)]
    public class RGetTransliteratedTextAdapter : RExecServiceAdapter
    {
        private string m_TextRus;
        private string m_TextEng;


        public RGetTransliteratedTextAdapter(string txtRus)
        {
            this.m_TextRus = txtRus;
            // TextEng starts as an empty string, not null, until the call fills it.
            this.m_TextEng = "";
        }

        /// <summary>
        /// Without an argument, the input text is an empty string.
        /// </summary>
        public RGetTransliteratedTextAdapter() : this("") { }

        [RServiceProperty("p_sRus")]
        public string TextRus
        {
            get { return m_TextRus; }
            set { m_TextRus = value; }
        }

        [RServiceProperty("p_sEng", OutDbType = DbParameterType.NVarChar, Direction = ParameterDirection.Output, Size = 2000)]
        public string TextEng
        {
            get { return m_TextEng; }
            set { m_TextEng = value; }
        }
    }
}
