using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Переменные обмена файлами; тип отбирает стандартные переменные ("B"), без типа читаются все.
    /// </summary>
    [RReadCollection("FILE_SLUICE.GetY05_CRS")]
    public class RPostVariableCollection : RBaseObjectCollection<RPostVariable>
    {
        public RPostVariableCollection() { }

        public RPostVariableCollection(string variableType)
        {
            VariableType = variableType;
        }

        [RServiceProperty("p_sTYPE")]
        public string VariableType { get; private set; }
    }
}
