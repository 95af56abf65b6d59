/*
 * Converts between a parameter string and the parameters of a collection, in both directions. The
 * string has the form name^attributes=value,value;name=value. Parsing splits it with quote-aware
 * splitters and resolves every name first. A second pass then fills values, with FackDependend
 * raised on the touched parameters, applies attributes, and applies the name.IsEnabled entries
 * last. Serializing skips sign parameters, prefixes child entries with the parent name and escapes
 * values with double quotes, in the form the parser reads back. Further helpers flatten parameters
 * to named values, look up parameters and columns by name, fetch query text, and hold a lazily
 * built case-insensitive name set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections;

using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;

namespace QUARATOR.Common
{
    public static class ParameterExt
    {
        #region keyN14
        /// <summary>
        /// Stays null until the N02Parameters getter first runs; it is built there once and reused
        /// afterwards.
        /// </summary>
        private static HashSet<String> _n02Parameters = null;

        #endregion

        /// <summary>
        /// Example: for Region^H="A;B",C;Period.IsEnabled=false the first pass resolves Region with
        /// attribute H and queues Period to be disabled. The second pass clears Region and adds the
        /// values A;B and C, then marks it hidden. Period is disabled only at the very end.
        /// ignoreNotExsistingParam skips unknown names instead of throwing. setOnliVisibleParam
        /// skips parameters whose Visible is false.
        /// </summary>
        public static void ParseParametersString(this CydaLixParameterCollection parameterCollection, string paramString, bool ignoreNotExsistingParam = false, bool setOnliVisibleParam = false)
        {
            // Holds the .IsEnabled entries, which are applied only after every value has been set
            // and FackDependend has been cleared.
            List<Tuple<CydaLixParameter, bool>> r_tuple_enabled = new List<Tuple<CydaLixParameter, bool>>();

            // Each item is the parameter, its name as written in the string, the raw value text
            // still escaped, and the attribute text.
            List<Tuple<CydaLixParameter, string, string, string>> r_tuple = new List<Tuple<CydaLixParameter, string, string, string>>();
            try
            {
                if (string.IsNullOrWhiteSpace(paramString))
                    return;


                // The split is quote-aware, so a ';' inside "..." stays part of the value instead
                // of starting a new entry.
                List<string> l_parameters = WiseSplitParamererString(paramString, ';');

                if (String.IsNullOrEmpty(paramString.Trim()))
                    return;

                foreach (string s in l_parameters)
                {
                    if (String.IsNullOrEmpty(s.Trim()))
                        continue;

                    string par_att; string par_val;

                    // Throws when the entry has no '=' outside quotes. The outer catch then wraps
                    // that error with the whole string.
                    string par = ParseParam(s, out par_att, out par_val);

                    CydaLixParameter r_parameter = null;
                    try
                    {
                        // The text before .IsEnabled names the target parameter. A value that
                        // Boolean.Parse rejects lands in the catch below and is reported as a
                        // missing parameter, or skipped when ignoreNotExsistingParam is set.
                        if (par.EndsWith(".IsEnabled"))
                        {
                            r_parameter = parameterCollection[par.Substring(0, par.Length - ".IsEnabled".Length)];
                            bool isenabled = Boolean.Parse(par_val);
                            r_tuple_enabled.Add(new Tuple<CydaLixParameter, bool>(r_parameter, isenabled));
                            continue;
                        }
                        else
                        {
                            r_parameter = parameterCollection[par];
                        }

                        // Hidden parameters are skipped silently here, not reported.
                        if (setOnliVisibleParam && (r_parameter.Visible == false))
                            continue;
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the lookup block is treated as "parameter not found". It
                        // is skipped only when the caller asked to ignore such names.
                        if (ignoreNotExsistingParam)
                            continue;
                        else
                            throw new Exception("Не найден параметр  \"" + par + "\"" + "\n" + ex.Message);
                    }
                    // For non-string types a leading '!' is moved from the value to the attribute,
                    // where SetAttr reads it as "invert the comparison sign". Example: Amount=!100
                    // becomes value 100 with attribute "!". For a String parameter the '!' stays
                    // part of the value.
                    if (r_parameter.ParameterType != RPrimitiveTypes.String && par_val.IndexOf('!') == 0)
                    {
                        par_val = par_val.Remove(0, 1);
                        par_att += '!';
                    }
                    // The flag is raised before any value in this call changes, and is cleared for
                    // every parameter of the collection after the fill loop.
                    r_parameter.FackDependend = true;
                    r_tuple.Add(new Tuple<CydaLixParameter, string, string, string>(r_parameter, par, par_val, par_att));
                }

                foreach (Tuple<CydaLixParameter, string, string, string> t in r_tuple)
                {
                    CydaLixParameter r_parameter = t.Item1;
                    string s_param_name = t.Item2;
                    string par_val = t.Item3;
                    string par_att = t.Item4;
                    try
                    {
                        // Values are replaced, not merged: an empty value text leaves the
                        // parameter with no values at all.
                        r_parameter.Values.BeginInit();
                        r_parameter.Values.Clear();

                        if (!String.IsNullOrEmpty(par_val))
                        {
                            string[] par_val_array;
                            // A single-value parameter keeps the whole text as one value, commas
                            // included. Only the quote escaping is removed.
                            if (r_parameter.OnlyOneValue)
                            {
                                par_val_array = new string[] { par_val };
                            }
                            else
                            {
                                // The quote-aware comma split keeps the quotes, so "a,b" stays one
                                // item and is unescaped to a,b by UnEscapeReportParameter.
                                par_val_array = WiseSplitParamererString(par_val, ',').ToArray();
                            }

                            foreach (string s in par_val_array)
                            {
                                if (!String.IsNullOrEmpty(s))
                                {
                                    try
                                    {
                                        // A value that fails to convert is shown to the user and
                                        // skipped, while the other values of the same parameter
                                        // are still added.
                                        setParamValue(s_param_name, r_parameter, ParameterExt.UnEscapeReportParameter(s));
                                    }
                                    catch (Exception ex)
                                    {
                                        REnvironment.Current.ShowExceptionMessage(ex);
                                    }
                                }
                            }
                        }

                        // Attributes are applied only after the values are in place, because the
                        // R? flag in SetAttr checks Values.Count.
                        r_parameter.SetIsEnabled();
                        r_parameter.Values.EndInit(true);

                        SetAttr(r_parameter, par_att, parameterCollection);
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                        // Ends the batch opened at BeginInit before rethrowing, so the values
                        // collection is not left in init mode.
                        r_parameter.Values.EndInit(true);
                        throw new Exception("Ошибка   параметра \"" + s_param_name + "\"" + "\n" + ex.Message);
                    }
                }

                foreach (CydaLixParameter r_parameter in parameterCollection)
                {
                    r_parameter.FackDependend = false;
                }

                // Runs after SetIsEnabled, so an explicit name.IsEnabled entry overrides whatever
                // state the values produced. setIsEnabledInternal is called only when the state
                // actually differs.
                foreach (Tuple<CydaLixParameter, bool> tenable in r_tuple_enabled)
                {
                    if (tenable.Item1 != null)
                        if (tenable.Item1.IsEnabled != tenable.Item2)
                            tenable.Item1.setIsEnabledInternal(tenable.Item2);
                }
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Разобрана строка параметров {0}.", paramString));
            }
            catch (Exception ex)
            {
                // Every failure, including the wrapped ones above, is rethrown with the full
                // parameter string in front of the original message.
                string s_msg = "Ошибка парсинга строки параметров " + paramString + "." + Environment.NewLine + ex.Message;
                throw new Exception(s_msg);
            }
        }

        /// <summary>
        /// Splits one entry into name, attribute and raw value. Example: Sum=5^R gives name Sum,
        /// value 5 and attribute R. B^R?=2 gives name B, attribute R? and value 2. The value keeps
        /// its quotes; unescaping happens later.
        /// </summary>
        static string ParseParam(string par, out string paramAtrib, out string paramValue)
        {

            List<string> par_array = WiseSplitParamererString1(par);
            // A single part means no '=' was found outside quotes, which is the only case
            // WiseSplitParamererString1 returns one element.
            if (par_array.Count != 2)
                throw new Exception("Не могу разобрать выражение " + par);

            // This split is not quote-aware, and anything after a second '^' on the name side is
            // ignored.
            string[] par_name_att = par_array[0].Split('^');
            string par_name = par_name_att[0].Trim();

            paramAtrib = String.Empty;



            if (par_name_att.Length > 1 && !String.IsNullOrWhiteSpace(par_name_att[1]))
                paramAtrib = par_name_att[1];


            List<string> par_value_att = WiseSplitParamererString(par_array[1], '^');
            paramValue = par_value_att[0];
            // An attribute written after the value replaces one written after the name.
            if (par_value_att.Count > 1 && !String.IsNullOrWhiteSpace(par_value_att[1]))
                paramAtrib = par_value_att[1];

            return par_name;
        }

        /// <summary>
        /// Reads attribute text made of an optional flag group (H, R, R?, Hidden, ReadOnly and
        /// their pairs) followed by an optional comparison sign. Example: parametrValue writes "^ H
        /// R", which is trimmed here to "H R". The flag group is then "H R", split into H (Hidden)
        /// and R (ReadOnly). "R&lt;&gt;" sets ReadOnly and puts &lt;&gt; into the matching sign
        /// parameter.
        /// </summary>
        static void SetAttr(CydaLixParameter sqlParameter, string parAtt, CydaLixParameterCollection parameterCollection)
        {
            if (String.IsNullOrEmpty(parAtt))
                return;

            // Both groups allow an empty match, so a pure sign such as "<=" leaves group 1 empty
            // and a pure flag leaves group 2 empty.
            Regex reg_att = new Regex(@"(Hidden\s*ReadOnly|ReadOnly\s*Hidden|R\s*H|H\s*R|ReadOnly\?|R\?|R|H|)\s*(<=|>=|like|not\s+like|!|=|<>|<|>|)\s*", RegexOptions.IgnoreCase);
            Match m_att = reg_att.Match(parAtt.Trim());
            if (!m_att.Success)
                throw new Exception("не разобран атрибут " + parAtt);

            // Repeated spaces produce empty items, which the loop skips.
            string[] atts = m_att.Groups[1].Value.Split(' ');

            // This pattern is unanchored, so any flag item containing an H or h counts as Hidden.
            // The order of the checks below therefore matters.
            Regex reg_h = new Regex(@"ReadOnly\s*Hidden|H", RegexOptions.IgnoreCase);
            Regex reg_r = new Regex(@"^(ReadOnly|R)$", RegexOptions.IgnoreCase);
            Regex reg_rq = new Regex(@"(^ReadOnly|R)\s*\?$", RegexOptions.IgnoreCase);

            foreach (string s in atts)
            {
                if (String.IsNullOrEmpty(s))
                    continue;

                if (reg_h.IsMatch(s))
                {
                    sqlParameter.Hidden = true;
                }
                else if (reg_r.IsMatch(s))
                {
                    sqlParameter.ReadOnly = true;
                }
                else if (reg_rq.IsMatch(s))
                {
                    // R? makes the parameter read-only only when at least one value was set by the
                    // string.
                    if (sqlParameter.Values.Count > 0)
                    {
                        sqlParameter.ReadOnly = true;
                    }
                }
                else
                {
                    // An unrecognised flag is shown to the user but does not stop parsing.
                    REnvironment.Current.ShowExceptionMessage(new Exception("Неизвестное свойство атрибута \"" + s + "\" в параметре \"" + sqlParameter.Name + "\"."));

                }
            }
            string strSign = m_att.Groups[2].Value;
            if (!String.IsNullOrEmpty(strSign))
            {
                // Without report metadata there is no sign parameter to update, so the sign part
                // is ignored.
                IReportParameter reportParameter = sqlParameter.ParameterMetaData as IReportParameter;
                if (reportParameter == null)
                    return;
                //найдем, если есть, параметр со знаком
                IReportHelper reportHelper = RBusinessObjectFactory.Current.CreateObject(typeof(IReportHelper)) as IReportHelper;
                IReportParameter signParameter = reportHelper.GetSignReportParameter(reportParameter);
                foreach (CydaLixParameter param in parameterCollection)
                {
                    // Only the sign parameter of this collection that matches the helper's result
                    // by name is changed.
                    if (param.IsSign && signParameter.Name == param.Name)
                    {
                        // A literal sign such as "<=" or "like" is stored as is; only "!" inverts
                        // the current sign.
                        if (strSign != "!")
                        {
                            param.Value = strSign;
                        }
                        else
                        {
                            // Inversion swaps <> with =, < with >, and like with not like. Any
                            // other current sign, for example <=, cannot be inverted and throws.
                            switch (param.Value.ToString())
                            {
                                case "<>":
                                    param.Value = "=";
                                    break;
                                case "=":
                                    param.Value = "<>";
                                    break;
                                case "<":
                                    param.Value = ">";
                                    break;
                                case ">":
                                    param.Value = "<";
                                    break;
                                case "like":
                                    param.Value = "not like";
                                    break;
                                case "not like":
                                    param.Value = "like";
                                    break;
                                default:
                                    throw new Exception(string.Format("У параметра {0}  знак сравнения {1} нельзя инвертировать!", sqlParameter.Name, param.Value));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts one unescaped value text according to ParameterType and appends it. The text
        /// NULL, in any case and with surrounding spaces, appends a null value. Types other than
        /// Date, Number and String append nothing.
        /// </summary>
        static void setParamValue(string paramName, CydaLixParameter sqlParameter, string val)
        {
            if (val.Trim().ToUpper() == "NULL")
            {
                sqlParameter.Values.Add(null);
                return;
            }

            if (sqlParameter.ParameterType == RPrimitiveTypes.Date)
            {
                DateTime datetimeValue;

                var culture = System.Globalization.CultureInfo.InvariantCulture;
                var formatInfo = culture.DateTimeFormat;

                // The exact patterns are the invariant culture's patterns plus
                // DateTimeFormatForN14, so a 14-digit stamp of year, month, day, hour, minute and
                // second is accepted.
                var patterns = formatInfo.GetAllDateTimePatterns().ADD(ParameterExt.DateTimeFormatForN14);

                // Tries the exact invariant patterns first. Only then does it fall back to
                // DateTime.TryParse, which uses the current culture.
                if (DateTime.TryParseExact(val, patterns, culture, System.Globalization.DateTimeStyles.AssumeLocal, out datetimeValue))
                {
                    sqlParameter.Values.Add(datetimeValue);
                }
                else if (DateTime.TryParse(val, out datetimeValue)) { sqlParameter.Values.Add(datetimeValue); }
                else
                {
                    throw new System.Exception("Неправильно заданo значение параметра \"" + paramName + "\"" + "\n Не удалось привести \"" + val + "\" к типу Data");
                }
            }
            else if (sqlParameter.ParameterType == RPrimitiveTypes.Number)
            {
                decimal d;
                // Decimal.TryParse here uses the current culture, so the decimal separator depends
                // on the machine settings.
                if (Decimal.TryParse(val, out d)) 
                    sqlParameter.Values.Add(d);
                else
                {
                    throw new System.Exception("Неправильно заданo значение параметра \"" + paramName + "\"" + "\n Не удалось привести \"" + val + "\" к типу Число");
                }
            }
            else if (sqlParameter.ParameterType == RPrimitiveTypes.String)
            {
                sqlParameter.Values.Add(val);
            }

        }

        /// <summary>
        /// чистит вложенные строки
        /// </summary>
        public static List<string> WiseSplitParamererString(string input, char splitSign)
        {
            List<string> result = new List<string>();
            StringBuilder sb = new StringBuilder(input.Length);
            CydaLixQuery.CommType comType = CydaLixQuery.CommType.none;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                if ((c == '"') && (comType == CydaLixQuery.CommType.ecr))
                {
                    comType = CydaLixQuery.CommType.none;
                }
                else if ((c == '"') && (comType == CydaLixQuery.CommType.none))
                {
                    comType = CydaLixQuery.CommType.ecr;
                }

                else if ((c == splitSign) && (comType == CydaLixQuery.CommType.none))
                {
                    result.Add(sb.ToString());
                    sb.Clear();
                    continue;
                }
                sb.Append(c);
            }
            result.Add(sb.ToString());
            return result;
        }

        /// <summary>
        /// чистит вложенные строки
        /// </summary>
        public static List<string> WiseSplitParamererString1(string input)
        {
            List<string> result = new List<string>();

            CydaLixQuery.CommType comType = CydaLixQuery.CommType.none;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                if ((c == '"') && (comType == CydaLixQuery.CommType.ecr))
                {
                    comType = CydaLixQuery.CommType.none;
                }
                else if ((c == '"') && (comType == CydaLixQuery.CommType.none))
                {
                    comType = CydaLixQuery.CommType.ecr;
                }

                if ((comType == CydaLixQuery.CommType.none) && (c == '='))
                {
                    // The part before the '=' is returned untrimmed, and ParseParam trims the name
                    // afterwards.
                    result.Add(input.Substring(0, i));

                    string s = input.Substring(i + 1);
                    result.Add(s);
                    break;
                }
                else if ((comType == CydaLixQuery.CommType.none) && (c == '^'))
                {
                    int lastindexof = input.LastIndexOf('=');
                    // With no usable '=' the loop stops and the input is returned whole, which
                    // ParseParam rejects.
                    if (lastindexof <= 0)
                        break;

                    result.Add(input.Substring(0, lastindexof));

                    result.Add(input.Substring(lastindexof + 1));
                    break;
                }
            }

            if (result.Count == 0)
                result.Add(input);
            return result;
        }




        /// <summary>
        /// Inverse of EscapeReportParameter: it drops the quotes that open and close a quoted run
        /// and turns each doubled quote inside it into one quote. Example: "a""b" becomes a"b.
        /// Characters outside quotes are copied unchanged.
        /// </summary>
        public static string UnEscapeReportParameter(string str)
        {
            StringBuilder sb = new StringBuilder(str.Length);
            CydaLixQuery.CommType comType = CydaLixQuery.CommType.none;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if ((c == '"') && (comType == CydaLixQuery.CommType.ecr))
                {
                    // Inside quotes a doubled quote consumes both characters; the loop then
                    // appends the second one, because comType is still ecr.
                    if ((i < str.Length - 1) && (str[i + 1] == '"'))
                    {
                        i++;
                    }
                    else
                    {
                        comType = CydaLixQuery.CommType.none;
                        continue;
                    }
                }

                if ((c == '"') && (comType == CydaLixQuery.CommType.none))
                {
                    comType = CydaLixQuery.CommType.ecr;
                }
                else
                {
                    sb.Append(c);
                }

            }
            return sb.ToString();

        }

        /// <summary>
        /// Wraps the text in double quotes and doubles any inner quote when it contains ', ",
        /// comma, ; or ^, the characters the parser splits on or treats as quoting. Example: a,b
        /// becomes "a,b" and x"y becomes "x""y". Any other text is returned unchanged.
        /// </summary>
        public static string EscapeReportParameter(string str)
        {
            bool isEscaped = false;
            foreach (char c in str)
            {
                switch (c)
                {
                    case '\'':
                    case '"':
                    case ',':
                    case ';':
                    case '^':
                        isEscaped = true;
                        break;
                }
                if (isEscaped) break;
            }
            if (isEscaped)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append('"');
                foreach (char c in str)
                {
                    sb.Append(c);
                    if (c == '"') sb.Append('"');
                }
                sb.Append('"');
                return sb.ToString();
            }
            else
            {
                return str;
            }

        }

        /// <summary>
        /// Joins the escaped ToString of each item with commas. A null item adds only its
        /// separator: a, null, b gives a,,b. A leading null leaves no trace, so null, b gives just
        /// b.
        /// </summary>
        public static string EscapeEnumerable(IEnumerable en)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Object o in en)
            {
                if (sb.Length > 0) sb.Append(',');
                if (o != null)
                {
                    sb.Append(EscapeReportParameter(o.ToString()));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// существует ли такой параметр в строке
        /// </summary>
        public static bool ParametrExistInParametersString(string paramString, string parameterName)
        {
            bool exists = false;
            if (!String.IsNullOrEmpty(paramString.Trim()))
            {
                string[] parameters = paramString.Split(';');

                foreach (string s in parameters)
                {
                    if (String.IsNullOrEmpty(s.Trim()))
                        continue;
                    try
                    {
                        string par_att; string par_val;
                        string par = ParseParam(s, out par_att, out par_val);

                        exists = (parameterName == par);
                    }
                    catch
                    {
                        continue;
                    }
                    if (exists)
                        break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Always parses without the visibility filter. Failures are rethrown with the report name
        /// prepended when the collection has a report.
        /// </summary>
        public static void ParseParametersString(this CYDALIXCollection sqlCollection, string paramString, bool ignoreNotExsistingParam = false)
        {
            try
            {
                sqlCollection.Parameters.ParseParametersString(paramString, ignoreNotExsistingParam, false);
            }
            catch (Exception ex)
            {
                if ((sqlCollection.Report != null))
                    throw new Exception("Отчет " + sqlCollection.Report.Name + Environment.NewLine + ex.Message);
                else
                    throw ex;
            }

        }

        /// <summary>
        /// Очищает значения всех параметров включая дочерние
        /// </summary>
        public static void ClearParameters(this CYDALIXCollection sqlCollection)
        {
            // Sign parameters are left alone, so comparison signs survive the clearing.
            foreach (CydaLixParameter param in sqlCollection.Parameters)
            {
                if (!param.IsSign)
                    param.ClearValues();
            }
        }

        /// <summary>
        /// Rebuilds each entry with the attribute moved to the name side. Entries without an
        /// attribute get ^H when hided_readonly is true, otherwise ^R. Example with true:
        /// A=1;B^R?=2 becomes A^H=1;B^R?=2. Entries ParseParam cannot read are shown to the user
        /// and dropped. Values are copied raw, quotes included.
        /// </summary>
        public static string SetParameterAtribyte(string paramString, bool hided_readonly)
        {
            if (String.IsNullOrEmpty(paramString.Trim()))
                return paramString;

            string[] parameters = paramString.Split(';');
            StringBuilder sb = new StringBuilder();

            foreach (string s in parameters)
            {
                if (String.IsNullOrEmpty(s.Trim()))
                    continue;

                string paramAtrib = null;
                string paramValue = null;
                string par_name = null;

                try
                {
                    par_name = ParseParam(s, out paramAtrib, out paramValue);

                }
                catch
                {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Не могу разобрать \"" + s + "\""));
                    continue;
                }

                if (sb.Length > 0)
                    sb.Append(';');

                sb.Append(par_name);

                if (String.IsNullOrEmpty(paramAtrib))
                {
                    sb.Append('^');
                    if (hided_readonly)
                        sb.Append('H');
                    else
                        sb.Append('R');
                }
                else
                {
                    sb.Append('^');
                    sb.Append(paramAtrib);
                }

                sb.Append('=');
                sb.Append(paramValue);

            }
            return sb.ToString();
        }

        /// <summary>
        /// возвращает значения параметра
        /// string.Empty - если параметр отсутствует
        /// </summary>
        public static string GetParamValue(this CYDALIXCollection coll, string paramName)
        {
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrWhiteSpace(paramName))
            {
                CydaLixParameter param = coll.Parameters.GetByName(paramName, false);
                if (param != null)
                {
                    foreach (object o in param.Values)
                        sb.Append(o);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends to the existing values without clearing them. The value goes through ToString
        /// and is then parsed again by setParamValue for the parameter type. A null value becomes
        /// the NULL text and so a null entry.
        /// </summary>
        public static bool AddParamValue(this CYDALIXCollection coll, string paramName, object paramValue)
        {
            bool flag = false;
            if (!String.IsNullOrWhiteSpace(paramName))
            {
                CydaLixParameter param = coll.Parameters.GetByName(paramName, false);
                if (param != null)
                {
                    setParamValue(paramName, param, paramValue == null ? "NULL" : paramValue.ToString());
                }
            }
            return flag;
        }

        /// <summary>
        /// Replaces the values of each named parameter in turn. An unknown name throws after the
        /// earlier parameters have already been changed.
        /// </summary>
        public static void AddParamValues(this CYDALIXCollection coll, IEnumerable<INamedValue> param)
        {
            foreach (INamedValue nv in param)
            {
                CydaLixParameter rsp = coll.Parameters.GetByName(nv.Name, false);
                if (rsp == null)
                    throw new Exception("Не найден параметр " + nv.Name);

                rsp.Values.Clear();
                AddParamValue(coll, nv.Name, nv.Value);
            }
        }

        /// <summary>
        /// возвращает коллекцию параметров отчета в виде 
        /// </summary>
        public static IList<ICheckedNamedValue> GetParametersAsNamedValues(this CYDALIXCollection coll)
        {
            return GetParametersAsNamedValues(coll.Parameters);
        }

        /// <summary>
        /// Flattens the parameter tree into named values, naming children as parent.child with dots
        /// at every level. Example: child C of parent P becomes P.C. One value is passed as
        /// param.Value, several as the Values collection, and a parameter with no values adds
        /// nothing. Children are always included, but always with addEnabled false.
        /// </summary>
        public static IList<ICheckedNamedValue> GetParametersAsNamedValues(this CydaLixParameterCollection parameters, string parentName = null, bool addEnabled = false)
        {
            List<ICheckedNamedValue> namedValues = new List<ICheckedNamedValue>();
            if (parameters != null)
            {
                string name;
                foreach (CydaLixParameter param in parameters)
                {
                    if (string.IsNullOrWhiteSpace(parentName))
                        name = param.Name;
                    else
                        name = parentName + '.' + param.Name;

                    // With addEnabled every parameter also reports its enabled state as
                    // name.IsEnabled, and values of disabled parameters are included too.
                    if (addEnabled)
                        namedValues.Add(new RCheckedNamedValue(param.IsEnabled, name + ".IsEnabled"));


                    if (param.IsEnabled || addEnabled)
                    {
                        try
                        {
                            if (param.Values.Count > 0)
                            {
                                if (param.Values.Count == 1)
                                    namedValues.Add(new RCheckedNamedValue(param.Value, name));
                                else
                                    namedValues.Add(new RCheckedNamedValue(param.Values, name));
                            }
                        }
                        catch (Exception)
                        {
                            /*возвращает исключение если textbox.text=""*/
                        }

                    }


                    if (param.ChildParameters.Count > 0)
                        namedValues.AddRange(GetParametersAsNamedValues(param.ChildParameters, name, false));
                }

            }
            return namedValues;
        }

        /// <summary>
        /// Keeps only parameters not marked Deleted. Each IReportParameter is added directly as an
        /// INamedValueDescription.
        /// </summary>
        public static IList<INamedValueDescription> ToNamedValueDescription(this IEnumerable<IReportParameter> parameters)
        {
            List<INamedValueDescription> namedValueDescriptions = new List<INamedValueDescription>();
            foreach (IReportParameter parameter in parameters)
            {
                if (!parameter.Deleted)
                    namedValueDescriptions.Add(parameter);
            }
            return namedValueDescriptions;
        }


        #region
        /// <summary>
        /// возвращает зачения  параметров в формате
        /// имяпараметра=значение;имяпараметра=значение
        /// </summary>
        public static string GetParametersString(this CYDALIXCollection sqlCollection, bool filled, bool withoutAttr = false)
        {
            return GetParametersString(sqlCollection.Parameters, filled, withoutAttr);
        }

        public static string GetParametersString(this CYDALIXCollection sqlCollection)
        {
            return GetParametersString(sqlCollection.Parameters, false, false);
        }

        /// <param name="filled">если true то возвращает все знаачения параметров</param>
        public static string GetParametersString(this IEnumerable<CydaLixParameter> parameterCollection, bool filled = false, bool withoutAttr = false)
        {
            StringBuilder cydalix = new StringBuilder();
            foreach (CydaLixParameter param in parameterCollection)
            {
                if (param.IsSign)
                    continue;
                if ((param.Values.Count > 0) || (filled) || ((param.ChildParameters != null) && (param.ChildParameters.Count > 0)))
                {
                    if ((param.ChildParameters != null) && (param.ChildParameters.Count > 0))
                    {
                        cydalix.AppendFormat("{0}.IsEnabled={1};", param.Name, param.IsEnabled);
                        string child = GetParametersString(param.ChildParameters, filled, withoutAttr);
                        if (!string.IsNullOrEmpty(child))
                        {
                            // Each child entry gets the parent prefix, which also nests correctly
                            // for deeper levels because the child string is already prefixed.
                            string[] childString = child.Split(';');
                            foreach (string s in childString)
                            {
                                cydalix.AppendFormat("{0}.{1};", param.Name, s);
                            }
                        }
                    }
                    else
                        cydalix.Append(parametrValue(param, filled, withoutAttr));
                }
            }

            // Entries are written with a trailing ';', so the final one is trimmed off.
            return cydalix.ToString().Trim(';');
        }

        /// <summary>
        /// Variant of GetParametersString. virt keeps sign parameters. A leaf is also written when
        /// it is ReadOnly, or Hidden while hidden is true. Parents get no .IsEnabled entry, and
        /// child entries always carry attributes.
        /// </summary>
        public static string GetParametersStringExt(this IEnumerable<CydaLixParameter> parameterCollection, bool filled = false, bool virt = false, bool hidden = true, bool readOnly = true)
        {
            StringBuilder cydalix = new StringBuilder();
            foreach (CydaLixParameter param in parameterCollection)
            {
                if ((!virt) && (param.IsSign)) continue;

                if (((param.Hidden && hidden != false)) || ((param.ReadOnly) || (param.Values.Count > 0) || (filled) || ((param.ChildParameters != null) && (param.ChildParameters.Count > 0))))
                {
                    if ((param.ChildParameters != null) && (param.ChildParameters.Count > 0))
                    {
                        {

                            string child = GetParametersString(param.ChildParameters, filled);
                            if (!string.IsNullOrEmpty(child))
                            {
                                string[] childString = child.Split(';');
                                foreach (string s in childString)
                                {
                                    cydalix.AppendFormat("{0}.{1};", param.Name, s);
                                }
                            }
                        }
                    }
                    else
                    {
                        cydalix.Append(parametrValue(param, filled, false));
                    }
                }
            }
            return cydalix.ToString().Trim(';');
        }

        /// <summary>
        /// Formats one leaf as Name^ H R=value;, where the attribute part appears only when the
        /// parameter is Hidden or ReadOnly. Example: a hidden, read-only parameter X with value 5
        /// gives X^ H R=5;. A disabled parameter gives Name=; (an empty value, which the parser
        /// turns into cleared values), or nothing at all when filled is true.
        /// </summary>
        private static string parametrValue(CydaLixParameter parameter, bool filled, bool withoutAttr)
        {
            string val;
            if (parameter.IsEnabled)
            {
                if (parameter.OnlyOneValue)
                {
                    val = ParameterExt.EscapeReportParameter(parameter.Values.ToString());
                }
                else
                {
                    // The values text is split on commas and each piece is escaped on its own
                    // before being rejoined with commas.
                    string[] values = parameter.Values.ToString().Split(',');
                    val = ParameterExt.EscapeEnumerable(values);
                }
            }
            else
            {
                if (filled)
                    return String.Empty;

                val = String.Empty;
            }

            if (withoutAttr)
                return parameter.Name + "=" + val + ";";

            return
                parameter.Name +
                ((parameter.Hidden || parameter.ReadOnly) ? "^" + (parameter.Hidden ? " H" : String.Empty) + (parameter.ReadOnly ? " R" : String.Empty) : String.Empty) +
                "=" + val + ";";
        }

        #endregion


        #region polimorf

        /// <summary>
        /// Case-sensitive, exact comparison against each ColumnName.
        /// </summary>
        public static bool HasColumn(this CYDALIXCollection collection, string name)
        {
            foreach (DataColumn col in collection.Columns)
            {
                if (col.ColumnName == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches only the top-level parameters, with a case-sensitive name comparison.
        /// </summary>
        public static bool HasParameter(this CYDALIXCollection SQLCollection, string Name)
        {
            foreach (CydaLixParameter parameter in SQLCollection.Parameters)
            {
                if (parameter.Name == Name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first top-level parameter whose name matches exactly, or null when there is
        /// none.
        /// </summary>
        public static CydaLixParameter GetParameter(this CYDALIXCollection SQLCollection, string Name)
        {
            foreach (CydaLixParameter parameter in SQLCollection.Parameters)
            {
                if (parameter.Name == Name)
                    return parameter;
            }
            return null;
        }

        #endregion

        #region Polimorf2

        /// <summary>
        /// Errors are logged, and their message is returned as text instead of being thrown.
        /// Callers must not assume the result is a query.
        /// </summary>
        public static string GetQueryText(this CYDALIXCollection sqlCollection, bool replaceParam = true)
        {
            try
            {
                var sqlQuery = sqlCollection.SqlQuery;
                return sqlQuery.GetQueryText(replaceParam);
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка формирования текста запроса ", ex));
                return "Ошибка формирования текста запроса " + ex.Message;
            }
        }

        /// <summary>
        /// Returns null for a null collection. A parameter whose Value getter throws is still
        /// listed, with a null value. Only top-level parameters are included.
        /// </summary>
        public static List<INamedValue> SqlParametersToNamedValues(CYDALIXCollection sqlCollection)
        {
            List<INamedValue> ret = null;
            if (sqlCollection != null)
            {
                ret = new List<INamedValue>();
                object objVal;

                foreach (CydaLixParameter p in sqlCollection.Parameters)
                {
                    objVal = null;
                    try
                    {
                        objVal = p.Value;
                    }
                    catch { }
                    ret.Add(new NamedValue(objVal, p.Name));
                }
            }
            return ret;
        }

        #endregion

        #region keyN14

        /// <summary>
        /// Built on first access and then shared. Lookups ignore case, so gl_dcid also matches.
        /// </summary>
        public static HashSet<String> N02Parameters
        {
            get
            {
                if (_n02Parameters == null)
                {
                    _n02Parameters = new HashSet<string>(comparer: StringComparer.OrdinalIgnoreCase, collection:new string[] { 
                            "GL_DCID", 
                            "GL_DCTP" ,
                            "GL_DWID" ,
                            "GL_SDID" ,
                            "GL_SDTP" ,
                            "GL_SWID" ,
                            "GL_FDID" 
                          });
                }
                return _n02Parameters;
            }
        }

        /// <summary>
        /// Case-insensitive membership test against N02Parameters.
        /// </summary>
        internal static Boolean IsParameterNeedN02(this String paramName)
        {
            return N02Parameters.Contains(paramName);
        }

        #endregion

        public static String VirtualParameterSign = "_`sign`_";

        /// <summary>
        /// Extra exact date pattern tried first in setParamValue. Because the field is public and
        /// mutable, changing it changes how every Date value is parsed.
        /// </summary>
        public static String DateTimeFormatForN14 = "yyyyMMddHHmmss";


    }
}
