/*
 * Evaluates a phase's condition within a typical operation, written in C# or in PL/SQL, and
 * returns whether it holds. An empty condition always yields true. The C# path wraps the
 * expression in a generated class implementing IValueReturner, compiles it once and caches the
 * instance on the condition. The PL/SQL path builds and runs an anonymous block on every call and
 * reads back a 0/1 output value. Compile and evaluation failures are rethrown together with the
 * expression, the typical operation ID and the phase's ID in the operation.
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
	/// <summary>
	/// UsingText and ReferencedAssemblies come from UserDynamicCompiling; the generated C# source
	/// starts with that text and compiles against those assemblies.
	/// </summary>
	internal class PredicateChecker:UserDynamicCompiling
	{
		/// <summary>
		/// Конструктор. 
		/// </summary>
		public PredicateChecker():base()
		{
		}
		/// <summary>
		/// Получение результа вычисления условия пререхода фазы
		/// результат типа bool в C#
		/// </summary>
		/// <param name="phaseInOperation">ФазаВОперации</param>
		/// <param name="ScrState">Состояние в выполнении операции</param>
		/// <returns>Результат вычисления выражения</returns>
		public bool GetCSharpResult(RTypicalPhaseInOperation phaseInOperation, IScriptState ScrState)
		{
			// Starts as true so that a phase with an empty condition always passes.
			bool result = true;
			RTypicalPhaseInOperationCondition cond = phaseInOperation.Condition;
			if (!cond.IsEmpty)
			{
				string methodBody = cond.Expression; // тело выражения.
				// Normalizes quotes and lone '=' signs before the text is spliced into C# source
				// (see PrepareCSharpExpression).
				methodBody = PrepareCSharpExpression(methodBody);
				IValueReturner cond_ValueReturner = cond.ValueReturner;
				// Compilation happens only the first time this condition object is evaluated;
				// later calls reuse the cached instance with the new state.
				if (cond_ValueReturner == null)
				{
					// Компилируем если условие еще не проверялось. Неоптимально.
					string nmspace = "DynamicCompileChecker";
					string methodName = "ConditionValueExecution";
					StringBuilder methodText = new StringBuilder();
					methodText.AppendLine(base.UsingText);
					methodText.AppendLine("namespace " + nmspace);
					methodText.AppendLine("{");
					methodText.AppendLine("\tpublic class " + methodName + " : IValueReturner" );
					methodText.AppendLine("\t{");
					methodText.AppendLine("\t\tpublic object GetResult(IScriptState SS)" );
					methodText.AppendLine("\t\t{");
					// The expression is spliced in as source text and can refer to the method
					// parameter SS. Convert.ToBoolean lets a numeric or string result, such as 1
					// or "True", serve as a condition.
					methodText.AppendLine("\t\t\tbool code = Convert.ToBoolean(" + methodBody + ");" ); 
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
						throw new RConditionCompileException(methodBody, phaseInOperation.TypicalOperationID,
							phaseInOperation.IdInOperation, ex); 
					}
					// This type name must match the namespace and class name written into the
					// generated source above.
					impl = assembly.CreateInstance(nmspace + "." + methodName);
					cond_ValueReturner = impl as IValueReturner; 
					// Stored on the condition so that later evaluations skip compiling.
					cond.ValueReturner = cond_ValueReturner;
				}
				try
				{
					// The generated method returns a boxed bool, so this cast matches it.
					// Exceptions thrown by the expression itself surface as
					// RConditionEvaluateException.
					result = (bool)cond_ValueReturner.GetResult(ScrState);
				}
				catch (Exception ex)
				{
					throw new RConditionEvaluateException(methodBody, phaseInOperation.TypicalOperationID, 
						phaseInOperation.IdInOperation, ex);
				}
			}
			return result;

		}

		/// <summary>
		/// Получение результта вычисления условия пререхода фазы
		/// результат тип int (0 / 1)в PL/SQL
		/// </summary>
		/// <param name="phaseInOperation">ФазаВОперации</param>
		/// <param name="ScrState">Состояние в выполнении операции</param>
		/// <param name="provider">Поставщик сохранения</param>
		/// <returns>Результат вычисления выражения</returns>
		public bool GetPLSQLResult(RTypicalPhaseInOperation phaseInOperation, IScriptState ScrState,
			IRSaveProvider provider)
		{
			string query=string.Empty; // Тело анонимного блока
			RTypicalPhaseInOperationCondition cond = phaseInOperation.Condition;
			bool result = true;	
			if (!cond.IsEmpty)
			{
				string methodBody = cond.Expression; // тело выражения.
				StringBuilder command = new StringBuilder();
				command.Append("declare ");
				command.Append("SS fcScriptState;");
				// SS is declared and initialised from the named bind variables before the
				// condition runs, so the expression can refer to SS. The values for those binds
				// come from FormScriptState below.
				command.Append(
					"begin RMON.Init_SSNew2(SS,:OPID,:PRID,0,:PHID,:PHPV,:SEID,:OPDT,:ODDT,:EMID,:OFID,:OWID,:IDTP,:GRFL,:ROLLBACK,:OPTP,:OPID_EMID,:OPID_OWID,:OPID_OFID,0,0);");
				// The condition must be a PL/SQL boolean expression; its truth is written to the
				// :cond output as 1 or 0.
				command.Append("if (" + methodBody + ") then ");
				command.Append(":cond := 1;");
				command.Append("else :cond := 0;"); 
				command.Append("end if;");
				command.Append("end;");
				query =command.ToString();
				// Nothing is cached on this path: the block is rebuilt and executed on every call.
				List<ISavedParam> lstParams = SavedParametersListSSFormer.FormScriptState(ScrState, phaseInOperation);
				// This is the output bind that the block assigns; it is read after Execute
				// returns.
				RSavedParam cond_OutParam = new RSavedParam();
				cond_OutParam.TypeVal = typeof(int);
				cond_OutParam.OraType = DbParameterType.Decimal;
				cond_OutParam.Direct = ParameterDirection.Output; 
				cond_OutParam.Name = "cond";
				lstParams.Add(cond_OutParam); 

				RPLSQLAnonumousBlockAdapter adapter = new RPLSQLAnonumousBlockAdapter(query, false, 
					lstParams);
				try
				{
					adapter.Execute(provider);
				}
				catch (Exception ex)
				{
					throw new RConditionEvaluateException(methodBody, phaseInOperation.TypicalOperationID,
						phaseInOperation.IdInOperation, ex); 
				}
				int ret = Convert.ToInt32(cond_OutParam.Value);
				// Only exactly 1 counts as true.
				result = (ret ==1);
			}
			return result;
		}


		/// <summary>
		/// Turns single quotes into double quotes and each lone '=' into '==', so that equality
		/// comparisons written with '=' compile as C#.
		/// </summary>
		private string PrepareCSharpExpression(string code)
		{
			string ret = code.Replace('\'', '\"');
			// Example: in "a = 1" the '=' at index 2 has no '=', '!', '<' or '>' on its left and
			// no '=' on its right, so '=' is inserted, giving "a == 1". The next search starts at
			// index 3 and finds the original '=', now shifted right; its left neighbour is the
			// inserted '=', so it is kept as is.
			for (int i = ret.IndexOf('=', 0); i >=0 && i < ret.Length; i = ret.IndexOf('=', i + 1))
			{
				bool eq = false;
				// Checking both neighbours leaves '!=', '<=', '>=' and '==' unchanged.
				if (i>0)
				{
					if (ret[i-1] == '!')
					{
						eq = true; 
					}else if (ret[i-1] == '<')
					{
						eq = true; 
					}else if (ret[i-1] == '>')
					{
						eq = true; 
					}else if (ret[i-1] == '=')
					{
							eq = true;
					}
				}

				if (i + 1 < ret.Length)
				{
					if(ret[i+1] == '=')
					{
						eq = true;
					}
				}

				if (!eq)
				{
					// Если логическая операция "сравнить на равенство"
					ret = ret.Insert(i, "=");
				}
			}
			return ret;
		}



	}
}
