/*
 * Turns a report expression into one or more database commands with bound values. GetQueryText
 * asks the expression for its text and passes this object, so values can be registered under
 * generated names. Build splits that text at semicolons outside literals and comments, marks
 * queries, and attaches to each statement the values of the bind names it contains. Generated
 * names are looked up first, then named values set by callers, then declared parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Collection.Builder
{
	/// <summary>
	/// SQL-запрос отчета: строит текст по выражению и параметрам, значения передает как параметры команд.
	/// </summary>
	public class CydaLixQuery
	{
		/// <summary>
		/// Состояние разбора текста: вне комментария, в строке, в комментарии.
		/// </summary>
		public enum CommType
		{
			none,
			ecr,
			simlpleComment,
			multyLineComment,
			Hint,
			/// <summary>
			/// Each alias has the value of the member it names, so a state compares equal under
			/// either name.
			/// </summary>
			No = none,
			Inquire = ecr,
			Line = simlpleComment,
			Inform = multyLineComment
		}

		private const string ValuePrefix = "P_VAL";

		/// <summary>
		/// Matches a statement that starts with SELECT or WITH, in any case, after optional opening
		/// brackets: "( (select" matches, "selected" does not.
		/// </summary>
		private static readonly Regex regexSelect = new Regex(@"^\s*(\(\s*)*(select|with)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// A colon preceded by another colon does not start a bind, so "x::int" and ":=" yield no
		/// names.
		/// </summary>
		private static readonly Regex regexBind = new Regex(@"(?<!:):(\w+)", RegexOptions.Compiled);

		private readonly RExpression m_Expression;
		private readonly CydaLixParameterCollection m_Parameters = new CydaLixParameterCollection();
		/// <summary>
		/// Values registered for the current text, keyed by generated name and ignoring case.
		/// </summary>
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Kept across builds, for bind names that have no declared parameter.
		/// </summary>
		private readonly Dictionary<string, object> m_NamedValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> m_TemporaryTablesList = new Dictionary<string, string>();

		public CydaLixQuery(RExpression expression)
		{
			m_Expression = expression;
			ISqlQueryExpression sqlExpression = expression as ISqlQueryExpression;
			// Only an SQL query expression brings declared parameters; any other expression, or
			// null, leaves the collection empty.
			if (sqlExpression != null && sqlExpression.Parameters != null)
			{
				foreach (IParameterMetaData metaData in sqlExpression.Parameters)
					m_Parameters.Add(new CydaLixParameter(metaData, this));
			}
		}

		public RExpression Expression
		{
			get { return m_Expression; }
		}

		public CydaLixParameterCollection Parameters
		{
			get { return m_Parameters; }
		}

		/// <summary>
		/// Временные таблицы запроса (удаляются при ошибке выполнения)
		/// </summary>
		public Dictionary<string, string> TemporaryTablesList
		{
			get { return m_TemporaryTablesList; }
		}

		/// <summary>
		/// Значение, передаваемое по имени (":NAME" в тексте), если в запросе нет такого параметра
		/// </summary>
		public void SetNamedValue(string name, object value)
		{
			CydaLixParameter parameter = m_Parameters.GetByName(name);
			if (parameter != null)
				parameter.Value = value;
			else
				m_NamedValues[name] = value;
		}

		/// <summary>
		/// Регистрирует значение и возвращает имя, под которым оно передается в команду
		/// </summary>
		public string AddNextValue(object value)
		{
			// Names count from 1 in order of registration, so the first value of a text is P_VAL1
			// and the second is P_VAL2.
			string name = ValuePrefix + (m_Values.Count + 1);
			m_Values[name] = value;
			return name;
		}

		/// <summary>
		/// Текст запроса
		/// </summary>
		public string GetQueryText(bool forExec)
		{
			// Cleared first, so numbering restarts at P_VAL1 and the values of an earlier text are
			// dropped before the expression writes the new one.
			m_Values.Clear();
			if (m_Expression == null)
				return string.Empty;
			return m_Expression.GetText(this, m_Parameters, forExec) ?? string.Empty;
		}

		/// <summary>
		/// Разбивает текст на команды; значения передаются как параметры команд
		/// </summary>
		public RBaseCommandCollection Build(bool forExec)
		{
			RBaseCommandCollection commands = new RBaseCommandCollection();
			string text = GetQueryText(forExec);
			foreach (string statement in SplitStatements(text))
			{
				RBaseCommand command = new RBaseCommand(statement);
				if (regexSelect.IsMatch(statement))
					command.SpecialType = RCommandSpecialType.Select;
				// Binds are looked for in the text with literals and comments removed, so ":x"
				// inside quotes or a comment is not bound. A name found in no source gets no
				// command parameter.
				foreach (Match match in regexBind.Matches(RemoveComments(statement)))
				{
					string name = match.Groups[1].Value;
					object value;
					if (m_Values.TryGetValue(name, out value) || m_NamedValues.TryGetValue(name, out value))
						command.Parameters[name] = value;
					else
					{
						CydaLixParameter parameter = m_Parameters.GetByName(name);
						if (parameter != null)
							command.Parameters[name] = parameter.Value;
					}
				}
				commands.Add(command);
			}
			return commands;
		}

		/// <summary>
		/// Приводит переводы строк PL/SQL-блока к виду "\n" перед разбором условий
		/// </summary>
		public static string ReplasePL_SQL_BLOCK(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			// Windows line-break pairs are replaced first, so each becomes one newline rather than
			// two; a lone carriage return then becomes a newline too.
			return text.Replace("\r\n", "\n").Replace('\r', '\n');
		}

		private static string RemoveComments(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			CommType comType = CommType.none;
			// Walks a small state machine. Quoted literals, with their quotes, and comments are
			// dropped, while the newline that ends a line comment is kept. A doubled quote closes
			// and reopens the literal, so 'it''s' is dropped whole. An unclosed literal or comment
			// drops the rest of the text.
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (comType == CommType.none)
				{
					if (c == '\'')
						comType = CommType.ecr;
					else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
						comType = CommType.simlpleComment;
					else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
						comType = CommType.multyLineComment;
					else
						result.Append(c);
				}
				else if (comType == CommType.ecr && c == '\'')
					comType = CommType.none;
				else if (comType == CommType.simlpleComment && c == '\n')
				{
					comType = CommType.none;
					result.Append(c);
				}
				else if (comType == CommType.multyLineComment && c == '*' && i + 1 < text.Length && text[i + 1] == '/')
				{
					comType = CommType.none;
					i++;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Команды разделяются ';' вне строк и комментариев; PL/SQL-блок (BEGIN/DECLARE) остается целым
		/// </summary>
		private static List<string> SplitStatements(string text)
		{
			List<string> result = new List<string>();
			string trimmed = text.Trim();
			if (trimmed.Length == 0)
				return result;
			// A PL/SQL block contains semicolons of its own statements, so it is sent as one
			// command.
			if (Regex.IsMatch(trimmed, @"^(begin|declare)\b", RegexOptions.IgnoreCase))
			{
				result.Add(trimmed);
				return result;
			}
			CommType comType = CommType.none;
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (comType == CommType.none)
				{
					if (c == '\'')
						comType = CommType.ecr;
					else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
						comType = CommType.simlpleComment;
					else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
						comType = CommType.multyLineComment;
					else if (c == ';')
					{
						// A semicolon counts only outside literals and comments, and the piece
						// before it is one statement.
						AddStatement(result, text.Substring(start, i - start));
						start = i + 1;
					}
				}
				else if (comType == CommType.ecr && c == '\'')
					comType = CommType.none;
				else if (comType == CommType.simlpleComment && c == '\n')
					comType = CommType.none;
				else if (comType == CommType.multyLineComment && c == '*' && i + 1 < text.Length && text[i + 1] == '/')
				{
					comType = CommType.none;
					i++;
				}
			}
			// The text after the last semicolon is the final statement, if anything is left.
			AddStatement(result, text.Substring(start));
			return result;
		}

		private static void AddStatement(List<string> statements, string statement)
		{
			// Pieces holding only spaces or comments are skipped, so "select 1;;" gives one
			// command. The statements that are kept keep their comments.
			if (RemoveComments(statement).Trim().Length > 0)
				statements.Add(statement.Trim());
		}
	}
}
