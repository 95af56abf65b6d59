/*
 * Describes a text template that fills in the purpose of payment for reversed (storno) payments.
 * Class attributes bind it to the FINANCIALSHEMA load, save and delete procedures, passing ID as
 * p_nTTID and New as p_New. Each saved property maps to a column and a procedure parameter.
 * Priority 0 marks the default template, and GetDefaultTemplate finds and loads that record
 * through a separate ID lookup.
 */
using System;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Шаблон назначения платежа по сторнировке
    /// </summary>
    [RSavedClassProperty("p_nTTID", "p_nTTID", "ID", LoadOraType = DbParameterType.Decimal,
        LoadDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("FINANCIALSHEMA.GetStornoAssignmentTemplate")]
    [RSavedProcedure("FINANCIALSHEMA.SaveStornoAssignmentTemplate")]
    [RDeleteProcedure("FINANCIALSHEMA.DeleteStornoAssignmentTemplate")]
    //Задание свойствам "новый" способа сохранения каждого поля

    [RSavedClassProperty("", "p_New", "New", SavedOraType = DbParameterType.Decimal,
    SavedDirection = System.Data.ParameterDirection.Input)]

    public class RStornoAssignmentTemplate : RTemplateOfMetadata
    {
        #region Конструкторы

        public RStornoAssignmentTemplate()
        {
            // Initialize runs only from the parameterless and bool constructors, which gives new
            // templates priority 99 and the storno text type.
            Initialize();
        }

        public RStornoAssignmentTemplate(bool _new)
        {
            // New is set before Initialize, so the "new" save flag is already in place when the
            // defaults are assigned.
            New = _new;
            Initialize();
        }

        public RStornoAssignmentTemplate(decimal id)
            : base(id)
        {

        }

        public RStornoAssignmentTemplate(string template, RObject _object)
            : base(template, _object)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // 99 is the non-default priority; IsDefault treats only 0 as default.
            Priority = 99;
            TextType = TemplateType.StornoAssignmentTemplate; // текстовый шаблон для заполнения назначения сторнируемых платежей
        }
        #endregion

        #region Переменные

#pragma warning disable 649 // Поле никогда не будет присвоено
        private decimal _priority;
        private int _textTypeID;
#pragma warning restore 649

        #endregion

        #region Свойства

        /// <summary>
        /// приоритет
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
        /// Это значение по умолчанию
        /// </summary>
        public bool IsDefault
        {
            // Default means priority exactly 0: priority 99 or 5 both read as false.
            get { return _priority == 0; }
            set
            {
                // Setting true stores 0 and setting false stores 99, so any other earlier priority
                // (for example 5) is replaced by 99.
                _priority = value ? 0 : 99;
                // The backing field is written directly, bypassing the Priority setter, so both
                // notifications are raised here.
                RaisePropertyChanged(() => IsDefault);
                RaisePropertyChanged(() => Priority);
            }
        }

        /// <summary>
        /// текст шаблона
        /// </summary>
        [RSavedProperty("T64FDTT", "p_sFDTT")]
        [RValidateProperty()]
        public string Template
        {
            get { return base.Template; }
            set { base.Template = value; }
        }

        /// <summary>
        /// тип текста Т64ТYPE назначение платежа по сторнировке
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

        public TemplateType TextType
        {
            // TextType is a typed view over the saved integer column T64TYPE; an integer with no
            // matching TemplateType member still casts without error.
            get { return (TemplateType)TextTypeID; }
            set { TextTypeID = (int)value; }
        }
            #endregion
        #region Переопределение базовых методов

        /// <summary>
        /// Перегрузка функции проверки возможности ввода значения
        /// </summary>
        /// <param name="propName">Имя свойства</param>
        /// <param name="propValue">Текущее значение свойства, сюда понадобится приводить!</param>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection executionResult = base.VirtCheckValue(propName, propValue);
            // Deleted templates skip the text check, so removing one with empty text raises no
            // validation error.
            if (!Deleted)
            {
                // The property name is compared case-insensitively against the name taken from the
                // Template expression.
                if (String.Compare(propName, GetPropertyName(() => Template), true) == 0)
                {
                    string text = Convert.ToString(propValue);
                    // Null, empty and whitespace-only text are all rejected under the error key
                    // "TEXT".
                    if ( string.IsNullOrWhiteSpace(text))
                    {
                        executionResult.Add(new RError("TEXT", "Не задан текст назначения"));
                    }
                }
            }
            return executionResult;
        }

        #endregion Переопределение базовых методов

        #region Статические методы

        /// <summary>
        /// Возвращает шаблон назначения с приоритетом текста по умолчанию
        /// </summary>
        public static RStornoAssignmentTemplate GetDefaultTemplate()
        {
            RStornoAssignmentTemplate result = null;
            GetDefaultStornoAssignmentTemplateID exec = new GetDefaultStornoAssignmentTemplateID();
            exec.Execute();
            // When the lookup yields no ID, the method returns null, and callers must handle that.
            if (exec.Result.HasValue)
            {
                result = new RStornoAssignmentTemplate(exec.Result.Value);
                // Only the ID is set by the constructor; Load fills the other properties through
                // the load procedure.
                result.Load();
            }

            return result;
        }
        #endregion Статические методы

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // SetDinProp is called on this object before the base class reads the XML node.
            SavedPropColl.SetDinProp(this);
            base.VirtLoadFromXML(node);
        }

    }
}
