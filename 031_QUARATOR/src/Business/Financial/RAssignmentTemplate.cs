/*
 * Describes one assignment template row (T64) of a typical document and maps it to the
 * FINANCIALSHEMA load, save and delete procedures through its class attributes. The owner-based
 * constructors tie the template to its document and copy the document's ID into FinDocType.
 * Initialize gives every new template the non-default priority and the assignment template type.
 * Priority drives IsDefault, and TypeText is kept as the integer TextTypeID, which is what T64TYPE
 * stores.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Шаблон назначения (комментария, обоснования проводки, экономического содержания)
    /// типового документа: строка T64.
    /// </summary>
    [RSavedClassProperty("p_nTTID", "p_nTTID", "ID", LoadOraType = DbParameterType.Decimal,
        LoadDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("FINANCIALSHEMA.GetAssignmentTemplate")]
    [RSavedProcedure("FINANCIALSHEMA.SaveAssignmentTemplate")]
    [RDeleteProcedure("FINANCIALSHEMA.DeleteAssignmentTemplate")]
    [RSavedClassProperty("", "p_New", "New", SavedOraType = DbParameterType.Decimal,
        SavedDirection = System.Data.ParameterDirection.Input)]
    public class RAssignmentTemplate : RTemplate, IAssignmentTemplate
    {
        #region Конструкторы

        public RAssignmentTemplate()
        {
        }

        public RAssignmentTemplate(decimal id)
            : base(id)
        {
        }

        /// <param name="owner">Типовой документ, которому принадлежит шаблон</param>
        public RAssignmentTemplate(RObject owner)
            : this(owner, ObjectUsingMode.View)
        {
        }

        /// <param name="owner">Типовой документ, которому принадлежит шаблон</param>
        /// <param name="mode">Режим использования: шаблон редактируемого документа сохраняется</param>
        public RAssignmentTemplate(RObject owner, ObjectUsingMode mode)
        {
            Owner = owner;
            // Only Edit counts as edit mode; View and every other mode leave IsEditMode false.
            IsEditMode = mode == ObjectUsingMode.Edit;
            if (owner != null)
            {
                // The field is set directly, so no FinDocType change is raised while the object is
                // built; with a null owner FinDocType stays zero.
                _finDocType = owner.ID;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // 99 is the value IsDefault reads as not default, so a fresh template is never the
            // default one until IsDefault is set to true.
            Priority = 99;
            TypeText = TemplateType.AssignmentTemplate;
        }

        #endregion

        #region Переменные

        private decimal _priority;
        private decimal _finDocType;
        private int _textTypeID;

        #endregion

        #region Свойства

        /// <summary>
        /// Типовой документ, которому принадлежит шаблон
        /// </summary>
        public RObject Owner { get; private set; }

        /// <summary>
        /// Приоритет: 0 у шаблона по умолчанию
        /// </summary>
        [RSavedProperty("T64PRIO", "p_nPRIO")]
        public decimal Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                NotifyPropertyChanged(() => Priority);
            }
        }

        /// <summary>
        /// Признак - шаблон по умолчанию
        /// </summary>
        public bool IsDefault
        {
            // Only priority 0 is the default; any other value, such as 99 or 5, reads as not
            // default.
            get { return _priority == 0; }
            // Clearing the flag always writes 99, so a template with priority 5 becomes 99 after
            // IsDefault = false.
            set { Priority = value ? 0 : 99; }
        }

        /// <summary>
        /// Типовой документ (T64FHTP)
        /// </summary>
        [RSavedProperty("T64FHTP", "p_nFHTP")]
        public decimal FinDocType
        {
            get { return _finDocType; }
            set
            {
                _finDocType = value;
                NotifyPropertyChanged(() => FinDocType);
            }
        }

        /// <summary>
        /// Текст шаблона
        /// </summary>
        [RSavedProperty("T64FDTT", "p_sFDTT")]
        public new string Template
        {
            // The property hides the base one only to carry the T64FDTT mapping; the text itself
            // stays in the base class.
            get { return base.Template; }
            set { base.Template = value; }
        }

        /// <summary>
        /// Private, but still mapped to T64TYPE, so the type is loaded and saved as a plain
        /// integer.
        /// </summary>
        [RSavedProperty("T64TYPE", "p_nTYPE")]
        private int TextTypeID
        {
            get { return _textTypeID; }
            set
            {
                _textTypeID = value;
                NotifyPropertyChanged(() => TextTypeID);
            }
        }

        /// <summary>
        /// Тип шаблона
        /// </summary>
        public TemplateType TypeText
        {
            // The cast accepts any stored integer, including one that names no TemplateType
            // member.
            get { return (TemplateType)TextTypeID; }
            set { TextTypeID = (int)value; }
        }

        #endregion
    }
}
