using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Описание типа констант T81: the names shown for its numeric key, string key, long and short
    /// description columns. A name "$HIDE" hides the column, an empty name keeps the column's own
    /// caption. Loaded by the constant type, which is its ID.
    /// </summary>
    [RLoadProcedure("TYPE_MANAGER.GetConfigurationParameter", ThisOnly = true)]
    [RSavedClassProperty("p_nCTYP", "", "ID", LoadOraType = DbParameterType.dbtNumber, LoadDirection = ParameterDirection.Input)]
    public class ConfigurationParameter : RObject
    {
        private string m_NameNumberKey;
        private string m_NameStringKey;
        private string m_NameLongDescription;
        private string m_NameSmallDescription;

        public ConfigurationParameter()
        {
        }

        public ConfigurationParameter(decimal id)
            : base(id)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_NameNumberKey = string.Empty;
            m_NameStringKey = string.Empty;
            m_NameLongDescription = string.Empty;
            m_NameSmallDescription = string.Empty;
            SetTypeID(RObjectStandardTypes.ConfigurationParameter);
        }

        [RSavedProperty("NAMECNMK")]
        public string NameNumberKey
        {
            get { CheckLoad(); return m_NameNumberKey; }
            set { m_NameNumberKey = value; }
        }

        [RSavedProperty("NAMECSTK")]
        public string NameStringKey
        {
            get { CheckLoad(); return m_NameStringKey; }
            set { m_NameStringKey = value; }
        }

        [RSavedProperty("NAMECLDS")]
        public string NameLongDescription
        {
            get { CheckLoad(); return m_NameLongDescription; }
            set { m_NameLongDescription = value; }
        }

        [RSavedProperty("NAMECSDS")]
        public string NameSmallDescription
        {
            get { CheckLoad(); return m_NameSmallDescription; }
            set { m_NameSmallDescription = value; }
        }
    }
}
