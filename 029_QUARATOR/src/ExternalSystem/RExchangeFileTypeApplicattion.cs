using System;
using System.Linq.Expressions;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// Класс для хранения применяемости виде обмена для определённых процессов обработки.
    /// </summary>
    public class RExchangeFileTypeApplicattion : RBaseObject
    {
        private bool isClearing;
        private bool isAuthorisation;
        private bool isPersonalization;
        private bool isIntrabank;
        private bool isConverter;
        
        /// <summary>
        /// Инициализация экземпляра класса <see cref="RExchangeFileTypeApplicattion"/>.
        /// </summary>
        /// <param name="format">Строка символов указывающая правила поменения вида обмена.</param>
        public RExchangeFileTypeApplicattion(string format)
        {
            // Each flag is set if its letter appears anywhere in format, in any order. The test is
            // case-sensitive: "ck" sets only IsClearing. A null format throws.
            this.IsClearing = (format.IndexOf("C") == -1) ? false : true;
            this.IsAuthorisation = (format.IndexOf("A") == -1) ? false : true;
            this.IsPersonalization = (format.IndexOf("P") == -1) ? false : true;
            this.IsIntrabank = (format.IndexOf("B") == -1) ? false : true;
            // Letters other than C, A, P, B and K are ignored.
            this.IsConverter = (format.IndexOf("K") == -1) ? false : true;
        }

        //Принадлежность к процессам!
        /// <summary>
        /// Использовать тип для клиринга.
        /// </summary>
        public bool IsClearing
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return isClearing;
            }
            private set
            {
                isClearing = value;
                RaisePropertyChanged(() => IsClearing);
            }
        }

        /// <summary>
        /// Использовать тип для авторизации.
        /// </summary>
        public bool IsAuthorisation
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return isAuthorisation;
            }
            private set
            {
                isAuthorisation = value;
                RaisePropertyChanged(() => IsAuthorisation);
            }
        }

        /// <summary>
        /// Использовать тип для персонализации.
        /// </summary>
        public bool IsPersonalization 
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return isPersonalization;
            }
            private set 
            {
                isPersonalization = value;
                RaisePropertyChanged(() => IsPersonalization);
            }
        }

        /// <summary>
        /// Использовать тип внутреннего процессинга.
        /// </summary>
        public bool IsIntrabank
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return isIntrabank;
            }
            private set
            {
                isIntrabank = value;
                RaisePropertyChanged(() => IsIntrabank);
            }
        }

        /// <summary>
        /// Использовать тип для обработки в конвертере.
        /// </summary>
        public bool IsConverter
        {
            get
            {
                this.CheckLoad();//загружает харакетрику объкта при необходимости
                return isConverter;
            }
            private set
            {
                isConverter = value;
                RaisePropertyChanged(() => IsConverter);
            }
        }
    }
}
