/*
 * Builds the SQL text of one condition "left operator right" from three sub-expressions and
 * rewrites the operator according to the rendered right side and the values of the bound
 * parameter. Equality and inequality become IN and NOT IN. A '*' in the parameter values turns '='
 * into LIKE tests joined by OR. A NULL on the right becomes IS or IS NOT NULL, and a mixed list
 * becomes "IN (...) OR left IS NULL". A left side containing $PARAM is repeated once for each
 * right-hand item, and a parameter with at least MaxORParam values is split into several IN
 * groups. If either side renders empty, the whole condition renders as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Common;
using System.Text.RegularExpressions;
namespace QUARATOR.Collection.Builder
{
    public class RConditionExpression : RExpression, IConditionExpression
    {        
        protected RExpression m_LeftExpression;
        protected RExpression m_CompareExpression;
        protected RExpression m_RightExpression;

        public RConditionExpression()
        {
            // Both sides start empty, so VirtGetText renders nothing until they are set. The
            // default ' = ' operator is later turned into IN.
            m_LeftExpression = RExpression.Empty; ;
            m_CompareExpression = new RStringExpression(" = ");
            m_RightExpression = RExpression.Empty;
        }

        /// <summary>
        /// These explicit interface members expose the same three parts typed as IExpression.
        /// </summary>
        IExpression IConditionExpression.CompareExpression
        {
            get { return CompareExpression; }
        }       

        IExpression IConditionExpression.LeftExpression
        {
            get { return LeftExpression; }
        }
       

        IExpression IConditionExpression.RightExpression
        {
            get { return RightExpression; }
        }
       

        public RExpression LeftExpression
        {
            get
            {
                return m_LeftExpression;
            }
            set
            {
                // Null is rejected so VirtGetText can call GetText on every part without checks.
                // Use RExpression.Empty to clear a side instead.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_LeftExpression = value;
            }
        }

        public RExpression RightExpression
        {
            get
            {
                return m_RightExpression;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_RightExpression = value;
            }
        }

        public RExpression CompareExpression
        {
            get
            {
                return m_CompareExpression;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_CompareExpression = value;
            }
        }

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            // This threshold is compared with the number of parameter values (paramCount), not
            // with the number of comma-separated items in the rendered text.
            const int MaxORParam = 999;  //Количество разбиения условий      
            StringBuilder rez = new StringBuilder(100);
            int paramCount = 0;
            // The right side is rendered first. If it is empty, for example a parameter with no
            // values and no IfEmptyString, the left side and the operator are never rendered and
            // the result is "".
            string rightText = this.RightExpression.GetText(sqlQuery, parameters, forExec).Trim();
            if (!string.IsNullOrEmpty(rightText))
            {
                string leftText = this.LeftExpression.GetText(sqlQuery, parameters, forExec).Trim();
                if (!string.IsNullOrEmpty(leftText))
                {
                    // Upper-casing lets an operator written as "like" or "in" match the checks
                    // below.
                    string compareText = this.CompareExpression.GetText(sqlQuery, parameters, forExec).Trim().ToUpper();
                    if ((compareText == "=") || (compareText == "<>"))
                    {                        
                        // The parameter is taken from the right side first and from the left side
                        // only when the right side is not a parameter expression.
                        IParameterExpression param=this.RightExpression as IParameterExpression;
                        if (param == null)
                            param = this.LeftExpression as IParameterExpression;
                        if (param != null)
                        {
                            CydaLixParameter rightParam = parameters.GetByName(param.ParameterName, false);  //определяет  like <> * 
                            // paramCount stays 0 unless the parameter is found and enabled, so the
                            // split path at the end is only reachable for enabled parameters.
                            if ((rightParam != null) && (rightParam.IsEnabled))
                            {
                                paramCount = rightParam.Values.Count;
                                string sV = rightParam.Values.ValuesStr;
                                // For example, values "AB*" with "=" switch to LIKE. The parameter
                                // rendering has already turned '*' into '%' in the right text.
                                if ((compareText == "=") && (!string.IsNullOrEmpty(sV)) && (sV.Contains("*")))
                                {
                                    compareText = "LIKE";
                                }
                            }                          
                        }
                    }                    
                    // After this step "=" is IN and "<>" is NOT IN. LIKE and any other operator,
                    // such as ">", pass through unchanged.
                    if (compareText == "=")
                    {
                        compareText = "IN";
                    }
                    else
                        if (compareText == "<>")
                        {
                            compareText = "NOT IN";
                        }

                    // The word-boundary match finds NULL inside lists such as "(1,NULL,3)" but not
                    // inside longer words such as "NULLABLE".
                    if (Regex.IsMatch(rightText, @"\bNULL\b", RegexOptions.IgnoreCase))
                    {
                        string rtext = rightText.ToUpper();
                        // These are the exact NULL forms, including those RParameterExpression
                        // produces for number and date parameters. For example, "a IN NULL"
                        // becomes "a IS NULL".
                        if ((rtext == "NULL")||(rtext == "TO_NUMBER(NULL)")||(rtext == "TO_DATE(NULL)"))
                        {
                            compareText = GetCompareTextForNULL(compareText);
                            rightText = GetRightTextForNULL(rtext);
                        }
                        else
                        {
                            // This is a mixed list. The outer parentheses are stripped, items
                            // equal to NULL are dropped, and the rest are kept. Example with "=":
                            // left "a" and right "(1,NULL,3)" give roughly "(a IN (1,3) OR a IS
                            // NULL )".
                            string rText =rightText.Trim().Trim('(');// убираем скобки 
                            string tmpList;
                            tmpList = rText.Trim(')');
                            string[] partsList = tmpList.Split(',');
                            StringBuilder sb = new StringBuilder(50);
                            foreach (string part in partsList)
                            {                                
                                if (part.Trim() != "NULL")
                                {
                                    if (sb.Length > 0)
                                        sb.Append(',');
                                    sb.Append(part);
                                }
                            }
                            string addOper = " OR ";
                            // With NOT IN the pieces are joined by AND instead, for example "(a
                            // NOT IN (1,3) AND a IS NOT NULL )".
                            if (compareText.Contains("NOT"))
                                addOper = " AND ";
                            string inPart = leftText + ' ' + compareText + " (" + sb + ")" + addOper;
                            // If every item was NULL, the IN part is dropped and only "(a IS NULL
                            // )" remains.
                            if (sb.Length == 0)
                                inPart = string.Empty;
                            else if (paramCount >= MaxORParam)
                                inPart = string.Join(addOper, this.SplitTextByCount(sb.ToString(), MaxORParam).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => leftText + ' ' + compareText + " (" + s + ")")) + addOper;
                            rightText = '(' + inPart + leftText + ' '+ GetCompareTextForNULL(compareText)+  " NULL )";
                            // Clearing the left text and the operator makes the final append emit
                            // only the rebuilt right text. It also keeps the LIKE and $PARAM
                            // branches below from matching.
                            compareText = leftText = string.Empty;
                        }                        
                    }

                    // Each comma-separated item becomes "left LIKE item", and UnionParts joins
                    // them. For example, left "name" and right "('A%','B%')" give "(name LIKE 'A%'
                    // or name LIKE 'B%')".
                    if (compareText == "LIKE")
                    {
                        string rText = rightText.Trim().Trim('(');// убираем скобки 
                        List<string> leftRez=new List<string>();
                        string[] partsList;
                        string tmpList;
                        tmpList = rText.Trim(')');
                        partsList = tmpList.Split(',');
                        foreach (string part in partsList)
                        {
                            leftRez.Add(string.Format("{0} {1} {2}", leftText, compareText, part));
                        }                        
                        rightText = UnionParts(leftRez);
                        compareText = leftText = string.Empty;
                    }

                    // $PARAM must be followed by a non-word character or by the end of the text.
                    // The left text is then copied once per right item. Example: left "f($PARAM) =
                    // 1" and right "(10,20)" give "(f(10) = 1 or f(20) = 1)", and the operator is
                    // dropped.
                    const string conditionExpPattern = @"\$PARAM(?=\W|$)";
                    Regex regexCondition = new Regex(conditionExpPattern, RegexOptions.IgnoreCase);
                    if ((regexCondition.IsMatch(leftText)))
                    {
                        string rText = rightText.Trim().Trim('(');// убираем скобки 
                        string tmpList;
                        string[] partsList;
                        tmpList = rText.Trim(')');
                        partsList = tmpList.Split(',');
                        List<string> leftRez = new List<string>();
                        foreach (string part in partsList)
                        {
                            leftRez.Add(regexCondition.Replace(leftText, part));
                        }
                        compareText = leftText = string.Empty;
                        rightText = UnionParts(leftRez);
                    }
                    List<string> tempRez;
                    // This is the normal path: "left op right" separated by single spaces. Every
                    // branch above that cleared the operator always ends up here.
                    if ((paramCount < MaxORParam) || string.IsNullOrEmpty(compareText))
                    {
                        rez.Append(leftText);
                        rez.Append(' ');
                        rez.Append(compareText);
                        rez.Append(' ');
                        rez.Append(rightText);
                    }
                    else
                    {                                                
                        // This is the split path. The outer parentheses are stripped, each chunk
                        // is written as "left op(chunk)", the chunks are joined with " and " for
                        // NOT IN and " or " otherwise, and the whole is wrapped in parentheses.
                        string rText = rightText.TrimEnd(')').TrimStart('(');// убираем скобки
                        tempRez = this.SplitTextByCount(rText, MaxORParam);
                        bool first = true;
                        rez.Append("( ");
                        foreach (var str in tempRez)
                        {
                            if (!string.IsNullOrWhiteSpace(str))
                            {
                                if (!first)
                                {
                                    rez.Append(compareText == "NOT IN" ? " and " : " or ");
                                }
                                else first = false;
                                rez.Append(leftText);
                                rez.Append(' ');
                                rez.Append(compareText);
                                rez.Append("(");
                                rez.Append(str);
                                rez.Append(")");
                            }
                        }
                        rez.Append(") ");
                    }
                }

            }            
            return rez.ToString();
        }

        /// <summary>
        /// Splits the text on commas and regroups the items. A chunk is closed once its item count
        /// exceeds many, so with 999 each full chunk holds 1000 items and the remainder comes last.
        /// The final Add always runs, so an input that ends exactly on a chunk boundary yields a
        /// trailing empty string, which both callers filter out with IsNullOrWhiteSpace.
        /// </summary>
        private List<string> SplitTextByCount(string rightText, int many)
        {
            List<string> rez = new List<string>();           
            int cnt = 0;
            var tempList = rightText.Split(',');
            StringBuilder sb = new StringBuilder(tempList.Length);
            foreach (string str in tempList)
            {
                cnt++;
                if (sb.Length > 0)
                    sb.Append(',');
                sb.Append(str);
                if (cnt > many)
                {                    
                    rez.Add(sb.ToString());
                    sb.Clear();
                    cnt = 0;
                }
            }
            rez.Add(sb.ToString());            
            return rez;
        }

        /// <summary>
        /// Maps IN to " IS " and NOT IN to " IS NOT ", padded with spaces. Any other operator, such
        /// as "&gt;", is returned unchanged.
        /// </summary>
        private static string GetCompareTextForNULL(string compareText)
        {
            if (compareText == "IN")
            {
                compareText = " IS ";
            }
            else
                if (compareText == "NOT IN")
                {
                    compareText = " IS NOT ";
                }

            return compareText;
        }

        /// <summary>
        /// Expects upper-cased text. TO_NUMBER(NULL) and TO_DATE(NULL) collapse to plain NULL so
        /// the result reads "IS NULL".
        /// </summary>
        private static string GetRightTextForNULL(string rightText)
        {
            if ((rightText == "TO_NUMBER(NULL)") || (rightText == "TO_DATE(NULL)"))
                rightText = "NULL";
            return rightText;
        }

        /// <summary>
        /// Joins the parts with " or " inside one pair of parentheses. An empty list yields "" with
        /// no parentheses.
        /// </summary>
        internal static string UnionParts(List<string> leftRez)
        {
            StringBuilder result = new StringBuilder(50);
            if (leftRez.Count>0)
            {
                result.Append('(');
                for (int i = 0; i < leftRez.Count; i++)
                {
                    if (i > 0)
                        result.Append(" or ");
                    result.Append(leftRez[i]);
                }
                result.Append(')');
            }
            return result.ToString();
        }        
    }
}
