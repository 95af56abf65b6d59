/*
 * Turns a failed compilation into an RGeneralException holding one error with code OE002. The
 * error's text is the compiled script followed by one line per compiler diagnostic. The exception
 * also keeps the script and its own copy of the diagnostics for callers that want them separately.
 */
using System.Text;
using System.CodeDom.Compiler;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Исключение при компиляции операции
    /// </summary>
    public class RCompileException : RGeneralException
    {
        private string m_Script;
        private CompilerErrorCollection m_CompileErrorCollection;

        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>
        /// <param name="script">Компилируемый скрипт</param>        
        /// <param name="errColl">Коллекция ошибок компиляции</param>        
        public RCompileException(string script, CompilerErrorCollection errColl)
            : base(CompilerErrorCollection2ErrorCollection(script, errColl))
        {            
            m_Script = script;
            // Copies the entries, so later changes to the caller's collection do not alter what
            // this exception reports.
            m_CompileErrorCollection = new CompilerErrorCollection(errColl);
        }

        /// <summary>
        /// Коллекция ошибок компиляции
        /// </summary>
        public CompilerErrorCollection CompileErrorCollection
        {
            get { return m_CompileErrorCollection; }
        }

        /// <summary>
        /// Компилируемый скрипт
        /// </summary>
        public string Script
        {
            get { return m_Script; }
        }

        /// <summary>
        /// Static because it runs as the base constructor argument, before any field of the new
        /// exception is set.
        /// </summary>
        private static RErrorCollection CompilerErrorCollection2ErrorCollection(string script, CompilerErrorCollection errColl)
        {            
            var result = new RErrorCollection();            
            var sb = new StringBuilder(script.Length + 100);
            sb.AppendLine(script);
            for (int i = 0; i < errColl.Count; i++)
            {
                var compilerError = errColl[i];
                sb.AppendLine(string.Format("Line: {0}, Col: {1} : {2} {3}: {4}", compilerError.Line,
                   compilerError.Column, (compilerError.IsWarning ? "warning" : "error"), compilerError.ErrorNumber,
                   compilerError.ErrorText));
            }
            result.Add(new RError("OE002", sb.ToString()));
            return result;
        }
    }
}
