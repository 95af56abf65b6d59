#region

using System;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;

#endregion

namespace QUARATOR.Common
{
    /// <summary>
    ///     Описание ошибки
    /// </summary>
    public class RError : IError
    {
        /// <summary>
        /// Code and parameters are fixed at construction; equality and hashing rely on them never
        /// changing.
        /// </summary>
        private string m_sCode;
        private string m_sParams;
        private static RError userBreakError;
        private static RError userCancelError;
        private static RError backToPreviousPhaseError;

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RError" />
        /// </summary>
        /// <param name="sErrorCode">Ключ типовой ошибки из SYS_CONST_ERR_BL.ERRCODE</param>
        public RError(string sErrorCode)
            : this(sErrorCode, String.Empty)
        {
        }

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RError" />
        /// </summary>
        /// <param name="sErrorCode">Ключ типовой ошибки из SYS_CONST_ERR_BL.ERRCODE</param>
        /// <param name="sErrorParams">Строка с параметрами ошибки через разделитель «¦».</param>
        public RError(string sErrorCode, string sErrorParams)
        {
            m_sCode = sErrorCode;
            // A blank or null code becomes "TEXT", so Code is never null or whitespace afterwards.
            if (String.IsNullOrWhiteSpace(m_sCode)) m_sCode = "TEXT";
            m_sParams = sErrorParams;
        }

        /// <summary>
        /// Конструирует новый экземпляр <see cref="RError"/> на основе <see cref="Exception"/>
        /// </summary>
        /// <param name="ex">Исключение, по которому сформируется ошибка</param>
        public RError(Exception ex)
            :this("SYS_ERROR", string.Format("{0}\n{1}", ex.Message, ex.StackTrace))
        {            
        }

        /// <summary>
        /// Получает признак ошибки
        /// </summary>
        public virtual bool IsError
        {
            // Warnings override this to false; collections split errors from warnings by this
            // flag.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Получает признак предупреждения
        /// </summary>
        public virtual bool IsWarning
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///     Получает ключ типовой ошибки из SYS_CONST_ERR_BL.ERRCODE
        /// </summary>
        public string Code
        {
            get { return m_sCode; }
        }

        /// <summary>
        ///     Получает строку с параметрами ошибки через разделитель «¦».
        /// </summary>
        public string Parameters
        {
            get { return m_sParams; }
        }

        /// <summary>
        ///     Получает текст ошибки на текущем языке интерфейса
        /// </summary>
        public string Text
        {
            get { return GetText(); }
        }

        /// <summary>
        ///     Получает описание ошибки на текущем языке интерфейса
        /// </summary>
        public string Description
        {
            get { return GetDescription(); }
        }

        /// <summary>
        ///     Определяет, равны ли два экземпляра <see cref="IError" />
        /// </summary>
        /// <param name="obj">Текущий экземпляр</param>
        /// <returns>
        ///     <b>true</b> - если два экземпляра равны, иначе - <b>false</b>
        /// </returns>
        public override bool Equals(Object obj)
        {
            bool Result = true;
            if (obj == null || GetType() != obj.GetType())
                Result = false;
            if (Result)
            {
                RError error = (RError) obj;
                Result = (error.Code == Code);
                if (Result) Result = (error.Parameters == Parameters);
            }
            return Result;
        }

        /// <summary>
        /// Return the HashCode for this instance. 
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the code only, so errors that differ only in parameters share a hash yet stay
            // unequal.
            return Code.GetHashCode();
        }

        /// <summary>
        ///     Получает текст ошибки на текущем языке интерфейса
        /// </summary>
        private string GetText()
        {
            ITypicalErrorManager Manager = REnvironment.Current.SystemPreferences.TypicalErrorManager;
            return Manager.GetText(Code, Parameters);
        }

        /// <summary>
        ///     Получает описание ошибки на текущем языке интерфейса
        /// </summary>
        private string GetDescription()
        {
            ITypicalErrorManager Manager = REnvironment.Current.SystemPreferences.TypicalErrorManager;
            return Manager.GetDescription(Code, Parameters);
        }

        /// <summary>
        /// Преобразует текущую ошибку в строковый вид
        /// </summary>
        /// <returns>Строка, содержащая текст ошибки и параметры ошибки (если есть), разделенные двоеточием</returns>
        public override string ToString()
        {
            StringBuilder Result = new StringBuilder(Code);
            if (!String.IsNullOrEmpty(Parameters))
            {
                Result.Append(':');
                Result.Append(' ');
                Result.Append(Parameters);
            }
            return Result.ToString();
        }

        /// <summary>
        /// Получает ошибку-пустышку, возвращаемую в случае, когда операция была отменена пользователем
        /// </summary>
        public static IError USER_CANCEL
        {
            get
            {
                if (userCancelError == null)
                {
                    userCancelError = new RError("USER_CANCEL");
                }
                return userCancelError;
            }
        }

        /// <summary>
        /// Получает ошибку-пустышку, возвращаемую в случае, когда операция была остановлена пользователем
        /// </summary>
        public static IError USER_BREAK
        {
            get
            {
                if (userBreakError == null)
                {
                    userBreakError = new RError("USER_BREAK");
                }
                return userBreakError;
            }
        }

        /// <summary>
        /// Получает ошибку-пустышку, возвращаемую в случае, когда необходимо выполнить откат к предыдущей фазе
        /// </summary>
        public static IError BACK_TO_PREV_PHASE
        {
          get
          { 
            if (backToPreviousPhaseError == null)
            {
              backToPreviousPhaseError = new RError("BACK_TO_PREV_PHASE");
            }
            return backToPreviousPhaseError;
          }
        }

        /// <summary>
        /// Usefull when to add an TEXT error that belong to another assembly
        /// </summary>
        public static string TEXT { get { return "TEXT"; } }

        /// <summary>
        /// Код ошибки в параметрах деятельности
        /// </summary>
        public static string ERROR_PARAMS { get { return "ERROR_PARAMS"; } }

        /// <summary>
        /// Код системной ошибки
        /// </summary>
        public static string SYS_ERROR { get { return "SYS_ERROR"; } }
    }
}
