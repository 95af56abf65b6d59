/*
 * Renders a named query parameter as SQL text. During execution, enabled values become bind
 * references obtained from sqlQuery.AddNextValue, or literal text when AsIs is set. When only text
 * is generated, a parameter that is not IsSign gets a placeholder value of its type so the query
 * shape can be built without real data. Multiple values are comma-joined, a lone NULL is typed
 * with to_number or to_date, and output containing bind references is wrapped in parentheses,
 * which RConditionExpression later strips and splits. IfEmptyString is emitted when there are no
 * values; when it is set and there are several values, those values are written as inline literals
 * instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
namespace QUARATOR.Collection.Builder
{
    public class RParameterExpression : RExpression, IParameterExpression
    {
        private string m_sParameterName;        
        private bool m_bAsIs;
        private string m_sIfEmptyString;
       

        /// <summary>
        /// The setter trims the name. The constructors skip a null name, so the name stays non-null
        /// when it is set through them.
        /// </summary>
        public string ParameterName
        {
            get
            {
                return m_sParameterName;
            }
            set
            {
                m_sParameterName = value.Trim();
            }
        }

        public RParameterExpression()
        {
            m_sParameterName = string.Empty;            
            m_sIfEmptyString = string.Empty;
            m_bAsIs = false;
        }

        public RParameterExpression(string paramName)
            : this()  // вызов от RParameterExpression()
        {            
            if (paramName != null)
            {
                this.ParameterName = paramName;
            }
        }
        
        /// <summary>
        /// A null ifEmptyString is ignored, which keeps the empty default.
        /// </summary>
        public RParameterExpression(string paramName, string ifEmptyString) : this(paramName)
        {                      
            if (ifEmptyString != null)
            {
                this.m_sIfEmptyString = ifEmptyString;
            }
        }

        public RParameterExpression(string paramName, string ifEmptyString, bool asIs): this(paramName, ifEmptyString)
        {
            m_bAsIs = asIs;
        }                       

        /// <summary>
        /// When AsIs is true, string literals are not quoted and bound values are written directly
        /// as text instead of as bind references.
        /// </summary>
        public bool AsIs
        {
            get
            {
                return m_bAsIs;
            }
            set
            {
                m_bAsIs = value;
            }
        }

        /// <summary>
        /// Unlike the constructor, this setter accepts null.
        /// </summary>
        public string IfEmptyString
        {
            get
            {
                return m_sIfEmptyString;
            }
            set
            {
                m_sIfEmptyString = value;
            }
        }
       
        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            StringBuilder rez = new StringBuilder(100);
            string tempRez = string.Empty;
            bool hasComplexRez = false;
            // The parameter must exist in the collection. A failure while reading Values is only
            // logged, but IsEnabled and ParameterType below are read without a guard.
            var param = parameters[this.ParameterName];
            RValueCollection paramValues = null;
            try
            {
                paramValues = param.Values;
            }
            catch (Exception ex)
            {
                QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }

            // A disabled parameter loses its values during execution, so the output falls through
            // to IfEmptyString.
            if (forExec)
            {
                if (!param.IsEnabled)
                    paramValues = null;    // параметры обязательно должны быть в коллекции
            }
            else
            {
                // Each call makes a fresh placeholder: a new GUID string, the current tick count,
                // or DateTime.MaxValue. Other types leave the collection empty, so IfEmptyString
                // is used.
                if (!param.IsSign)
                {                    
                    // генерация параметров для того, чтоб сформировать тексты запросов без вызова процедур/функций
                    paramValues = new RValueCollection(param.ParameterType);
                    switch (param.ParameterType)
                    {
                        case RPrimitiveTypes.String:
                            paramValues.Add(Guid.NewGuid().ToString());
                            break;
                        case RPrimitiveTypes.Number:
                            paramValues.Add(DateTime.Now.Ticks);
                            break;
                        case RPrimitiveTypes.Date:
                            paramValues.Add(DateTime.MaxValue); // max дата, чтоб не превулив указанную дату (например дату начала срока действия договора: с 18-10-2013 по '')
                            break;
                    }                    
                }
                else
                    paramValues = param.Values;
            }

            if ((paramValues != null) && (paramValues.Count > 0))
            {                
                // This is the inline-literal path. Null and DBNull values are skipped rather than
                // written as NULL. Example: string values O'Neil and A* give "'O''Neil','A%'".
                if ((paramValues.Count > 1) && (!string.IsNullOrEmpty(this.IfEmptyString))) //если в параметрах несколько значений и определено - чего выводить если нет значений
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < paramValues.Count; i++)
                    {
                        string stemp = string.Empty;
                        if (i > 0 && sb.Length > 0)
                        {                            
                            sb.Append( ",");
                        }

                        if ((paramValues[i] != null) && (paramValues[i] != DBNull.Value))
                        {
                            switch (param.ParameterType)
                            {
                                case RPrimitiveTypes.String:
                                    stemp = paramValues[i].ToString();
                                    if (!this.AsIs)
                                        stemp = "'" + stemp.Replace("'", "''") + "'";
                                    break;
                                case RPrimitiveTypes.Number:
                                    // The decimal comma is replaced by a dot, so "3,5" from a
                                    // comma-decimal culture becomes "3.5".
                                    stemp = paramValues[i].ToString().Replace(",", ".");
                                    break;
                                case RPrimitiveTypes.LONGVARCHARType:
                                    stemp = Convert.ToDecimal(paramValues[i]).ToString().Replace(",", ".");
                                    break;
                                case RPrimitiveTypes.Date:
                                    DateTime dt = (DateTime)paramValues[i];
                                    // The date is formatted with the invariant culture and a fixed
                                    // day-month-year pattern, matching the to_date format mask.
                                    stemp = "to_date('" + dt.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "', 'dd-MM-yyyy hh24:mi:ss')";
                                    break;
                                default:
                                    stemp = paramValues[i].ToString();
                                    break;
                            }

                            // The replacement runs on the whole formatted text, quotes included.
                            stemp = stemp.Replace('*', '%');
                            sb.Append(stemp);
                        }                        
                    }


                    // If every value was null, nothing was appended and IfEmptyString is used.
                    if (sb.Length > 0)
                        rez.Append(sb.ToString());
                    else rez.Append(this.IfEmptyString);
                }
                else
                { 
                    // This is the bind path. Null and DBNull are written as NULL. Any other value
                    // is bound and the result is marked for parentheses. For example, two values
                    // render as "(:x,:y)", where x and y are the names returned by AddNextValue.
                    for (int i = 0; i < paramValues.Count; i++)
                    {
                        string sVal = string.Empty;
                        if (i > 0 && rez.Length > 0)
                        {
                            rez.Append(",");
                        }
                        if ((paramValues[i] == null) || (paramValues[i] == DBNull.Value))
                        {
                            if ((paramValues[i] == null) || (paramValues[i] == DBNull.Value))
                            {
                                sVal = "NULL";
                            }
                            else
                            {
                                hasComplexRez = true;
                                sVal = GetStringValue(param, this.AsIs, paramValues[i]);
                            }                            
                            sVal = sVal.Replace('*', '%');
                            rez.Append(sVal);
                        }
                        else
                        {
                            if (paramValues[i] != null)
                            {
                                hasComplexRez = true;
                                object val = paramValues[i];
                                sVal = val as string;
                                if (!string.IsNullOrEmpty(sVal))
                                {
                                    // A string value has '*' turned into '%' and is trimmed before
                                    // it is bound or written.
                                    sVal = sVal.Replace('*', '%');
                                    val = sVal.Trim();
                                }
                                if (!this.AsIs)
                                {
                                    // AddNextValue registers the value with the query and returns
                                    // the reference name used after the colon.
                                    string refName = sqlQuery.AddNextValue(val);
                                    rez.Append(":" + refName);                                    
                                }
                                else
                                {
                                    // AsIs is the same for every value of this expression, so AsIs
                                    // output is never wrapped in parentheses.
                                    hasComplexRez = false;  //если выводим просто текст то убираем скобки
                                    rez.Append(val); // если слово в кавычках то это просто подстановка
                                }
                            }
                        }                        
                    }
                }                
            }
            else
            {
                rez.Append(this.IfEmptyString);
            }            
         
            tempRez = rez.ToString(); 

            // The result is exactly "NULL" only for a single null value. It is typed as
            // to_number(NULL) or to_date(NULL), which RConditionExpression recognises as NULL
            // forms.
            if (tempRez == "NULL")
            {
                switch (param.ParameterType)
                {                    
                    case RPrimitiveTypes.Number:
                    case RPrimitiveTypes.LONGVARCHARType:
                        tempRez = "to_number("+tempRez+")";
                        break;
                    case RPrimitiveTypes.Date:  
                        tempRez = "to_date(" + tempRez + ")";
                        break;                    
                }
            }

            if (hasComplexRez)
            {
                tempRez = "(" + tempRez + ")";
            }
            return tempRez;
        }

        /// <summary>
        /// Formats one value as an inline literal, the same way the multi-value path does but
        /// without the '*' replacement. val must not be null because ToString is called on it
        /// directly.
        /// </summary>
        internal static string GetStringValue(CydaLixParameter param, bool asIs, object val)
        {
            string sVal;
            switch (param.ParameterType)
            {
                case QUARATOR.Business.TypeManager.RPrimitiveTypes.String:
                    sVal = val.ToString();
                    if (!asIs)
                        sVal = "'" + sVal.Replace("'", "''") + "'";
                    break;
                case QUARATOR.Business.TypeManager.RPrimitiveTypes.LONGVARCHARType:
                    sVal = Convert.ToDecimal(val).ToString().Replace(",", ".");
                    break;
                case QUARATOR.Business.TypeManager.RPrimitiveTypes.Number:
                    sVal = val.ToString().Replace(",", ".");
                    break;
                case QUARATOR.Business.TypeManager.RPrimitiveTypes.Date:
                    DateTime dt = (DateTime)val;
                    sVal = "to_date('" + dt.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "', 'dd-MM-yyyy hh24:mi:ss')";
                    break;
                default:
                    sVal = val.ToString();
                    break;
            }
            return sVal;
        }
    }  

}
