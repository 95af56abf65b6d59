// Stand-in for MB.JsEvaluator, a JavaScript expression evaluator: hands the script to the Jint
// interpreter and returns the value of its last statement as JavaScript prints it.
namespace MB.JsEvaluator
{
    public class Evaluator
    {
        /// <summary>Runs the script and returns the value of its last statement as a string ("true", "12", ...).</summary>
        public string Eval(string script)
        {
            Jint.Native.JsValue value = new Jint.Engine().Execute(script).GetCompletionValue();
            return Jint.Runtime.TypeConverter.ToString(value);
        }
    }
}
