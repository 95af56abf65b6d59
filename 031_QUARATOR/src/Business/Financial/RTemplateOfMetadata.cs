using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Текстовый шаблон, значения которого вычисляются по метаданным объекта: the template text
    /// and the object whose metadata it is evaluated against.
    /// </summary>
    public abstract class RTemplateOfMetadata : RObject
    {
        private string m_Template;

        protected RTemplateOfMetadata()
        {
        }

        protected RTemplateOfMetadata(decimal id)
            : base(id)
        {
        }

        protected RTemplateOfMetadata(string template, RObject metadataSource)
        {
            Initialize();
            MetadataSource = metadataSource;
            Template = template;
        }

        /// <summary>
        /// Sets the defaults of a new template; derived templates add their own.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Объект, по метаданным которого вычисляется шаблон
        /// </summary>
        public RObject MetadataSource { get; private set; }

        /// <summary>
        /// Текст шаблона
        /// </summary>
        public string Template
        {
            get { return m_Template; }
            set
            {
                m_Template = value;
                NotifyPropertyChanged(() => Template);
            }
        }
    }
}
