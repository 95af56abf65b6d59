namespace QUARATOR.Core.OperationEngine {
    using System;

    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;

    using QUARATOR.Core;
    using QUARATOR.Core.EventChannel;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;

    /// <summary>
    /// Helpers for operation scripts. The Sal-prefixed members copy the names of Gupta SAL string
    /// and date functions so ported scripts keep their calls.
    /// </summary>
    public interface IGlobal{
        /// <summary>
        /// Nullable: returns null when no value can be read.
        /// </summary>
        int? GetCurrencyN03(IScriptState ScSt);
        string SalStrLeftX(string str,int length);
        string SalFmtFormatDateTime(DateTime d, string format);
        int SalStrScan(string str1, string str2);
        DateTime SalStrToDate(string str);
        decimal SalStrToNumber(string str);        
        string GetParam_N03(IScriptState ScSt, string sField);
        string GetParam_N52(IScriptState ScSt, string sField);

        /// <summary>
        /// Возвращает дату начала опердня
        /// </summary>
        DateTime? GetParamD(string p_sPRNM);
        
        ///<summary>Возвращает строковый параметр текущей операции</summary>
        ///<param name="str">Имя требуемого параметра</param>
        ///<return>Запрашиваемый параметр</return>
        string GetParamS(string str);
        
        ///<summary>Возвращает численный параметр операции</summary>
        ///<param name="str">Имя требуемого параметра</param>
        ///<return>Запрашиваемый параметр</return>
        decimal? GetParamN(string str);
        
        ///<summary>Сравнивает числовое выражение с нулем</summary>
        ///<param name="d">Проверяемое числовое выражение</param>
        ///<return>Если параметр <paramref name="d"/> равен 0, то возвращается 'true', в противном случае возвращается 'false'</return>
        bool Is0(decimal? d);
        
        ///<summary>Преобразует параметр в символьный вид</summary>
        ///<param name="d">Целый аргумент</param>
        ///<return>Символьное представление параметра</return>
        string ItoA(double d);
        
        ///<summary>Преобразует параметр в символьный вид</summary>
        ///<param name="d">Аргумент аргумент</param>
        ///<return>Символьное представление параметра</return>
        string ItoA(decimal d);
        
        ///<summary>Преобразует символьный параметр в целое число</summary>
        ///<param name="str">Исходный символьный параметр</param>
        ///<return>Целочисленное значение исходного символьного параметра</return>
        decimal AtoI(string str);
        
        /// <summary>
        /// Values of the current session that scripts can read.
        /// </summary>
        decimal nMember_ID { get;}
        string sOperatorName { get;}
    }
}
