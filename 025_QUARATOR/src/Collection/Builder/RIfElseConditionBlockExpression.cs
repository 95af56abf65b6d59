/*
 * Parses SQL text that contains #IF / #IFDEF / #IF NOT DEF … #ELSE … #END conditional directives
 * into a tree of blocks. At text-generation time it emits either the then lines or the else lines
 * of each block, depending on query parameters. Made strips comments, splits the text into
 * non-empty lines and builds a root block whose null Condition makes it always emit its lines;
 * FindBlock collects nested blocks recursively. VirtGetText calls ifCondition, which answers the
 * defined/not-defined forms from the parameter collection and passes value conditions to
 * GetPLSQLResult. GetPLSQLResult turns placeholders into bind variables or arrays and runs an
 * anonymous PL/SQL block that returns 1 or 0. The line numbers stored on blocks index the cleaned
 * line array, not the original text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using System.Text.RegularExpressions;

namespace QUARATOR.Collection.Builder
{
	class RIfElseConditionBlockExpression : RExpression
	{
		/// <summary>
		/// Removes from "--" to the end of the line, together with its line break; Made replaces
		/// each match with "\n" so the line structure stays.
		/// </summary>
		static Regex regexRemoveSingleLineComment = new Regex("--(.*)(\\n|$)");
		static Regex regexRemoveMultyLineComment = new Regex(@"\/\*[^\+].*?\*\/", RegexOptions.Multiline | RegexOptions.Singleline);
		/// <summary>
		/// Turns CRLF and lone CR into LF before single-line comments are removed, so that regex's
		/// \n alternative sees every line break.
		/// </summary>
		static Regex regexNormalase = new Regex(@"\r\n|\r");
		/// <summary>
		/// These directive patterns match anywhere in a line and ignore case, so "#IFDEF" and "#IF
		/// NOT DEF" also count as #IF lines, and any line containing "#END" closes a block.
		/// </summary>
		static Regex if_Reg = new Regex(@"#IF", RegexOptions.IgnoreCase);
		static Regex else_Reg = new Regex("#ELSE", RegexOptions.IgnoreCase);
		static Regex end_Reg = new Regex("#END", RegexOptions.IgnoreCase);

		#region InnerBlockCollection
		/// <summary>
		/// Children emitted when the condition holds: plain lines as RStringExpression and nested
		/// blocks, in source order.
		/// </summary>
		List<RExpression> InnerBlockCollection
		{
			get { return innerBlockCollection; }
			set { innerBlockCollection = value; }
		}
		List<RExpression> innerBlockCollection = new List<RExpression>();
		#endregion Private Members
		#region InnerElseBlockCollection
		/// <summary>
		/// Children after #ELSE, emitted when the condition fails; without #ELSE this stays empty,
		/// so the block yields an empty string.
		/// </summary>
		List<RExpression> InnerElseBlockCollection
		{
			get { return innerElseBlockCollection; }
			set { innerElseBlockCollection = value; }
		}
		List<RExpression> innerElseBlockCollection = new List<RExpression>();
		#endregion Private Members

		#region Condition
		/// <summary>
		/// The whole directive line, e.g. "#IF &lt;X&gt; &gt; 0"; null only for the root block
		/// built by Made.
		/// </summary>
		public string Condition { get; set; }
		#endregion Condition

		#region BeginLineNumber
		/// <summary>
		/// Index of the #IF line in the cleaned line array; -1 for the root.
		/// </summary>
		public int BeginLineNumber { get; set; }
		#endregion BeginLineNumber
		#region ElseLineNumber
		public int ElseLineNumber
		{
			get { return elseLineNumber; }
			set { elseLineNumber = value; }
		}
		/// <summary>
		/// Stays -1 until FindBlock meets #ELSE for this block.
		/// </summary>
		int elseLineNumber = -1;
		#endregion ElseLineNumber
		#region EndLineNumber
		public int EndLineNumber
		{
			get { return endLineNumber; }
			set { endLineNumber = value; }
		}
		/// <summary>
		/// FindBlock sets this to Lines.Length when the block starts and overwrites it with the
		/// index of the matching #END, so an unterminated block runs to the end of the text.
		/// </summary>
		int endLineNumber = -1;
		#endregion EndLineNumber

		#region IsElse
		/// <summary>
		/// A set else index is always positive, because it lies after the #IF index, which is at
		/// least 0; -1 means no #ELSE, and a second #ELSE throws in FindBlock.
		/// </summary>
		bool IsElse { get { return ElseLineNumber > 0; } }
		#endregion IsElse

		#region ifCondition
		/// <summary>
		/// Checks the forms in a fixed order: #IFDEF, then #IF N/NOT/Un DEF, then a general #IF
		/// expression. The not-defined form must come before the general one, because "#IF NOT DEF
		/// &lt;X&gt;" also matches IfValueReg and would otherwise be sent to the database as an
		/// expression.
		/// </summary>
		bool ifCondition(CydaLixParameterCollection PARAMS)
		{
			//если условие IF пустое, то
			if (this.Condition == null)
			{
				//ставим основной блок No Else
				return true;
			}
			// Обнуляем параметр
			string paramName = string.Empty;
			// Обнуляем строковую переменную выражения
			string expression = string.Empty;

			Match matchIfDefExp = IfDefReg.Match(this.Condition);

			if (matchIfDefExp.Success)
			{
				paramName = matchIfDefExp.Groups[1].Value.Trim();
				CydaLixParameter param;
				
				try
				{
					param = PARAMS[paramName];
					// Defined means enabled and carrying at least one value or child parameter.
					return (param.IsEnabled && ((param.Values.Count > 0) || (param.ChildParameters.Count>0)));
				}
				catch (Exception exp)
				{
					// Any failure of the lookup or of the property access is reported as a missing
					// parameter, with the line number shown one-based.
					throw new IfElseConditionBlockParseException("При обработке условной компиляции не найден параметр \"" + paramName + "\" определенный в строке " + (this.BeginLineNumber + 1), exp);
				}
			}
			else
			{
				Match matchIfNdefExp = IfNdefReg.Match(this.Condition);
				
				if (matchIfNdefExp.Success)
				{
					// Group 1 is the N/NOT/Un keyword, so the name is in group 2.
					paramName = matchIfNdefExp.Groups[2].Value.Trim();
					
					CydaLixParameter param;

					try
					{
						param = PARAMS[paramName];
						// True when the parameter is disabled or has no values; child parameters
						// are not considered here, unlike #IFDEF.
						return (!param.IsEnabled || (param.Values.Count == 0));
					}
					catch (Exception exp)
					{
						throw new IfElseConditionBlockParseException("При обработке условной компиляции не найден параметр \"" + paramName + "\" определенный в строке " + (this.BeginLineNumber + 1), exp);
					}
				}
				else
				{
					Match matchIfValueExp = IfValueReg.Match(this.Condition);
					
					if (matchIfValueExp.Success)
					{
						// Everything after "#IF" and its whitespace up to the end of the line,
						// e.g. "<X> > 0" from "#IF <X> > 0".
						expression = matchIfValueExp.Groups[1].Value.Trim();
						
						if (string.IsNullOrEmpty(expression))
						{
							throw new IfElseConditionBlockParseException("При обработке условной компиляции пустое условие в строке " + (this.BeginLineNumber + 1));
						}

						return GetPLSQLResult(expression, PARAMS);
					}
					else
					{
						// Reached when the directive does not open the line (after whitespace),
						// since all three patterns are anchored.
						throw new IfElseConditionBlockParseException("При обработке условной компиляции невозможно разобрать условие  \"" + this.Condition + "\"  в строке " + (this.BeginLineNumber + 1));
					}
				}
			}
		}
		#endregion ifCondition

		#region Sql Condition Regex
		#region _regexIsNotNull
		static Regex _regexIsNotNull;
		/// <summary>
		/// Builds a new case-insensitive regex on each call, with the name inserted as-is; the
		/// static field keeps only the most recent one.
		/// </summary>
		static Regex RegexIsNotNull(string paramName)
		{
			_regexIsNotNull = new Regex(@"<(" + paramName + @")>(\s+)IS(\s+)NOT(\s+)NULL", RegexOptions.IgnoreCase);
			return _regexIsNotNull;
		}
		#endregion _regexIsNotNull
		
		#region _regexIsNull
		static Regex _regexIsNull;
		static Regex RegexIsNull(string paramName)
		{
			_regexIsNull = new Regex(@"<(" + paramName + @")>(\s+)IS(\s+)NULL", RegexOptions.IgnoreCase);
			return _regexIsNull;
		}
		#endregion _regexIsNull

		#region RegexOldSintaxis
		static Regex _regexOldSintaxis;
		static internal Regex RegexOldSintaxis
		{
			get
			{
				if (_regexOldSintaxis == null)
				{
					// PARAM captures a placeholder name directly followed, after optional spaces,
					// by a comparison, LIKE or IN operator; GetPLSQLResult uses this to decide on
					// scalar binding.
					_regexOldSintaxis = new Regex(@"<(?<PARAM>[^<>]+)>\s*(!=|=|<>|<|>|<=|>=|like|not\s+like|IN|NOT\s+IN)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
				}
				return _regexOldSintaxis;
			}
		}
		#endregion RegexOldSintaxis
		#endregion Sql Condition Regex

		#region If Defined
		#region _if_DEF_Reg
		static Regex _if_DEF_Reg;
		/// <summary>
		/// Return Regex for detect #If Defined Preprocessor Command 
		/// </summary>
		static Regex IfDefReg
		{
			get
			{
				if (_if_DEF_Reg == null)
				{
					// Group 1 is the name between angle brackets, e.g. "X" from "#IFDEF <X>".
					_if_DEF_Reg = new Regex(@"^\s*#IFDEF\s*<(.*?)>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
				}
				return _if_DEF_Reg;
			}
		}
		#endregion Property IfDefReg
		#endregion If Defined

		#region If Not Defined
		#region _if_NDEF_Reg
		static Regex _if_NDEF_Reg;
		/// <summary>
		/// Return Regex for detect #If Not Defined Preprocessor Command 
		/// </summary>
		static Regex IfNdefReg
		{
			get
			{
				if (_if_NDEF_Reg == null)
				{
					_if_NDEF_Reg = new Regex(@"^\s*#If\s*(N|NOT|Un)\s*DEF\s*<(.*?)>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
				}
				return _if_NDEF_Reg;
			}
		}
		#endregion Property IfNdefReg
		#endregion If Not Defined

		#region If Value
		#region _if_Value_Reg
		static Regex _if_Value_Reg;
		/// <summary>
		/// Return Regex for #If Value Preprocessor Command 
		/// </summary>
		static Regex IfValueReg
		{
			get
			{
				if (_if_Value_Reg == null)
				{
					// Requires whitespace after #IF, so "#IFDEF" does not match here.
					_if_Value_Reg = new Regex(@"^\s*#IF\s+([^\r\n]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
				}
				return _if_Value_Reg;
			}
		}
		#endregion Property IfValueReg

		#region GetPLSQLResult
		/// <summary>
		/// Does execute PL/SQL block and returns result (false or true)
		/// </summary>
		/// <param name="code">Condition</param>
		/// <param name="PARAMS">Params</param>
		/// <returns>Returns result</returns>
		bool GetPLSQLResult(string code, CydaLixParameterCollection PARAMS)
		{
			bool res;
			 
			var paramDefinitionBuilder = new System.Text.StringBuilder();
			
			var builder = new System.Text.StringBuilder();
			builder.AppendLine("begin");
			
			#region Параметры
			List<ISavedParam> Params = new List<ISavedParam>();
			
			// Each parameter whose placeholder occurs in the condition gets a bind name from its
			// position, e.g. index 7 becomes ":A007". Parameters that are not referenced are
			// skipped and bind nothing.
			for(int i=0;i< PARAMS.Count; i++)
			{
				var param = PARAMS[i];
				if (!code.Contains("<" + param.Name + ">"))
				{
					continue;
				}

				// Create and init the parameter object.
				var p = new RSavedParam();
				p.Name = String.Format(":A{0:000}", i);
				p.Direct = ParameterDirection.Input;
				p.Value = DBNull.Value;

				// A parameter with one value, or a comparison operator after its own placeholder
				// in the condition, binds the placeholder as a scalar; otherwise it
				// becomes an array variable declared in the block.
				if (param.OnlyOneValue || RegexOldSintaxis.Matches(code).Cast<Match>().Any(m => m.Groups["PARAM"].Value == param.Name))// условие параметра не для списка
				{
					code = code.Replace("<" + param.Name + ">", p.Name);
					// A disabled parameter, or one with no values, keeps DBNull and so compares as
					// NULL.
					if (param.IsEnabled)
					{
						if (param.Values.Count > 1)
						{
							// Several values cannot be bound as one scalar. Only a condition that
							// is exactly "<X> IS NULL" (false) or "<X> IS NOT NULL" (true) is
							// answered without the database; anything else throws.
							if(Regex.IsMatch(code.ToUpper().Trim(), "^" + p.Name + @"\s+IS\s+NULL$"))
							{
								return false;
							}
							if(Regex.IsMatch(code.ToUpper().Trim(), "^" + p.Name + @"\s+IS\s+NOT\s+NULL$"))
							{
								return true;
							}
							throw new IfElseConditionBlockParseException("При использовании старого синтаксиса условной компиляции нельзя задавать параметру \"" + param.Name + "\" более одного значения, строка " + (this.BeginLineNumber + 1));
						}
						else if (param.Values.Count == 1)
						{
							p.Value = param.Values[0];
						}
					}
				}
				else// условие параметра для списка
				{
					// List branch: a NULL test on the placeholder becomes a Count test on the
					// array, e.g. "<L> IS NOT NULL" at index 2 becomes "arrA002.Count > 0". If the
					// NOT NULL form is found, the plain NULL form is not rewritten.
					var regexNotNull = RegexIsNotNull(param.Name);
					if (regexNotNull.IsMatch(code))
					{
						code = regexNotNull.Replace(code, "<" + param.Name + ">.Count > 0");
					}
					else
					{
						var regexNull = RegexIsNull(param.Name);
						if (regexNull.IsMatch(code))
						{
							code = regexNull.Replace(code, "<" + param.Name + ">.Count = 0");
						}
					}

					// The array variable is declared in the block's declare section, with a
					// collection type matching the parameter type.
					var arrayName = String.Format("arrA{0:000}", i);
					paramDefinitionBuilder.Append("\t");
					paramDefinitionBuilder.Append(arrayName);
					paramDefinitionBuilder.Append(' ');
					switch (param.ParameterType)
					{
						case RPrimitiveTypes.Number: paramDefinitionBuilder.AppendLine("SERV.NUMBER_ARRAY;"); break;
						case RPrimitiveTypes.Date: paramDefinitionBuilder.AppendLine("SERV.DATE_ARRAY;"); break;
						case RPrimitiveTypes.String: paramDefinitionBuilder.AppendLine("SERV.STR_ARRAY;"); break;
						case RPrimitiveTypes.Int: paramDefinitionBuilder.AppendLine("SERV.NUMBER_ARRAY;"); break;
					}
					// If enabled, the values go in as one array bind, and the block copies that
					// bind into the array variable before the test. If disabled, no bind parameter
					// is added and no assignment is emitted.
					if (param.IsEnabled)
					{
						p.Value = param.Values.GetAsArray();
						builder.AppendLine(String.Format("{0} := {1};", arrayName, p.Name));
					}
					else
					{
						p = null;
					}

					code =code.Replace("<" + param.Name + ">", arrayName);
				}
				// Sets the bind's database type and CLR type from the parameter type.
				if (p != null)
				{
					switch (param.ParameterType)
					{
						case RPrimitiveTypes.Number: p.OraType = DbParameterType.Decimal; p.TypeVal = typeof(decimal); break;
						case RPrimitiveTypes.Date: p.OraType = DbParameterType.DateTime; p.TypeVal = typeof(DateTime); break;
						case RPrimitiveTypes.String: p.OraType = DbParameterType.String; p.TypeVal = typeof(string); break;
						case RPrimitiveTypes.Int:
							p.OraType = DbParameterType.Integer;
							p.TypeVal = typeof(int);
							// A list keeps its array of values and an unset value stays DBNull; only a
							// single value is converted.
							if(p.Value is IConvertible && !(p.Value is DBNull))
							{
								p.Value = Convert.ToInt32(p.Value);
							}
							break;
					}
					Params.Add(p);
				}
			}
			#endregion

			// The declarations are inserted before "begin", then "declare" is inserted at position
			// 0, so it ends up first.
			if (paramDefinitionBuilder.Length > 0)
			{
				builder.Insert(0, paramDefinitionBuilder.ToString());
				builder.Insert(0, "declare\n");
			}

			// Example: for parameter index 1 and "<B> = 5", the block reads "begin", "if (:A001 =
			// 5) then", ":cond := 1;", "else :cond := 0;", "end if;", "end;".
			builder.AppendLine("if (" + code + ") then");
			builder.AppendLine("\t:cond := 1;");
			builder.AppendLine("else\n\t:cond := 0;");
			builder.AppendLine("end if;");
			builder.AppendLine("end;");

			// Output bind that receives 1 or 0 from the block; Convert.ToBoolean maps 1 to true
			// and 0 to false.
			var condParam = new RSavedParam();
			condParam.Name = "cond";
			condParam.OraType = DbParameterType.Decimal;
			condParam.TypeVal = typeof(int);
			condParam.Direct = ParameterDirection.Output;

			Params.Add(condParam);
			var annAdapter = new RPLSQLAnonumousBlockAdapter(builder.ToString(), false, Params);

			// The pooled provider is disposed when execution ends, also on failure. Any error,
			// including a database syntax error, is rewrapped with the rewritten condition text.
			using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					annAdapter.Execute(saveProvider);
					res = Convert.ToBoolean(condParam.Value);
				}
				catch (Exception exp)
				{
					throw new IfElseConditionBlockParseException("Невалидное выражение " + code, exp);
				}
			}
			return res;
		}
		#endregion GetPLSQLResult
		#endregion If

		#region ToString
		/// <summary>
		/// E.g. "3 -1 9" for a block at index 3 with no #ELSE that ends at index 9.
		/// </summary>
		public override string ToString()
		{
			return this.BeginLineNumber + " " + this.ElseLineNumber + " " + this.EndLineNumber;
		}
		#endregion ToString

		#region FindBlock
		/// <summary>
		/// Starting at an #IF line, collects that block's then and else lines until its #END,
		/// recursing for nested #IF lines. It returns the block with EndLineNumber set so the
		/// caller can jump past it; error messages use the zero-based index.
		/// </summary>
		static RIfElseConditionBlockExpression FindBlock(string[] Lines, int pointer)
		{
			RIfElseConditionBlockExpression block = null;

			for (int i = pointer; i < Lines.Length; i++)
			{
				var line = Lines[i];

				if (end_Reg.IsMatch(line))// конец блока
				{
					if (block != null)
					{
						block.EndLineNumber = i;
						return block;
					}
					else
					{
						throw new IfElseConditionBlockParseException("#End без #If в строке " + i);
					}
				}

				if (else_Reg.IsMatch(line))// начало блока else
				{
					if (block != null && !block.IsElse)
					{
						block.ElseLineNumber = i;
					}
					else
					{
						throw new IfElseConditionBlockParseException(" #ELSE без #IF в строке " + i);
					}
				}
				else if (if_Reg.IsMatch(line) && block == null) // начало блока if
				{
					block = new RIfElseConditionBlockExpression();
					block.BeginLineNumber = i;
					block.Condition = line;
					block.EndLineNumber = Lines.Length;
				}
				else
				{
					if (block != null)
					{
						if (!block.IsElse)//внутренний блок then
						{
							if (Regex.IsMatch(line, "#IF", RegexOptions.IgnoreCase))//вложенный блок if
							{
								// After the recursion, i is set to the nested #END index and the
								// loop increment moves to the next line, so nested lines are not
								// collected twice.
								RIfElseConditionBlockExpression InnerBlock = FindBlock(Lines, i);
								if (InnerBlock != null)
								{
									block.InnerBlockCollection.Add(InnerBlock);
									if (InnerBlock.EndLineNumber > 0)
									{
										i = InnerBlock.EndLineNumber;
									}
									continue;
								}
							}
							block.InnerBlockCollection.Add(new RStringExpression(line));
						}
						else//внутренний блок else
						{
							if (Regex.IsMatch(line, "#IF", RegexOptions.IgnoreCase))// вложенный блок if
							{
								RIfElseConditionBlockExpression InnerBlock = FindBlock(Lines, i);
								if (InnerBlock != null)
								{
									block.InnerElseBlockCollection.Add(InnerBlock);
									if (InnerBlock.EndLineNumber > 0)
									{
										i = InnerBlock.EndLineNumber;
									}
									continue;
								}
							}
							block.InnerElseBlockCollection.Add(new RStringExpression(line));
						}
					}
				}
			}
			return block;
		}
		#endregion FindBlock

		#region Made
		/// <summary>
		/// Parse condition Text and return RIfElseConditionBlockExpression
		/// </summary>
		/// <param name="text">Text for parse</param>
		/// <returns>RIfElseConditionBlockExpression</returns>
		public static RIfElseConditionBlockExpression Made(string text)
		{
			text = CydaLixQuery.ReplasePL_SQL_BLOCK(text);
			// Multi-line comments are removed first, then line endings are normalized, then
			// single-line comments are removed.
			var txt = regexRemoveSingleLineComment.Replace(regexNormalase.Replace(regexRemoveMultyLineComment.Replace(text, " "), "\n"), "\n");
			// Empty lines are dropped, so every stored line index refers to this array.
			string[] Lines = txt.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

			// The root has no condition, so ifCondition returns true and the root always emits
			// InnerBlockCollection.
			RIfElseConditionBlockExpression block = new RIfElseConditionBlockExpression();
			block.BeginLineNumber = -1;
			block.EndLineNumber = Lines.Length;

			for (int i = 0; i < Lines.Length; i++)
			{
				var line = Lines[i];

				// At top level, every #END and #ELSE is unmatched, because FindBlock consumes the
				// ones that belong to a block.
				if (end_Reg.IsMatch(line))// конец блока
				{
					throw new IfElseConditionBlockParseException("#End без #If в строке " + i);
				}

				if (else_Reg.IsMatch(line))// начало блока else
				{
					throw new IfElseConditionBlockParseException(" #ELSE без #IF в строке " + i);
				}
				else if (if_Reg.IsMatch(line))
				{
					RIfElseConditionBlockExpression InnerBlock = FindBlock(Lines, i);
					if (InnerBlock != null)
					{
						block.InnerBlockCollection.Add(InnerBlock);
						if (InnerBlock.EndLineNumber > 0)
						{
							i = InnerBlock.EndLineNumber;
						}
						continue;
					}
					block.InnerBlockCollection.Add(new RStringExpression(line));
				}
				else
				{
					block.InnerBlockCollection.Add(new RStringExpression(line));
				}
			}
			return block;
		}
		#endregion Made

		#region VirtGetText
		protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
		{
			StringBuilder Text = new StringBuilder(1000);
			// ifCondition runs on every call, so a value condition costs one database round trip
			// each time the text is produced.
			if (ifCondition(parameters))
			{
				foreach (var expr in InnerBlockCollection)
				{
					Text.AppendLine(expr.GetText(sqlQuery, parameters, forExec));
				}
			}
			else
			{
				foreach (var expr in InnerElseBlockCollection)
				{
					Text.AppendLine(expr.GetText(sqlQuery, parameters, forExec));
				}
			}
			return Text.ToString();
		}
		#endregion VirtGetText
	}
}
