/*
 * Describes how one pair of functionality type and error code is reported: a standard level and
 * message, an optional user-set level and message, and a comment. The type and code are bound as
 * input parameters of the load named in the class attribute. The private decimal properties
 * convert the enums to and from the saved columns. ErrorLevel and Message prefer the user values
 * over the standard ones, and GetErrorMessage fills caller parameters into the chosen message.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using System.Text;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Класс - УВЕДОМЛЕНИЕ о событии системы. 
    /// </summary>
	[RDeleteProcedure("DUMMY")]
    [RSavedProcedure("DUMMY", CallLoad = false)]
									[RLoadProcedure("ERROR.ErrorLevel_GetCRS", AutoAddErrorParam = false)]								public class RFunctionalityErrorLevel : RBaseObject
	{

		private RFunctionalityTypes functionalityType;

		private string code;

		private RFunctionalityErrorLevels standardErrorLevel;

		private RFunctionalityUserErrorLevels userErrorLevel;

		private string standardMessage;

		private string userMessage;

		private string comment;

		public RFunctionalityErrorLevel()
		{
		}

		/// <summary>
		/// Sets the key through the property setters, so each one raises a change notification.
		/// RFunctionalityErrorLevelCollectionPull.Get calls Load right after this constructor.
		/// </summary>
		public RFunctionalityErrorLevel(RFunctionalityTypes functionalityType, string code)
		{
            this.FunctionalityType = functionalityType;
            this.Code = code;
		}

		/// <summary>
		/// Тип функциональности
		/// </summary>
		public RFunctionalityTypes FunctionalityType
		{
			get
			{
				// Every data getter calls CheckLoad before it reads its field, while the setters
				// write the field without calling it.
				this.CheckLoad();
				return this.functionalityType;
			}
			set
			{
				this.functionalityType = value;
				this.RaisePropertyChanged(() => this.FunctionalityType);
			}
		}
							/// <summary>
							/// Decimal view of the enum, so the attribute can bind it as the input
							/// p_nFUNC. The setter goes through FunctionalityType, so it raises the
							/// change event too.
							/// </summary>
							[RSavedProperty("p_nFUNC", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]		private decimal FunctionalityTypeID
		{
			get { return (decimal)this.FunctionalityType; }
			set
			{
				this.FunctionalityType = (RFunctionalityTypes)value;
			}
		}
		/// <summary>
		/// Код 
		/// </summary>
								[RSavedProperty("p_sERRC", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Character)]		public string Code
		{
			get
			{
				this.CheckLoad();
				// A null or empty code is stored back as empty, so the getter never returns null
				// and RFunctionalityErrorLevelCollection.Find can call Code.Equals without a null
				// check.
				if (string.IsNullOrEmpty(this.code))
				{
					this.code = string.Empty;
				}
				return this.code;
			}
			set
			{
				this.code = value;
				this.RaisePropertyChanged(() => this.Code);
			}
		}

		/// <summary>
		/// Стандартный уровень
		/// </summary>
		public RFunctionalityErrorLevels StandardErrorLevel
		{
			get
			{
				this.CheckLoad();
				return this.standardErrorLevel;
			}
			set
			{
				this.standardErrorLevel = value;
				this.RaisePropertyChanged(() => this.StandardErrorLevel);
			}
		}
							/// <summary>
							/// The getter always yields a value and never null. On reading, a null
							/// column becomes the enum value 0.
							/// </summary>
							[RSavedProperty("T17ORLV")]		private decimal? StandardErrorLevelID
		{
			get 
			{
				return ((decimal)this.StandardErrorLevel); 
			}
			set { this.StandardErrorLevel = (RFunctionalityErrorLevels)(value ?? 0); }
		}
		
		/// <summary>
		/// Уровень заданный пользователем
		/// </summary>
		public RFunctionalityUserErrorLevels UserErrorLevel
		{
			get
			{
				this.CheckLoad();
				return this.userErrorLevel;
			}
			set
			{
				this.userErrorLevel = value;
				this.RaisePropertyChanged(() => this.UserErrorLevel);
			}
		}
							/// <summary>
							/// Empty is saved as null, and a null column is read back as the enum
							/// value 10. For example, a null column means the setter gets null,
							/// which sets UserErrorLevel to (RFunctionalityUserErrorLevels)10.
							/// </summary>
							[RSavedProperty("T17URLV")]		private decimal? UserErrorLevelID
		{
			get {
                if (this.UserErrorLevel == RFunctionalityUserErrorLevels.Empty)
                {
                    return null;
                }
                return (decimal)this.UserErrorLevel; 
            }
			set { 
                this.UserErrorLevel = (RFunctionalityUserErrorLevels)(value ?? 10); //NULL значение запись
            }
		}
		
		
		/// <summary>
		/// Стандартное сообщение
		/// </summary>
							[RSavedProperty("T17MESS")]		public string StandardMessage
		{
			get
			{
				this.CheckLoad();
				if (string.IsNullOrEmpty(this.standardMessage))
				{
					this.standardMessage = string.Empty;
				}
				return this.standardMessage;
			}
			set
			{
				this.standardMessage = value;
				this.RaisePropertyChanged(() => this.StandardMessage);
			}
		}

		/// <summary>
		/// Пользовательское сообщение
		/// </summary>
							[RSavedProperty("T17UMES")]		public string UserMessage
		{
			get
			{
				this.CheckLoad();
				if (string.IsNullOrEmpty(this.userMessage))
				{
					this.userMessage = string.Empty;
				}
				return this.userMessage;
			}
			set
			{
				this.userMessage = value;
				this.RaisePropertyChanged(() => this.UserMessage);
			}
		}

		/// <summary>
		/// Комментарии
		/// </summary>
							[RSavedProperty("T17COMM")]		public string Comment
		{
			get
			{
				this.CheckLoad();
				if (string.IsNullOrEmpty(this.comment))
				{
					this.comment = string.Empty;
				}
				return this.comment;
			}
			set
			{
				this.comment = value;
				this.RaisePropertyChanged(() => this.Comment);
			}
		}

		/// <summary>
		/// Итоговый Уровень ypoвeнь (RFunctionalityErrorLevels)
		/// </summary>
		public RFunctionalityErrorLevels ErrorLevel
		{
			get
			{
				// A user level other than Empty wins. It is cast to the standard enum through
				// decimal, so members match by number: a user value 3 gives the standard member
				// with value 3.
				if (this.UserErrorLevel == RFunctionalityUserErrorLevels.Empty)
				{
					return this.StandardErrorLevel;
				}
				else
				{
					return (RFunctionalityErrorLevels)(decimal)this.UserErrorLevel;
				}
			}
		}

		/// <summary>
		/// Итоговое соoбщениe (комментарии)
		/// </summary>
		public string Message
		{
			get
			{
				// An empty user message falls back to the standard one. Both getters turn null
				// into empty, so the result is never null.
				if (string.IsNullOrEmpty(this.UserMessage))
				{
					return this.StandardMessage;
				}
				return this.UserMessage;
			}
		}


        /// <summary>
        /// Получить полное текстовое сообщение об ошибке
        /// </summary>
        /// <param name="parameters">Параметры ошибки</param>
        /// <returns></returns>
        public string GetErrorMessage(string parameters = null)
        {
            string errorMessage = this.Message;

            if (!string.IsNullOrEmpty(parameters))
            {
                // Placeholders are numbered from 1. The message "File ^1 in ^2" with parameters
                // "a.txt^C:" splits them into [a.txt, C:] and gives "File a.txt in C:". Null or
                // empty parameters return the message unchanged.
                string[] paramCollection = parameters.Split('^');
                for (int i = 0; i < paramCollection.Length; i++)
                {
                    errorMessage = errorMessage.Replace("^" + (i+1), paramCollection[i]);
                }
                // If no numbered placeholder changed the text, each '^' is used as a slot in
                // order. The message is cut at every '^', and each piece, including the last, is
                // followed by the parameter of the same index, or by '^' once the parameters run
                // out.
                if (errorMessage.Equals(this.Message))
                {
                    StringBuilder sb = new StringBuilder();
                    string[] messageParts = errorMessage.Split('^');
                    for (int i = 0; i < messageParts.Length; i++)
                    {
                        sb.Append(messageParts[i] + (i < paramCollection.Length ? paramCollection[i] : "^"));
                    }
                    errorMessage = sb.ToString();
                }
            }

            return errorMessage;

        }

	}
}
