using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Setting of a DBF load type: the load scripts, each naming the mask of the file it loads
    /// (with a "#DIR#" placeholder for the load directory), in the order the files are loaded.
    /// </summary>
    public class RDbfLoaderSetting
    {
        private RDbfLoadScriptCollection loadScripts;

        public RDbfLoaderSetting(decimal loadType)
        {
            LoadType = loadType;
        }

        /// <summary>
        /// Вид загрузки
        /// </summary>
        public decimal LoadType { get; private set; }

        /// <summary>
        /// Скрипты загрузки, читаются при первом обращении
        /// </summary>
        public RDbfLoadScriptCollection LoadScripts
        {
            get
            {
                if (loadScripts == null)
                {
                    loadScripts = new RDbfLoadScriptCollection(LoadType);
                    loadScripts.Load();
                }
                return loadScripts;
            }
        }
    }

    /// <summary>
    /// Скрипты загрузки вида загрузки DBF
    /// </summary>
    [RReadCollection("DBF_LOADER.GetLoadScripts", AutoAddErrorParam = false)]
    public class RDbfLoadScriptCollection : RBaseObjectCollection<RDbfLoadScript>
    {
        public RDbfLoadScriptCollection(decimal loadType)
        {
            LoadType = loadType;
        }

        [RServiceProperty("p_nLDTP")]
        public decimal LoadType { get; private set; }
    }

    /// <summary>
    /// Скрипт загрузки одного файла
    /// </summary>
    public class RDbfLoadScript : RBaseObject
    {
        private string fileName;

        /// <summary>
        /// Маска имени загружаемого файла
        /// </summary>
        [RSavedProperty("FILENAME", "p_sFILENAME")]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
    }
}
