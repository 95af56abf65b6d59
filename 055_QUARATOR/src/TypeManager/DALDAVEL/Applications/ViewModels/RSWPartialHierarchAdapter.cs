/*
 * Describes a collection read through the stored procedure named in its RReadCollection attribute,
 * with two input parameters supplied by the constructor. FlagParamSearch maps to p_flag and is
 * sent as INTEGER although it is held as a decimal. ParamSearch maps to p_n13param, a string of up
 * to 250 characters.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.Common.Component.Security;



namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Адаптер для чтения объектной иерархии 
    /// </summary>

    [RReadCollection("LEGAL.GetUCKEAHierarchy", Method = RReadMethod.StoredProcedure)]
    public class RSWPartialHierarchAdapter : RBaseCollectionServiceAdapter
    {

        private decimal m_flag;
        private string m_paramSearch;


        /// <summary>
        /// Both values can still be changed through the properties before the read.
        /// </summary>
        public RSWPartialHierarchAdapter (decimal flag, string param)
        {
            m_flag = flag;
            m_paramSearch = param;
        }

        [RServiceProperty("p_flag", OutDbType = DbParameterType.INTEGER, Direction = ParameterDirection.Input)]
        public decimal FlagParamSearch
        {
            get { return m_flag; }
            set { m_flag = value; }
        }

        [RServiceProperty("p_n13param", OutDbType = DbParameterType.STRING, Size = 250, Direction = ParameterDirection.Input)]
        public string ParamSearch
        {
            get { return m_paramSearch; }
            set { m_paramSearch = value; }
        }
    }
}
