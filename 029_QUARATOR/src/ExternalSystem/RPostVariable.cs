using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Переменная обмена файлами: код, под которым значение стоит в строке настроек шлюза, и её наименование.
    /// </summary>
    [RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
    [RLoadProcedure("FILE_SLUICE.GetY05_CRS", AutoAddErrorParam = false)]
    [RSavedProcedure("DUMMY")]
    public class RPostVariable : RBaseObject
    {
        string _Code;
        string _Name;

        public RPostVariable() { }

        /// <summary>
        /// Код переменной
        /// </summary>
        [RSavedProperty("y05code")]
        public string Code
        {
            get
            {
                CheckLoad();
                return _Code;
            }
            set
            {
                _Code = value;
                RaisePropertyChanged<string>(() => Code);
            }
        }

        /// <summary>
        /// Наименование переменной
        /// </summary>
        [RSavedProperty("y05name")]
        public string Name
        {
            get
            {
                CheckLoad();
                return _Name;
            }
            set
            {
                _Name = value;
                RaisePropertyChanged<string>(() => Name);
            }
        }

        /// <summary>
        /// Переменная с кодом, которого нет ни среди стандартных, ни среди переменных обмена
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// Переменная для неизвестного кода: сохраняет код, чтобы строка настроек собиралась обратно без потерь
        /// </summary>
        public static RPostVariable GetErrorVariable(string code)
        {
            RPostVariable result = new RPostVariable(true);
            result._Code = code;
            result._Name = code;
            result.IsError = true;
            return result;
        }

        RPostVariable(bool isNew) : base(isNew) { }
    }
}
