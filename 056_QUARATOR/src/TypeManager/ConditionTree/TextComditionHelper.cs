/*
 * Turns condition text into a tree. Outer parentheses around the whole text are stripped, and the
 * text is split at AND/OR words that stand outside any parentheses. Each piece is parsed again
 * recursively as a child of a new group node. Text with no top-level split becomes a single simple
 * condition.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System;
using System.Linq;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.ConditionTree
{
	public static class TextComditionHelper
	{
		public static RBaseTextCondition MadeCondition(string stringCondition, ILexomCollectionParent parent)
		{

			ObservableCollection<string> conditionParts = new ObservableCollection<string>();
			if (stringCondition ==null)
			{
				stringCondition = string.Empty; 
			}

			string logicDelemiter = string.Empty;
			stringCondition = RemoveParentheses(stringCondition);
			int parentheses = 0;
			int from = 0;
			// Depth counting keeps AND/OR inside parentheses from splitting this level, and leaves
			// them for the recursive call.
			for (int i = 0; i < stringCondition.Length; i++)
			{
				char currentChar = stringCondition[i];
				if (currentChar =='(')
				{
					parentheses++;
				}
				else  if (currentChar == ')')
				{
					parentheses--;
				}
				
				else if (parentheses==0 && Regex.IsMatch(currentChar.ToString(), @"\W") && i+4<stringCondition.Length)
				{
					string subString = stringCondition.Substring(i + 1, 4);
					var m = Regex.Match(subString, @"^(AND|OR)\W", RegexOptions.IgnoreCase);
					if (m.Success)
					{
						logicDelemiter = m.Groups[1].Value;
						string conditionPart = stringCondition.Substring(from, i - from);
						conditionParts.Add(conditionPart);
						from = i + 1 + logicDelemiter.Length;
						i = from - 1;
					}
				}
			}
			string lastConditionPart = stringCondition.Substring(from);
			conditionParts.Add(lastConditionPart);
			// With mixed keywords at one level, the last one found sets the group's delimiter,
			// parsed case-insensitively.
			if (conditionParts.Count >1 )
			{
				RTextConditionDelimiter logicDelemiterType = (RTextConditionDelimiter)Enum.Parse(typeof(RTextConditionDelimiter), logicDelemiter,true);
				RLexomTextCondition newLexemCond = new RLexomTextCondition(stringCondition, parent, logicDelemiterType);
				foreach (var condPart in conditionParts)
				{
					newLexemCond.LexomCollection.Add(MadeCondition(condPart,newLexemCond));
				}
				return newLexemCond;
			}
			
			return new RSimpleTextCondition(stringCondition, parent);
		}

		private static string RemoveParentheses(string stringCondition)
		{
			stringCondition = stringCondition.Trim();
			// The pattern also matches "(a) and (b)", so the outer pair is removed only when it
			// encloses the whole text. Callers rely on this for text of the form "(...)".
			while (Regex.IsMatch(stringCondition, @"^\((.*)\)$") && OuterParenthesesEncloseAll(stringCondition))
			{
				stringCondition = stringCondition.Substring(1, stringCondition.Length - 2);
			}
			return stringCondition;
		}

		/// <summary>
		/// Returns false as soon as depth falls to zero before the last character. For "(a) and
		/// (b)" that happens at index 2, while "((a))" keeps depth above zero up to its end.
		/// </summary>
		private static bool OuterParenthesesEncloseAll(string text)
		{
			int depth = 0;
			for (int i = 0; i < text.Length - 1; i++)
			{
				if (text[i] == '(')
				{
					depth++;
				}
				else if (text[i] == ')')
				{
					depth--;
				}
				if (depth == 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
