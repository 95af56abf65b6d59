/*
 * Describes the call that loads a tune object: POBID is passed in and every other property
 * receives an output parameter of the named service. RTuneObject names this adapter as its load
 * procedure, and the first names in its saved-property attributes match these property names.
 */
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Business
{    
    [RServiceName("TUNE_OBJECTS.GetTune", AutoAddErrorParam = false)]
    public class TuneLoadAdapter : RBaseExecServiceAdapter
    {
        public TuneLoadAdapter() : base() { }

        [RServiceProperty("POBID", LoadDirection = System.Data.ParameterDirection.Input)]
        public decimal POBID { get; set; }
        [RServiceProperty("PSTAT", LoadDirection = System.Data.ParameterDirection.Output)]
        public int P15STAT { get; set; }
        [RServiceProperty("PFLAG", LoadDirection = System.Data.ParameterDirection.Output)]
        public int P15FLAG { get; set; }
        /// <summary>
        /// ANID, ANTP and RETT are non-nullable here, while MAXR and MINR are nullable like their
        /// counterparts on the object.
        /// </summary>
        [RServiceProperty("PANID", LoadDirection = System.Data.ParameterDirection.Output)]
        public decimal P15ANID { get; set; }
        [RServiceProperty("PANTP", LoadDirection = System.Data.ParameterDirection.Output)]
        public decimal P15ANTP { get; set; }
        [RServiceProperty("PMAXR", LoadDirection = System.Data.ParameterDirection.Output)]
        public decimal? P15MAXR { get; set; }
        [RServiceProperty("PMINR", LoadDirection = System.Data.ParameterDirection.Output)]
        public decimal? P15MINR { get; set; }
        [RServiceProperty("PRETT", LoadDirection = System.Data.ParameterDirection.Output)]
        public decimal P15RETT { get; set; }
        /// <summary>
        /// The two NClob outputs carry the large text fields, matching the NClob load type declared
        /// on BLOK and TXML.
        /// </summary>
        [RServiceProperty("PTXML", DbParameterType.NClob, LoadDirection = System.Data.ParameterDirection.Output)]
        public string P15TXML { get; set; }
        [RServiceProperty("PBLOK", DbParameterType.NClob, LoadDirection = System.Data.ParameterDirection.Output)]
        public string P15BLOK { get; set; }
        [RServiceProperty("PNAME", LoadDirection = System.Data.ParameterDirection.Output)]
        public string P15NAME { get; set; }
        [RServiceProperty("PCOMM", LoadDirection = System.Data.ParameterDirection.Output)]
        public string P15COMM { get; set; }
    }
}
