/*
 * Computes a phase parameter's value from its expression, written in C# or PL/SQL, and wraps it in
 * a DataTypeWrapper of the requested parameter type. A numeric literal is taken directly on both
 * paths, and on the C# path so is a boolean literal; nothing is compiled or executed for them.
 * Otherwise the C# path compiles a generated IValueReturner class once and caches it on the
 * parameter. The PL/SQL path runs an anonymous block on every call and reads the value back
 * through a typed output bind. Failures are rethrown with the operation ID, the phase ID and the
 * parameter name.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace QUARATOR.Core.OperationEngine
{
	internal class ValueReturner:UserDynamicCompiling
	{
		/// <summary>
		/// Конструктор. 
		/// </summary>
		public ValueReturner():base()
		{
		}
		/// <summary>
		/// Получение результта вычисления значения параметра операции
		/// на языке C#
		/// </summary>
		/// <param name="phaseParamInOperation">ПараметрФазыВОперации</param>
		/// <param name="typeParam">Тип параметра</param>
		/// <param name="ScrState">Состояние ВнутО</param>
		/// <returns>Результат вычисления выражения</returns>
		public DataTypeWrapper GetCSharpResult(ITypicalPhaseParameterInOperation phaseParamInOperation, 
			TypeOfParameter typeParam, IScriptState ScrState)
		{
			DataTypeWrapper result = null;
			object oval_result = null;
			string methodBody = phaseParamInOperation.Expression; // тело выражения.
			ITypicalPhaseInOperation phaseInOperation = phaseParamInOperation.TypicalPhaseInOperation; 

			// need_compile stays true unless the expression is a literal of the parameter's own
			// type.
			bool need_compile= true;
			decimal decNumVal;
			// decimal.TryParse uses the current culture here, so whether "1.5" counts as a literal
			// depends on the culture's decimal separator.
			if (typeParam == TypeOfParameter.Num && decimal.TryParse( methodBody, out decNumVal))
			{
				oval_result = decNumVal;
				need_compile = false;
			}
			if (need_compile && typeParam== TypeOfParameter.Logical)
			{
				bool boolVal; 
				// bool.TryParse accepts only "true" or "false", ignoring case and surrounding
				// whitespace, so "1" still goes to the compiler.
				if(bool.TryParse( methodBody, out boolVal))
				{
					oval_result = boolVal; 
					need_compile = false;
				}
			}
			// A quoted string is rewritten but still compiled: 'abc' becomes "abc", and '' becomes
			// an empty C# string. The length check keeps a lone quote out of this branch.
			if (need_compile && typeParam == TypeOfParameter.Str &&
				methodBody.Length > 1 && methodBody[0] == '\'' &&
				methodBody[methodBody.Length-1] =='\'')
			{
				// Строковая константа в одиночных кавычках
				// в С# события - только в кавычках "
				methodBody = "\"" + methodBody.Substring(1, methodBody.Length-2) + "\"";
			}
			if (need_compile)
			{
				// The cache lives on the concrete RTypicalPhaseParameterInOperation, reached
				// through an 'as' cast.
				IValueReturner pphaseParam_ValueReturner =
					((phaseParamInOperation as RTypicalPhaseParameterInOperation).ValueReturner); 
				// Compilation happens only once per parameter object; later calls reuse the
				// instance with a new state.
				if (pphaseParam_ValueReturner == null)
				{
					// Компилируем если условие еще не проверялось. Неоптимально.
					string nmspace = "DynamicCompileChecker";
					string methodName = "ParameterValueExecution";
					StringBuilder methodText = new StringBuilder();
					methodText.AppendLine(base.UsingText);
					methodText.AppendLine("namespace " + nmspace);
					methodText.AppendLine("{");
					methodText.AppendLine("\tpublic class " + methodName + " : IValueReturner" );
					methodText.AppendLine("\t{");
					methodText.AppendLine("\t\tpublic object GetResult(IScriptState SS)" );
					methodText.AppendLine("\t\t{");
					// Wraps the expression in the Convert call for its type; any other type is
					// left unwrapped. From here on methodBody holds the wrapped text, which the
					// exceptions below report; a later call that uses the cache reports the
					// unwrapped text instead.
					switch (typeParam)
					{
						case TypeOfParameter.Num: methodBody ="Convert.ToDecimal("+methodBody+")"; break;
						case TypeOfParameter.Logical: methodBody="Convert.ToBoolean("+methodBody+")"; break;
						case TypeOfParameter.Str: methodBody="Convert.ToString("+methodBody+")";break;
						case TypeOfParameter.Datetime:methodBody="Convert.ToDateTime("+methodBody+")";break;
					}
					methodText.AppendLine("\t\t\tobject code = " + methodBody + ";" ); 
					methodText.AppendLine("\t\t\treturn code;");
					methodText.AppendLine("\t\t}");
					methodText.AppendLine("\t}");
					methodText.AppendLine("}");

					CSharpDynamicExecution csc = new CSharpDynamicExecution();
					Assembly assembly = null;
					object impl = null; 
					try
					{
						assembly = csc.Compile(methodText.ToString(), base.ReferencedAssemblies);
					}
					catch (Exception ex)
					{
						throw new RParameterExpressionCompileException(methodBody, 
							phaseInOperation.TypicalOperation.ID, phaseInOperation.IdInOperation, 
							phaseParamInOperation.TypicalPhaseParameter.Name, ex); 
					}
					// This type name must match the namespace and class name written into the
					// generated source above.
					impl = assembly.CreateInstance(nmspace + "." + methodName);
					pphaseParam_ValueReturner = impl as IValueReturner; 
					(phaseParamInOperation as
						RTypicalPhaseParameterInOperation).ValueReturner = pphaseParam_ValueReturner;
				}
				try
				{
					oval_result = pphaseParam_ValueReturner.GetResult(ScrState);
				}
				catch (Exception ex)
				{
					throw new RParameterExpressionEvaluateException(methodBody, 
						phaseInOperation.TypicalOperation.ID, phaseInOperation.IdInOperation, 
						phaseParamInOperation.TypicalPhaseParameter.Name, ex);
				}
			}

			try
			{
				// Literal and computed values go through the same conversion; if it fails, the
				// exception reports the raw value.
				result = ROperationEngineBase.GetDataTypeWrapper(oval_result, typeParam);
			}
			catch (Exception ex)
			{
				throw new RIncorrectParameterValueException(phaseInOperation.TypicalOperation.ID,
					phaseInOperation.IdInOperation, oval_result, phaseParamInOperation.TypicalPhaseParameter.Name, ex);
			}
			return result;
		}

		/// <summary>
		/// Получение результта вычисления значения параметра операции
		/// на языке PL/SQL
		/// </summary>
		/// <param name="phaseParamInOperation">ПараметрФазыВОперации</param>
		/// <param name="typeParam">Тип параметра</param>
		/// <param name="ScrState">Состояние в выполнении операции</param>
		/// <param name="provider">Поставщик сохранения</param>
		/// <returns>Результат вычисления выражения</returns>
		public DataTypeWrapper GetPLSQLResult(ITypicalPhaseParameterInOperation phaseParamInOperation, 
           TypeOfParameter typeParam,
			IScriptState ScrState,
			IRSaveProvider provider)
		{
			DataTypeWrapper result = null;
			string methodBody = phaseParamInOperation.Expression; // тело выражения.
			ITypicalPhaseInOperation phaseInOperation = phaseParamInOperation.TypicalPhaseInOperation; 
			// rpval is the output bind named cond that the block assigns. For a numeric literal it
			// is filled directly and no block runs.
			RSavedParam rpval = new RSavedParam();
			rpval.Name = "cond";
			rpval.Direct = ParameterDirection.Output;
			bool need_compile= true;
			decimal decNumVal;
			// Only numeric literals take this shortcut on the PL/SQL path; boolean and string
			// literals are still executed.
			if (typeParam == TypeOfParameter.Num && decimal.TryParse( methodBody, out decNumVal))
			{
				rpval.Value = decNumVal;
				need_compile = false;
			}
			if (need_compile)
			{
				StringBuilder command = new StringBuilder();
				command.Append("declare "); 
				command.Append("SS fcScriptState;");
				command.Append("begin "); 
				command.Append("RMON.Init_SSNew2(SS,:OPID,:PRID,0,:PHID,:PHPV,:SEID,:OPDT,:ODDT,:EMID,:OFID,:OWID,:IDTP,:GRFL,:ROLLBACK,:OPTP,:OPID_EMID,:OPID_OWID,:OPID_OFID,0,0);");
				// The expression is assigned straight to the bind, so it must be a PL/SQL
				// expression whose type fits the bind configured below.
				command.Append(" :cond := " + methodBody + "; end;");
				string query =command.ToString();
				
				// This overload receives only the state, whereas the condition checker also passes
				// the phase.
				List<ISavedParam> lstParams = SavedParametersListSSFormer.FormScriptState(ScrState);
				switch (typeParam)
				{
					case TypeOfParameter.Str:
						rpval.OraType = DbParameterType.Varchar2;
						rpval.TypeVal = typeof(string); 
						// Strings are bound with Size 32000.
						rpval.Size =32000; 
						break; 
					case TypeOfParameter.Num:
						rpval.OraType = DbParameterType.Decimal;
						rpval.TypeVal = typeof(decimal); 
						break;
					// Logical results come back as a decimal, and GetDataTypeWrapper receives that
					// number rather than a bool.
					case TypeOfParameter.Logical:
						rpval.OraType = DbParameterType.Decimal;
						rpval.TypeVal = typeof(decimal);
						break; 
					case TypeOfParameter.Datetime:
						rpval.OraType = DbParameterType.Date;
						rpval.TypeVal = typeof(DateTime); 
						break; 
					default:
						rpval.OraType = DbParameterType.Varchar2;
						rpval.TypeVal = typeof(string);
						rpval.Size =32000; 
						break; 
				}
				lstParams.Add(rpval); 

				RPLSQLAnonumousBlockAdapter adapter = new RPLSQLAnonumousBlockAdapter(query, false, 
					lstParams);
				try
				{
					adapter.Execute(provider);
				}
				catch (Exception ex)
				{
					throw new RParameterExpressionEvaluateException(methodBody, 
						phaseInOperation.TypicalOperation.ID, phaseInOperation.IdInOperation, 
						phaseParamInOperation.TypicalPhaseParameter.Name, ex);
				}
			}

			// A NULL from the block is passed on as null rather than DBNull, so the wrapper for
			// the type is built from null.
			if (rpval.Value != DBNull.Value)
			{
				result = ROperationEngineBase.GetDataTypeWrapper(rpval.Value, typeParam);
			}else
			{
				result = ROperationEngineBase.GetDataTypeWrapper(null, typeParam);
			}
			return result;
		}

	}
}
