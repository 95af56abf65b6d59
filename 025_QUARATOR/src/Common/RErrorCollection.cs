#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Common
{
    /// <summary>
    ///     Представляет набор(коллекцию) объектов класса <see cref="IError" />
    /// </summary>
    public class RErrorCollection : HashSet<IError>, IErrorCollection, ICollectionViewFactory
    {
        /// <summary>
        /// Класс для сравнения RError элементов коллекции
        /// </summary>
        private class RErrorEqualityComparer : IEqualityComparer<IError>
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object to compare.</param>
            /// <param name="y">The second object to compare.</param>
            /// <returns>true if the specified objects are equal; otherwise, false.</returns>
            public bool Equals(IError x, IError y)
            {
                bool Result = false;
                if ((x != null) && (y != null))
                {
                    // Code and parameters compare case-insensitively, and an error never equals a
                    // warning with the same code.
                    Result = ((String.Compare(x.Code, y.Code, true) == 0) &&
                              (String.Compare(x.Parameters, y.Parameters, true) == 0) &&
                              (x.IsError == y.IsError));
                }
                return (Result);
            }

            /// <summary>
            /// Returns a hash code for the specified object.
            /// </summary>
            /// <param name="obj">The Object for which a hash code is to be returned.</param>
            /// <returns>A hash code for the specified object.</returns>
            public int GetHashCode(IError obj)
            {
                // The hash joins code and parameters as they are; differing case gives different
                // hashes, so case-insensitive equality only holds when the hashes also match.
                StringBuilder Hash = new StringBuilder();
                if (obj != null)
                {
                    if (obj.Code != null)
                    {
                        Hash.Append(obj.Code);
                    }
                    if (obj.Parameters != null)
                    {
                        Hash.Append(obj.Parameters);
                    }
                }
                // Hash for string is already random. No need to recalculate.
                return (Hash.ToString().GetHashCode());
            }
        }

        /// <summary>
        /// Объект для сравнения RError элементов
        /// </summary>
        private static RErrorEqualityComparer g_ErrorEqualityComparer;

        /// <summary>
        /// Получает объект для сравнения RError элементов
        /// </summary>
        private static IEqualityComparer<IError> ErrorEqualityComparer
        {
            get
            {
                if (g_ErrorEqualityComparer == null)
                {
                    g_ErrorEqualityComparer = new RErrorEqualityComparer();
                }
                return g_ErrorEqualityComparer;
            }
        }

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RErrorCollection" />
        /// </summary>
        /// <param name="error">Добавляемая ошибка</param>
        public RErrorCollection(IError error)
            : this()
        {
            base.Add(error);
        }

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RErrorCollection" />
        /// </summary>
        public RErrorCollection()
            : base(ErrorEqualityComparer)
        {
        }

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RErrorCollection" />
        /// </summary>
        /// <param name="ex">Ошибка</param>
        public RErrorCollection(Exception ex)
            : this()
        {
            // Walks the whole inner-exception chain. RGeneralException contributes its own errors;
            // any other exception becomes SYS_ERROR.
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            Exception Temp = ex;
            while (Temp != null)
            {
                RGeneralException Error = Temp as RGeneralException;
                if (Error != null)
                {
                    AddRange(Error.ErrorCollection);
                }
                else
                {
                    base.Add(new RError("SYS_ERROR", string.Format("{0}\n{1}", Temp.Message, Temp.StackTrace)));
                }
                Temp = Temp.InnerException;
            }
        }

        /// <summary>
        ///     Конструирует новый экземпляр <see cref="RErrorCollection" />
        /// </summary>
        /// <param name="sErrors">перечень ошибок</param>
        /// <param name="sErrorParams">перечень параметров ошибок</param>
        public RErrorCollection(string sErrors, string sErrorParams)
            : this()
        {
            // Null inputs count as empty; an empty error list adds nothing.
            string sErrorsTemp = (sErrors ?? string.Empty);
            string sErrorParamsTemp = (sErrorParams ?? string.Empty);
            if (sErrorsTemp.Length > 0)
            {
                // Codes and parameters are matched by position. When parameters run short, the
                // later errors get null.
                string[] Errors = sErrorsTemp.Split('¦');
                string[] ErrorParams = sErrorParamsTemp.Split('¦');
                for (int i = 0; i < Errors.Length; i++)
                {
                    string ErrorParamsElem = null;
                    if (i < ErrorParams.Length)
                    {
                        ErrorParamsElem = ErrorParams[i];
                    }
                    // A leading "!" or "#" marks a warning, and the marker is removed. Example:
                    // "!ABC" gives a warning with code "ABC".
                    if (Errors[i].StartsWith("!") || Errors[i].StartsWith("#"))
                    {
                        base.Add(new RWarning(Errors[i].Remove(0, 1), ErrorParamsElem));
                    }
                    else if (Errors[i].StartsWith("WARN0", StringComparison.InvariantCultureIgnoreCase))
                    {
                        base.Add(new RWARN0Warning());
                    }
                    else
                    {
                        base.Add(new RError(Errors[i], ErrorParamsElem));
                    }
                }
            }
        }

        /// <summary>
        /// Добавляет набор ошибок <see cref="IErrorCollection"/>
        /// </summary>
        /// <param name="collection">Коллекция ошибок, которые необходимо добавить</param>
        public void AddRange(IEnumerable<IError> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            foreach (IError error in collection)
            {
                base.Add(error);
            }
        }

		/// <summary>
		/// Убирает из коллекции ошибок всех предупреждения
		/// </summary>
		public void RemoveWarnings()
		{
			// Warnings are gathered first and removed afterwards, because a HashSet cannot be
			// changed while it is being enumerated.
			List<IError> forRemove = new List<IError>();
			foreach (IError error in this)
			{
				if (error.IsWarning)
				{
					forRemove.Add(error);
				}
			}
			foreach (IError error in forRemove)
			{
				base.Remove(error);
			}
		}

		/// <summary>
		/// Создает представление коллекции ошибок в виде WPF коллекции ICollectionView. При этом само представление коллекции содержит в себе элементы исходной коллекции ошибок.
		/// </summary>
		public ICollectionView CreateView()
		{
			// The view wraps a copy, so later changes to this collection do not show in it.
			return new QUARATOR.Collection.RListCollectionView(new List<IError>(this));
		}

      /// <summary>
        /// получает строковый перечень ошибок
        /// </summary>
        public string Errors
        {
            // USER_CANCEL is left out while other codes exist and is returned alone only if
            // nothing else is present. Example: {A, USER_CANCEL, B} gives "A¦B".
            get
            {
                bool bNotFirst = false;
                bool bCancel = false;
                StringBuilder Result = new StringBuilder();
                foreach (IError error in this)
                {
                    if (error.Code == RError.USER_CANCEL.Code)
                        bCancel = true;
                    else
                    {
                        if (bNotFirst)
                            Result.Append("¦");
                        Result.Append(error.Code);
                        bNotFirst = true;
                    }
                }
                if (bCancel && (Result.Length == 0))
                    Result.Append(RError.USER_CANCEL.Code);
                return Result.ToString();
            }
        }

        /// <summary>
        /// получает строковый перечень параметров ошибок
        /// </summary>
        public string ErrorParams
        {
            // Skips cancel entries in the same way as Errors, so the positions stay aligned with
            // it.
            get
            {
                bool bNotFirst = false;
                bool bCancel = false;
                StringBuilder Result = new StringBuilder();
                foreach (IError error in this)
                {
                    if (error.Code == RError.USER_CANCEL.Code)
                        bCancel = true;
                    else
                    {
                        if (bNotFirst)
                            Result.Append("¦");
                        Result.Append(error.Parameters);
                        bNotFirst = true;
                    }
                }
                if (bCancel && (Result.Length == 0))
                    Result.Append(string.Empty);
                return Result.ToString();
            }
        }

        /// <summary>
        /// определяет, содержит ли коллекция только предупреждения
        /// </summary>
        public bool ContainsOnlyWarnings
        {
            // An empty collection counts as only warnings.
            get
            {
                bool bOnlyWarnings = true;
                foreach (IError error in this)
                {
                    if (error.IsError)
                    {
                        bOnlyWarnings = false;
                        break;
                    }
                }
                return bOnlyWarnings;
            }
        }

        /// <summary>
        /// получает новую коллекцию, содержащую только ошибки (без предупреждений)
        /// </summary>
        public IErrorCollection GetOnlyErrorsCollection
        {
            get
            {
                RErrorCollection Result = new RErrorCollection();
                foreach (IError error in this)
                {
                    if (error.IsError)
                    {
                        Result.Add(error);
                    }
                }
                return Result;
            }
        }

        /// <summary>
        /// определяет, содержит ли коллекция что-либо
        /// </summary>
        public bool IsEmpty
        {
            get { return (Count == 0); }
        }

        /// <summary>
        /// Добавляет в коллекцию исключение <see cref="Exception"/>
        /// </summary>
        /// <param name="ex">Исключение, которое необходимо добавить</param>
        public void Add(Exception ex)
        {
            // The exception is expanded through its inner chain before it is added.
            AddRange(new RErrorCollection(ex));
        }

        /// <summary>
        /// Преобразует текущую коллекцию ошибок в строковый вид
        /// </summary>
        /// <returns>Строка, содержащая таблицу с ошибками, где каждый элемент таблицы содержит текст ошибки и параметры ошибки (если есть)</returns>
        public override string ToString()
        {
            StringBuilder Result = new StringBuilder();
            if (!IsEmpty)
            {
                foreach (IError error in this)
                {
                    if (Result.Length > 0)
                    {
                        Result.AppendLine();
                    }
                    if (error != null)
                    {
                        Result.Append(error.ToString());
                    }
                }
            }
            return Result.ToString();
        }

        /// <summary>
        /// Текст ошибок в виде строки
        /// </summary>
        public string Text
        {
            get
            {
                // Errors whose localized text is null or empty are skipped, so no blank lines
                // appear.
                StringBuilder Result = new StringBuilder();
                foreach (IError error in this)
                {
                    string errorText = string.Empty;
                    if(error != null)
                    {
                        errorText = error.Text;
                    }
                    if (!string.IsNullOrEmpty(errorText))
                    {
                        if (Result.Length > 0)
                        {
                            Result.AppendLine();
                        }
                        Result.Append(errorText);
                    }
                }
                return Result.ToString();
            }
        }
    }
}
