using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Текстовый шаблон (номера документа, назначения, счета): интерпретация подставляет в текст
    /// шаблона значения вхождений, переданные по их идентификаторам.
    /// </summary>
    public class RTemplate : RTemplateOfMetadata, ITemplate
    {
        public RTemplate()
        {
            Initialize();
        }

        public RTemplate(decimal id)
            : base(id)
        {
        }

        public RTemplate(string template)
            : this()
        {
            Template = template;
        }

        /// <summary>
        /// Подставляет значения вхождений: каждое вхождение идентификатора в тексте шаблона
        /// заменяется его значением; более длинные идентификаторы заменяются первыми, чтобы
        /// идентификатор, входящий в другой, не испортил его.
        /// </summary>
        public IAssignment Interpret(DateTime operDate, IDictionary<string, string> hashAnalyticTokens)
        {
            string value = Template ?? string.Empty;
            if (hashAnalyticTokens != null)
            {
                foreach (var token in hashAnalyticTokens.Where(t => !string.IsNullOrEmpty(t.Key)).OrderByDescending(t => t.Key.Length))
                {
                    value = value.Replace(token.Key, token.Value ?? string.Empty);
                }
            }
            return new RAssignment(value, this);
        }

        /// <summary>
        /// Интерпретирует шаблон на текущий операционный день, без подстановочных значений
        /// </summary>
        public string Interpret(IRSaveProvider pConnection)
        {
            return Interpret(REnvironment.Current.OperDate, new Dictionary<string, string>()).Value;
        }
    }

    /// <summary>
    /// Результат интерпретации шаблона
    /// </summary>
    public class RAssignment : IAssignment
    {
        public RAssignment(string value, ITemplate template)
        {
            Value = value;
            Template = template;
        }

        public string Value { get; private set; }

        public ITemplate Template { get; private set; }
    }
}
