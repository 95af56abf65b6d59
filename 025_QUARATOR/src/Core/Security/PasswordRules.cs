/*
 * Builds the list of password constraints once per instance and checks passwords against it. On
 * first use it starts with a default minimum length of 4 and runs the rules service to get the
 * configured limits. It then reads constraint codes and descriptions from table b87 and creates
 * one constraint per code whose configured limit is set. Check runs every constraint and merges
 * their errors into one result, and RuleDescriptions lists the descriptions in the same order.
 * Because the list is cached in a field, settings changed later in the database are not seen by
 * the same instance.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;


using QUARATOR.Common;

using System.Linq;
using QUARATOR.Core.Security.Internal.Service;
using System.Data;
namespace QUARATOR.Core.Security
{
    /// <summary>
    ///     Информация о правилах задания паролей
    /// </summary>
    public class PasswordRules
    {
        /// <summary>
        /// Null until GetPasswordConstraints first completes; after that it holds the cached list,
        /// even when that list holds only the default length rule.
        /// </summary>
        List<PasswordConstraint> m_PasswordConstraints = null;

        /// <summary>
        ///     Инициализировать возможные виды ограничений на пароли
        /// </summary>
        /// <returns>
        /// </returns>
        private List<PasswordConstraint> GetPasswordConstraints()
        {
            List<PasswordConstraint> lstConst = m_PasswordConstraints;
            if (lstConst == null)
            {
                lstConst = new List<PasswordConstraint>();

                MinLengthPasswordConstraint minLengthDefault = null;

                
                // The default length of 4 stays unless a larger configured minimum replaces it.
                // The reference is kept so the switch below can remove this exact object.
                minLengthDefault = new MinLengthPasswordConstraint(4, "Минимальная длина пароля");
                lstConst.Add(minLengthDefault);
                
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    GetPasswordRulesValueService passwordRuleService = new GetPasswordRulesValueService();
                    // The service must run before the query because the switch reads its output
                    // values; both use the same provider inside this using block.
                    passwordRuleService.Execute(saveProvider);

                    // Reads only rows with b87mbst 16 and codes 2 to 7. Each code is cast straight
                    // to PasswordConstraintType, and the row order sets the order of the
                    // constraints after the default.
                    string sql = "select b87incd, b87inds from b87 where b87mbst=16 and b87incd in (2,3,4,5,6,7)";

                    RBaseCommand cmd = new RBaseCommand(sql);
                    using (IDataReader reader = saveProvider.ExecuteReader(cmd.SQL, cmd.Parameters))
                    {

                        while (reader.Read())
                        {
                            PasswordConstraintType ct = (PasswordConstraintType)Convert.ToInt32(reader["B87INCD"]);
                            string sDescr = Convert.ToString(RParamConverter.nvl(reader["B87INDS"], typeof(string)));
                            PasswordConstraint constraint = null;
                            switch (ct)
                            {
                                case PasswordConstraintType.MinLength:
                                    // Example: a configured minimum of 6 replaces the default 4
                                    // with a rule of 6. A configured 3 or 4 keeps the default and
                                    // adds nothing, so the minimum length never falls below 4.
                                    if (passwordRuleService.MinLength > 4)
                                    {
                                        lstConst.Remove(minLengthDefault);
                                        constraint = new MinLengthPasswordConstraint(passwordRuleService.MinLength, sDescr);
                                    }
                                    break;
                                case PasswordConstraintType.IllegalWords:
                                    // A non-empty forbidden-word string creates the rule; an empty
                                    // string adds none.
                                    if (passwordRuleService.IllegalWords.Length > 0)
                                    {
                                        constraint = new IllegalWordsPasswordConstraint(passwordRuleService.IllegalWords, sDescr);
                                    }
                                    break;
                                case PasswordConstraintType.MinCountDigits:
                                    if (passwordRuleService.MinCountDigit > 0)
                                    {
                                        constraint = new MinCountDigitsPasswordConstraint(passwordRuleService.MinCountDigit, sDescr);
                                    }
                                    break;
                                case PasswordConstraintType.MinCountLowerLetters:
                                    if (passwordRuleService.MinCountLowerLetter > 0)
                                    {
                                        constraint = new MinCountLowerCaseLettersPasswordConstraint(passwordRuleService.MinCountLowerLetter, sDescr);
                                    }
                                    break;
                                case PasswordConstraintType.MinCountSpecialSymbols:
                                    if (passwordRuleService.MinCountSpecialSymbol > 0)
                                    {
                                        constraint = new MinCountNoLetterOrDigitSymbolsPasswordConstraint(passwordRuleService.MinCountSpecialSymbol, sDescr);
                                    }
                                    break;
                                case PasswordConstraintType.MinCountUpperLetters:
                                    if (passwordRuleService.MinCountUpperLetter > 0)
                                    {
                                        constraint = new MinCountUpperCaseLettersPasswordConstraint(passwordRuleService.MinCountUpperLetter, sDescr);
                                    }
                                    break;

                            }
                            // A code whose configured limit is zero adds nothing, and a code that
                            // appears in two rows adds its constraint twice.
                            if (constraint != null)
                            {
                                lstConst.Add(constraint);
                            }
                        }
                    }
                }
                // The list is cached only after the reader and provider have finished. If any step
                // throws, the field stays null and the next call builds the list again.
                m_PasswordConstraints = lstConst;
            }
            return lstConst;
        }

        /// <summary>
        ///     Выполнить проверку пароля на соответствие ограничениям
        /// </summary>
        /// <param name="password"></param>
        /// <returns>
        /// </returns>
        public PasswordConstraintCheckResult Check(string password)
        {
            // The first call may reach the database; later calls reuse the cached list.
            List<PasswordConstraint> lstConstaints = this.GetPasswordConstraints();

            RErrorCollection errColl = new RErrorCollection();
            foreach (PasswordConstraint passwordConstraint in lstConstaints)
            {
                // Every constraint runs even after one has failed, so the result lists all broken
                // rules in list order.
                errColl.AddRange(passwordConstraint.Check(password));
            }
            return new PasswordConstraintCheckResult(errColl);
        }


        /// <summary>
        ///     Описания ограничений на пароли
        /// </summary>
        public ReadOnlyCollection<string> RuleDescriptions
        {
            get
            {
                // A new read-only list is built on each get, in constraint order. Each entry
                // includes its limit; for example, the default rule shows its text followed by ":
                // 4".
                List<string> lst = new List<string>();
                List<PasswordConstraint> lstConstaints = this.GetPasswordConstraints();
                foreach (PasswordConstraint passwordConstraint in lstConstaints)
                {
                    lst.Add(passwordConstraint.Description);
                }
                return new ReadOnlyCollection<string>(lst);
            }
        }
    }
}
