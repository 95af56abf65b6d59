/*
 * Models password rules and the result of applying them. PasswordConstraint.Check turns a null
 * password into an empty string and calls the virtual VirtCheck. The base VirtCheck returns a
 * fresh empty RErrorCollection that each subclass adds its errors to. The subclasses count
 * characters by Unicode class or compare against forbidden words, and a limit of zero switches a
 * count rule off. PasswordConstraintCheckResult holds the gathered errors as a read-only snapshot,
 * and the enum values 2 to 7 are the codes PasswordRules reads to choose a constraint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.Security
{
    /// <summary>
    ///     Результат выполнения проверки пароля
    /// </summary>
    public class PasswordConstraintCheckResult
    {
        /// <summary>
        /// Never null: the constructor substitutes an empty list for a null input, so IsOk and
        /// ErrorCollection work either way.
        /// </summary>
        ReadOnlyCollection<IError> m_ErrorCollection;

        internal PasswordConstraintCheckResult(IErrorCollection errColl)
        {
            if (errColl != null)
            {
                // The errors are copied into a new list, so later changes to errColl do not show
                // in this result.
                List<IError> lst = new List<IError>(errColl);
                m_ErrorCollection = new ReadOnlyCollection<IError>(lst);
            }
            else
            {
                m_ErrorCollection = new ReadOnlyCollection<IError>(new List<IError>());
            }
        }

        /// <summary>
        ///     Вернуть true, если пароль удовлетворяет всем ограничения; false - иначе
        /// </summary>
        public bool IsOk
        {
            // True only when no constraint reported an error; a null or empty error input counts
            // as success.
            get { return m_ErrorCollection.Count == 0; }
        }
        /// <summary>
        ///     Коллекцию ошибок
        /// </summary>
        public ReadOnlyCollection<IError> ErrorCollection
        {
            get { return m_ErrorCollection; }
        }
    }

    /// <summary>
    ///     Тип ограничения на пароль
    /// </summary>
    public enum PasswordConstraintType
    {
        /// <summary>
        ///     Минимальная длина
        /// </summary>
        MinLength=2,
        /// <summary>
        ///     Минимальное количество строчных букв
        /// </summary>
        MinCountLowerLetters=3,
        /// <summary>
        ///     Минимальное количество прописных букв
        /// </summary>
        MinCountUpperLetters=4,
        /// <summary>
        ///     Минимальное количество цифр
        /// </summary>
        MinCountDigits=5,
        /// <summary>
        ///     Минимальное количество специальных символов
        /// </summary>
        MinCountSpecialSymbols=6,
        /// <summary>
        ///     Список запрещеных слов
        /// </summary>
        IllegalWords=7
    }

    /// <summary>
    ///     Ограничение на пароль
    /// </summary>
    public abstract class PasswordConstraint
    {
        /// <summary>
        /// Records which rule this is; it is set once in the constructor together with the limit
        /// and the description.
        /// </summary>
        PasswordConstraintType m_ConstraintType;
        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="value">
        ///     ограничивающеее значение
        /// </param>
        /// <param name="description">
        ///     описание ограничения
        /// </param>
        /// <param name="constraintType">
        ///     тип ограничения
        /// </param>
        protected internal PasswordConstraint(object value, string description, PasswordConstraintType constraintType)
        {
            // The limit is stored as object so that one base class can hold both integer counts
            // and the forbidden-word string; Value returns it exactly as given.
            m_Value = value;
            m_sDescription = description;
            m_ConstraintType = constraintType;
        }

        string m_sDescription;
        object m_Value;

        /// <summary>
        ///     Выполнить проверку пароля
        /// </summary>
        /// <param name="password">пароль</param>
        /// <returns>
        ///     коллекция ошибок
        /// </returns>
        public RErrorCollection Check(string password)
        {
            // A null password is checked as an empty string, so subclasses can read Length and
            // index characters without their own null checks. With a positive minimum, a null
            // password therefore fails the length and count rules.
            if (password == null)
                password = string.Empty;
            return VirtCheck(password);
        }
        /// <summary>
        ///     Описание
        /// </summary>
        public string Description
        {
            // Joins the description and the limit. For example, description "X" with value 8 gives
            // "X: 8"; for the forbidden-words rule the whole raw, unsplit string is shown.
            get { return string.Format("{0}: {1}", m_sDescription, Value); }
        }
        /// <summary>
        ///     ограничивающее значение
        /// </summary>
        public object Value
        {
            get { return m_Value; }
        }

        /// <summary>
        ///     Выполнить проверку пароля
        /// </summary>
        /// <param name="password">пароль</param>
        /// <returns>коллекция ошибок</returns>
        protected virtual RErrorCollection VirtCheck(string password)
        {
            // Returns a new empty collection on every call. Each subclass adds to it, so results
            // from different checks never share one collection.
            return new RErrorCollection();
        }

        /// <summary>
        ///     Тип ограничения
        /// </summary>
        public PasswordConstraintType ConstraintType
        {
            get { return m_ConstraintType; }
        }
    }

    /// <summary>
    ///     Ограничение на минимальную длину
    /// </summary>
    public class MinLengthPasswordConstraint : PasswordConstraint
    {
        /// <summary>
        /// The same number as Value, kept as an int for the length comparison.
        /// </summary>
        int m_MinLength;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="minLength">минимальная длина</param>
        /// <param name="description">описание</param>
        protected internal MinLengthPasswordConstraint(int minLength, string description)
            : base(minLength, description, PasswordConstraintType.MinLength)
        {

            // Negative minimums throw. Zero is allowed and switches the check off.
            if (minLength < 0)
            {
                throw new ArgumentOutOfRangeException("Минимальная длина пароля не должна быть отрицательным числом");
            }
            m_MinLength = minLength;
        }

        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            RErrorCollection errCollRes = base.VirtCheck(password);

            // Example: with minimum 8, "abc12" has length 5, so one error is added. With minimum 0
            // the length is not checked at all.
            if (m_MinLength > 0 && password.Length < m_MinLength)
            {
                errCollRes.Add(new RError("TEXT",
                                          String.Format("Длина пароля {0} меньше минимально требуемой длины {1}",
                                                        password.Length, m_MinLength)));
            }
            return errCollRes;
        }
    }


    /// <summary>
    ///     Ограничение на минимальное количество строчных букв
    /// </summary>
    public class MinCountLowerCaseLettersPasswordConstraint : PasswordConstraint
    {
        int m_MinCount;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="minCount">минимальное количество строчных букв</param>
        /// <param name="description">описание</param>
        protected internal MinCountLowerCaseLettersPasswordConstraint(int minCount, string description)
            : base(minCount, description, PasswordConstraintType.MinCountLowerLetters)
        {
            // Zero is accepted and switches the rule off, because VirtCheck counts only when the
            // minimum is positive.
            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "Минимальное количество строчных букв в пароле не должно быть отрицательным числом");
            }

            m_MinCount = minCount;
        }

        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            // Starts from the base's empty collection; the counting loop below runs only for a
            // positive minimum.
            RErrorCollection errCollRes = base.VirtCheck(password);

            if (m_MinCount > 0)
            {
                int nLowerCount = 0;
                // char.IsLower(string, int) tests each UTF-16 unit by its Unicode category, so
                // lowercase letters of any alphabet count, not only Latin ones.
                for (int i = 0; i < password.Length; i++)
                {
                    if (char.IsLower(password, i))
                    {
                        nLowerCount++;
                    }
                }
                // Example: with minimum 2, "Ab1c" counts a and c, giving 2 and no error, while
                // "AB1c" counts 1 and adds one error.
                if (nLowerCount < m_MinCount)
                {
                    errCollRes.Add(new RError("TEXT",
                                              String.Format(
                                                  "Количество строчных букв в пароле {0} меньше минимально требуемого {1}",
                                                  nLowerCount, m_MinCount)));
                }
            }

            return errCollRes;
        }
    }

    /// <summary>
    ///     Ограничение на минимальное количество цифр
    /// </summary>
    public class MinCountDigitsPasswordConstraint : PasswordConstraint
    {
        int m_MinCount;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="minCount">минимальное количество цифр</param>
        /// <param name="description">описание</param>
        protected internal MinCountDigitsPasswordConstraint(int minCount, string description)
            : base(minCount, description, PasswordConstraintType.MinCountDigits)
        {
            // As with the other count rules, a negative minimum throws and zero switches the rule
            // off.
            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "Минимальное количество цифр в пароле не должно быть отрицательным числом");
            }

            m_MinCount = minCount;
        }

        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            RErrorCollection errCollRes = base.VirtCheck(password);

            if (m_MinCount > 0)
            {
                int nDigitCount = 0;
                for (int i = 0; i < password.Length; i++)
                {
                    // char.IsDigit counts Unicode decimal digits, which covers digits of other
                    // scripts as well as 0 to 9.
                    if (char.IsDigit(password, i))
                    {
                        nDigitCount++;
                    }
                }
                if (nDigitCount < m_MinCount)
                {
                    errCollRes.Add(new RError("TEXT",
                                              String.Format(
                                                  "Количество цифр в пароле {0} меньше минимально требуемого {1}",
                                                  nDigitCount, m_MinCount)));
                }
            }

            return errCollRes;
        }
    }

    /// <summary>
    ///     Ограничение на минимальное количество прописных букв
    /// </summary>
    public class MinCountUpperCaseLettersPasswordConstraint : PasswordConstraint
    {
        int m_MinCount;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="minCount">минимальное количество прописных букв</param>
        /// <param name="description">описание</param>
        protected internal MinCountUpperCaseLettersPasswordConstraint(int minCount, string description)
            : base(minCount, description, PasswordConstraintType.MinCountUpperLetters)
        {
            // A negative minimum throws; zero is stored and makes VirtCheck skip counting.
            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "Минимальное количество прописных букв в пароле не должно быть отрицательным числом");
            }

            m_MinCount = minCount;
        }
        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            RErrorCollection errCollRes = base.VirtCheck(password);

            if (m_MinCount > 0)
            {
                int nUpperCount = 0;
                for (int i = 0; i < password.Length; i++)
                {
                    // Counts the same way as the lowercase rule but uses char.IsUpper. For
                    // example, "aBcD" gives 2.
                    if (char.IsUpper(password, i))
                    {
                        nUpperCount++;
                    }
                }
                if (nUpperCount < m_MinCount)
                {
                    errCollRes.Add(new RError("TEXT",
                                              String.Format(
                                                  "Количество прописных букв в пароле {0} меньше минимально требуемого {1}",
                                                  nUpperCount, m_MinCount)));
                }
            }

            return errCollRes;
        }
    }

    /// <summary>
    ///     Ограничение на минимальное количество специальных символов
    /// </summary>
    public class MinCountNoLetterOrDigitSymbolsPasswordConstraint : PasswordConstraint
    {
        int m_MinCount;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="minCount">минимальное количество специальных символов</param>
        /// <param name="description">описание</param>
        protected internal MinCountNoLetterOrDigitSymbolsPasswordConstraint(int minCount, string description)
            : base(minCount, description, PasswordConstraintType.MinCountSpecialSymbols)
        {
            if (minCount < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "Минимальное количество специальных символов в пароле не должно быть отрицательным числом");
            }

            m_MinCount = minCount;
        }
        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            RErrorCollection errCollRes = base.VirtCheck(password);

            if (m_MinCount > 0)
            {
                int nCount = 0;
                for (int i = 0; i < password.Length; i++)
                {
                    // A character counts as special when it is neither upper case, lower case nor
                    // a digit. Spaces, punctuation and symbols count, and so do letters without
                    // case, as in many non-Latin scripts. Example: "ab!1 " counts "!" and the
                    // space, giving 2.
                    if (!char.IsUpper(password, i) && !char.IsLower(password, i) && !char.IsDigit(password, i))
                    {
                        nCount++;
                    }
                }
                if (nCount < m_MinCount)
                {
                    errCollRes.Add(new RError("TEXT",
                                              String.Format(
                                                  "Количество специальных символов в пароле {0} меньше минимально требуемого {1}",
                                                  nCount, m_MinCount)));
                }
            }

            return errCollRes;
        }
    }

    /// <summary>
    ///     Ограничение на слова, которые нельзя использовать в качестве пароля
    /// </summary>
    public class IllegalWordsPasswordConstraint : PasswordConstraint
    {
        string[] m_IllegalWords;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="illegalWords">слова, которые нельзя использовать в качестве пароля</param>
        /// <param name="description">описание</param>
        protected internal IllegalWordsPasswordConstraint(string illegalWords, string description)
            : base(illegalWords, description, PasswordConstraintType.IllegalWords)
        {
            // Starts as an empty array, so VirtCheck always has a non-null list even when no words
            // are given.
            m_IllegalWords = new string[0];
            if (!String.IsNullOrEmpty(illegalWords))
            {
                // The words are separated by ';' and upper-cased once here. For example,
                // "qwerty;Admin" becomes QWERTY and ADMIN.
                m_IllegalWords = illegalWords.Split(new[] {';'});

                for (int i = 0; i < m_IllegalWords.Length; i++)
                {
                    // ToUpper uses the current culture, and VirtCheck upper-cases the password the
                    // same way, so the comparison ignores case under that culture.
                    m_IllegalWords[i] = m_IllegalWords[i].ToUpper();
                }
            }
        }
        /// <summary>
        ///     Переопределение выполнения проверки пароля
        /// </summary>
        /// <param name="password"></param>
        /// <returns>коллекция ошибок</returns>
        protected override RErrorCollection VirtCheck(string password)
        {
            RErrorCollection errCollRes = base.VirtCheck(password);

            // With no words, the password is neither upper-cased nor compared.
            if (m_IllegalWords.Length > 0)
            {
                password = password.ToUpper();
                for (int i = 0; i < m_IllegalWords.Length; i++)
                {
                    // Only the whole password is matched: the word ADMIN rejects "admin" but not
                    // "admin1". One error is added for each matching entry, so a word listed twice
                    // gives two errors.
                    if (m_IllegalWords[i] == password)
                    {
                        errCollRes.Add(new RError("TEXT",
                                                  String.Format(
                                                      "Пароль входит в список запрещенных слов")));

                    }
                }
            }
            return errCollRes;
        }
    }
}
