using System;
using System.Text;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс описывающий каталоги файлов обмена для каждого участника
    /// </summary>
    [RLoadProcedure("DUMMY", AutoAddErrorParam = false)]
    public class RExchangeFileMemberPathSetting : RBaseObject
    {
        private String path;
        private String fltp;
        private String wdir;
        private decimal? p100;
        private decimal? eftp;
        private String keyIndex;

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileMemberPathSetting"/>.
        /// </summary>
        public RExchangeFileMemberPathSetting()
        {
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileMemberPathSetting"/>.
        /// </summary>
        /// <param name="wdir">Рабочий каталог.</param>
        /// <param name="p100">Участник.</param>
        /// <param name="eftp">Формат файлов обработки.</param>
        /// <param name="fltp">Тип файла.</param>
        public RExchangeFileMemberPathSetting(String wdir, decimal? p100, decimal? eftp, String fltp)
            : base(true)
        {
            // Sets the four fields that make up KeyIndex; the key is computed on first read.
            this.Wdir = wdir;
            this.P100 = p100;
            this.Eftp = eftp;
            this.Fltp = fltp;
        }

        /// <summary>
        /// Каталог высылки файлов для участника.
        /// </summary>
        [RSavedProperty("PATH")]
        public String Path
        {
            get
            {
                CheckLoad();//загружает харакетрику объкта при необходимости
                if (String.IsNullOrEmpty(path))
                {
                    path = String.Empty;
                }
                return path;
            }
            set 
            {
                path = value;
                NotifyPropertyChanged(() => Path);
            }
        }

        /// <summary>
        /// Тип файла обмена.
        /// </summary>
        [RSavedProperty("FLTP")]
        public String Fltp
        {
            get
            {
                CheckLoad();//загружает харакетрику объкта при необходимости
                if (String.IsNullOrEmpty(fltp))
                {
                    fltp = String.Empty;
                }
                return fltp; 
            }
            set 
            {
                fltp = value;
                NotifyPropertyChanged(() => Fltp);
            }
        }

        /// <summary>
        /// Рабочий подкаталог для обработки и приёма файлов обмена.
        /// </summary>
        [RSavedProperty("WDIR")]
        public String Wdir
        {
            get
            {
                CheckLoad();//загружает харакетрику объкта при необходимости
                if (String.IsNullOrEmpty(wdir))
                {
                    wdir = String.Empty;
                }
                return wdir; 
            }
            set
            {
                wdir = value;
                NotifyPropertyChanged(() => Wdir);
            }
        }

        /// <summary>
        /// Участник - отправитель или получатель.
        /// </summary>
        [RSavedProperty("P100")]
        public decimal? P100
        {
            get
            {
                CheckLoad();//загружает харакетрику объкта при необходимости
                return p100;
            }
            set 
            {
                p100 = value;
                NotifyPropertyChanged(() => P100);
            }
        }

        /// <summary>
        /// Формат обрабатываемых файлов обмена.
        /// </summary>
        [RSavedProperty("EFTP")]
        public decimal? Eftp
        {
            get
            {
                CheckLoad();
                return eftp;
            }
            set 
            {
                eftp = value;
                NotifyPropertyChanged(() => Eftp);
            }
        }

        /// <summary>
        /// Ключ коллекции.
        /// </summary>
        public String KeyIndex
        {
            get
            {
                CheckLoad();
                // Computed once and cached; changing Wdir, P100, Eftp or Fltp afterwards does not
                // update the key.
                if (String.IsNullOrEmpty(keyIndex))
                {
                    keyIndex = RExchangeFileMemberPathSetting.GetKeyIndex(Wdir,
                            P100,
                            Eftp,
                            Fltp);
                }
                return keyIndex;
            }
        }

        /// <summary>
        /// Ключ коллекции.
        /// </summary>
        /// <param name="wdir">Каталог обработки.</param>
        /// <param name="p100">Участник.</param>
        /// <param name="eftp">Формат обрабатываемых файлов.</param>
        /// <param name="fltp">Тип файла обмена.</param>
        /// <returns>Ключ коллекции.</returns>
        public static String GetKeyIndex(String wdir, decimal? p100, decimal? eftp, String fltp)
        {
            //Символ разделителя реквизитов в ключах
            char separator = '\u0001';
            //Символ-заместитель для пустого значения
            String emptySubstitute = Convert.ToString('\u0002');
            StringBuilder resultBuf = new StringBuilder();

            resultBuf.Append((!String.IsNullOrEmpty(wdir)) ? wdir : emptySubstitute);
            resultBuf.Append(separator);
            // The fractional part is dropped, so members 5 and 5.7 give the same key part "5".
            resultBuf.Append(p100.HasValue ? ((long)p100.Value).ToString() : emptySubstitute);
            resultBuf.Append(separator);
            // Unlike p100, this is not truncated, so the decimal's own formatting (scale and
            // culture) must match the value used for the lookup.
            resultBuf.Append(eftp.HasValue ? eftp.ToString() : emptySubstitute);
            resultBuf.Append(separator);
            resultBuf.Append((!String.IsNullOrEmpty(fltp)) ? fltp : emptySubstitute);

            return resultBuf.ToString();
        }
    }
}
