/*
 * Parses delimited strings of variable codes and values into ordered collections of
 * RFileSluiceVariableValue items. FillFromString does the splitting and looks up each code as a
 * sluice variable. GetVariablesValueFromString uses '~' between items and '`' between code and
 * value. GetDialogVariablesFromString uses ',' and '.' and then maps each value to a report
 * parameter. CreateString writes a string collection back out with the given separators, in
 * OrderNumber order.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Management.ReportQueryManager;
using QUARATOR.Business.TypeManager.Report;
using System.Linq.Expressions;


namespace QUARATOR.ExternalSystem
{
    /// <summary>
    /// One parsed entry: the resolved variable, its value, and its position among the accepted
    /// entries of the source string.
    /// </summary>
    public class RFileSluiceVariableValue<T> : RBaseObject
    {
        RPostVariable _Variable;
        T _Value;
        int _OrderNumber;

        public RFileSluiceVariableValue() : base(true) { }

        public RFileSluiceVariableValue(RPostVariable variable, T value, int orderNumber) : this() 
        {
            Variable = variable;
            Value = value;
            OrderNumber = orderNumber;
        }

        public RPostVariable Variable
        {
            get
            {
                return _Variable;
            }
            set
            {
                _Variable = value;
                RaisePropertyChanged<RPostVariable>(() => Variable);
            }
        }

        public T Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                RaisePropertyChanged<T>(() => Value);
            }
        }

        public int OrderNumber
        {
            get
            {
                return _OrderNumber;
            }
            set
            {
                _OrderNumber = value;
                RaisePropertyChanged<int>(() => OrderNumber);
            }
        }
    }

    public class RFileSluiceVariableValueCollection<T> : RBaseObjectCollection<RFileSluiceVariableValue<T>>
    {
        public RFileSluiceVariableValueCollection()
        { }

        public static RFileSluiceVariableValueCollection<string> GetVariablesValueFromString(string stringValue, bool addNotFoundVariable)
        {
            return FillFromString(stringValue, "~", "`", addNotFoundVariable);
        }

        /// <summary>
        /// Each value is treated as a report parameter name, and the variable code is used when the
        /// value is empty. For example, "X.p1,Y" maps X to the parameter named p1 and Y to a
        /// parameter named Y. The addNotFoundVariable flag governs both unknown codes and unmatched
        /// parameter names.
        /// </summary>
        public static RFileSluiceVariableValueCollection<RReportParameter> GetDialogVariablesFromString(string stringValue, CydaLixReport report, bool addNotFoundVariable)
        {
            var res = new RFileSluiceVariableValueCollection<RReportParameter>();
            var tmpVariables = FillFromString(stringValue, ",", ".", addNotFoundVariable);
            RReportParameter tmpParam;
            RFileSluiceVariableValue<RReportParameter> tmpVariable;

            foreach (var rFileSluiceVariable in tmpVariables)
            {
                var reportParameterName = rFileSluiceVariable.Value;
                if (string.IsNullOrEmpty(reportParameterName))
                {
                    reportParameterName = rFileSluiceVariable.Variable.Code;
                }
                // Takes the first parameter whose metadata name matches exactly, or null when none
                // matches.
                tmpParam = report.Parameters.Where(p => p.ParameterMetaData.Name == reportParameterName).FirstOrDefault();

                tmpVariable =
                    new RFileSluiceVariableValue<RReportParameter>(rFileSluiceVariable.Variable, tmpParam, rFileSluiceVariable.OrderNumber);

                // A matched parameter is kept in every case. An unmatched one is kept, with a null
                // parameter, only when addNotFoundVariable is true.
                if ((tmpParam != null) || ((tmpParam == null) && (addNotFoundVariable != false)))
                {
                    res.Add(tmpVariable);
                }

            }

            return res;
        }

        /// <summary>
        /// Each character of a separator string is a separator on its own, and empty pieces are
        /// dropped at both levels, so "A`1~~B`2~" gives (A,"1",0) and (B,"2",1). Within an item the
        /// first piece is the code and the second is the value; further pieces are ignored, and "A"
        /// alone gives an empty value.
        /// </summary>
        private static RFileSluiceVariableValueCollection<string> FillFromString(string stringValue, string separator1, string separator2, bool addNotFoundVariable)
        {
            RFileSluiceVariableValueCollection<string> res = new RFileSluiceVariableValueCollection<string>();

            string[] vals = stringValue.Split(separator1.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            int order = 0;

            string tmpCode;
            string tmpVal;
            string[] param;
            RPostVariable tmpVar;
            RFileSluiceVariableValue<string> tmpValue;
            foreach (string tmpItem in vals)
            {
                tmpCode = string.Empty;
                tmpVal = string.Empty;
                param = tmpItem.Split(separator2.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (param.Length >= 1)
                {
                    tmpCode = param[0];
                }
                if (param.Length >= 2)
                {
                    tmpVal = param[1];
                }

                if (!string.IsNullOrEmpty(tmpCode))
                {
                    // An unknown code is dropped, or kept as an error variable when
                    // addNotFoundVariable is true.
                    tmpVar = RFileSluiceSetting.GetSluiceVariableByCode(tmpCode);

                    if (tmpVar == null)
                    {
                        if (addNotFoundVariable)
                        {
                            tmpVar = RPostVariable.GetErrorVariable(tmpCode);
                        }
                    }

                    if (tmpVar != null)
                    {
                        tmpValue = new RFileSluiceVariableValue<string>(tmpVar, tmpVal, order);
                        res.Add(tmpValue);

                        // The counter advances only for added entries, so OrderNumber runs 0, 1,
                        // 2… even when codes are skipped.
                        order++;
                    }

                }
            }

            return res;
        }

        /// <summary>
        /// Writes code, separator2, value and separator1 for each entry. This leaves a trailing
        /// separator1, which FillFromString drops when parsing. Error variables are written only
        /// when addNotFoundVariable is true.
        /// </summary>
        private static string CreateString(RFileSluiceVariableValueCollection<string> cols, string separator1, string separator2, bool addNotFoundVariable)
        {
            var res = new StringBuilder();
            foreach (var rFileSluiceVariable in cols.OrderBy(o => o.OrderNumber))
            {
                if ((!rFileSluiceVariable.Variable.IsError) || (rFileSluiceVariable.Variable.IsError && addNotFoundVariable != false))
                {
                    res.Append(rFileSluiceVariable.Variable.Code);
                    res.Append(separator2);
                    res.Append(rFileSluiceVariable.Value);
                    res.Append(separator1);
                }
            }

            return res.ToString();
        }

    }
}
