using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Правила задания паролей и проверка пароля по ним
    /// </summary>
    public class RSystemPasswordManager : ISystemPasswordManager
    {
        private readonly PasswordRules m_PasswordRules = new PasswordRules();

        /// <summary>
        /// Описания правил, по одному в строке
        /// </summary>
        public string PasswordRulesText
        {
            get { return string.Join(Environment.NewLine, m_PasswordRules.RuleDescriptions); }
        }

        /// <summary>
        /// MD5 байтов строки в ASCII, 32 шестнадцатеричные цифры в нижнем регистре
        /// </summary>
        public string CalculateMD5Hash(string str)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return string.Concat(md5Hash.ComputeHash(Encoding.ASCII.GetBytes(str)).Select(b => b.ToString("x2")));
            }
        }

        public IStandardCollection GetPasswordParametersList()
        {
            RStandardCollection parameters = new RStandardCollection();
            parameters.Load(new RGetPasswordParamsListService());
            return parameters;
        }

        /// <summary>
        /// Пароль, не удовлетворяющий правилам, вызывает исключение со всеми нарушенными правилами
        /// </summary>
        public void ValidatePassword(string p_sPassword)
        {
            IErrorCollection errors = TryValidatePassword(p_sPassword);
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }

        public IErrorCollection TryValidatePassword(string p_sPassword)
        {
            RErrorCollection errors = new RErrorCollection();
            errors.AddRange(m_PasswordRules.Check(p_sPassword).ErrorCollection);
            return errors;
        }
    }
}
