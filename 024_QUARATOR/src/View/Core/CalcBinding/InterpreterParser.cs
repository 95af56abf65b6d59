/*
 * Wraps one DynamicExpresso Interpreter, reused for every call, to compile expression text with
 * the given parameters into a Lambda.
 */
using DynamicExpresso;

namespace QUARATOR.View.Core.CalcBinding
{
	public class InterpreterParser : IExpressionParser
	{
		private readonly Interpreter interpreter;

		public InterpreterParser()
		{
			interpreter = new Interpreter();
		}

		public Lambda Parse(string expressionText, Parameter[] parameters)
		{
			return interpreter.Parse(expressionText, parameters);
		}
	}
}
