/*
 * Holds one typical parameter of a legal-entity payment: its code, comment, input mask, check
 * expression, type, maximum length, owning template and an optional SQL text for its accepted
 * values. The class attributes bind the object to the load, save and delete procedures and map
 * each column to a procedure parameter. Every property getter calls CheckLoad before it returns
 * its field, so reading a value goes through the base class loading first. A parameter counts as a
 * list parameter only while its SQL text is non-empty. Its accepted values are read once and
 * cached, and setting the SQL text or the list context drops that cache.
 */
using System;
using System.Data;

using QUARATOR.Business.Core;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Типовой параметр платежа юридическому лицу. A parameter with an SQL text for its accepted
    /// values is a list parameter; its values are read by that query on the server.
    /// </summary>
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nOBID")]
    [RSavedClassProperty("n60name", "p_sNAME", "Name")]
    [RLoadProcedure("LEGAL_PAYMENT.Parameters_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("LEGAL_PAYMENT.Parameters_Save", CallLoad = false)]
    [RDeleteProcedure("LEGAL_PAYMENT.Parameters_Delete")]
    public class RTypicalLegalPaymentParameter : RObject, ITypicalLegalPaymentParameter
    {
        private string m_Code;
        private string m_Comment;
        private string m_InputMask;
        private string m_RegularExpression;
        private TypicalLegalPaymentTemplateParameterType m_ParameterType;
        private decimal? m_MaxLength;
        private string m_SqlForAcceptedValues;
        private decimal? m_TemplateID;
        private ITypicalLegalPaymentTemplate m_Template;
        private RStandardCollection m_AcceptedValues;
        private RListValueParameterContext m_ListParameterContext;

        #region Constructors

        /// <summary>
        /// Passes false to the base, which is the same flag as the bool constructor called with
        /// false.
        /// </summary>
        public RTypicalLegalPaymentParameter() : base(false)
        {
        }

        public RTypicalLegalPaymentParameter(bool bNew) : base(bNew)
        {
        }

        public RTypicalLegalPaymentParameter(decimal id, string name) : base(id, name)
        {
        }

        public RTypicalLegalPaymentParameter(decimal id, long type) : base(id, type)
        {
        }

        public RTypicalLegalPaymentParameter(decimal id) : base(id)
        {
        }

        #endregion

        /// <summary>
        /// Код параметра
        /// </summary>
        [RSavedProperty("n60code", "p_sCODE")]
        public string Code
        {
            get
            {
                CheckLoad();
                return m_Code;
            }
            set
            {
                m_Code = value;
                NotifyPropertyChanged("Code");
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        [RSavedProperty("n60comm", "p_sCOMM")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return m_Comment;
            }
            set
            {
                m_Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Маска ввода
        /// </summary>
        [RSavedProperty("n60mask", "p_sMASK")]
        public string InputMask
        {
            get
            {
                CheckLoad();
                return m_InputMask;
            }
            set
            {
                m_InputMask = value;
                NotifyPropertyChanged("InputMask");
            }
        }

        /// <summary>
        /// Регулярное выражение для проверки значения
        /// </summary>
        [RSavedProperty("n60rexp", "p_sREXP")]
        public string RegularExpression
        {
            get
            {
                CheckLoad();
                return m_RegularExpression;
            }
            set
            {
                m_RegularExpression = value;
                NotifyPropertyChanged("RegularExpression");
            }
        }

        /// <summary>
        /// Тип параметра
        /// </summary>
        public TypicalLegalPaymentTemplateParameterType ParameterType
        {
            get
            {
                CheckLoad();
                return m_ParameterType;
            }
            set
            {
                m_ParameterType = value;
                NotifyPropertyChanged("ParameterType");
            }
        }

        [RSavedProperty("n60type", "p_nTYPE")]
        protected decimal PTYP
        {
            // Exposes the enum as the decimal that the p_nTYPE parameter carries, because the
            // saved mapping is declared on this member and not on ParameterType.
            get { return (decimal)ParameterType; }
            // Casts to int first, so any fractional part of the stored decimal is dropped before
            // the enum cast. The value is written through ParameterType, so the change
            // notification still fires.
            set { ParameterType = (TypicalLegalPaymentTemplateParameterType)(int)value; }
        }

        /// <summary>
        /// Максимальная длина значения
        /// </summary>
        [RSavedProperty("n60mlen", "p_nMLEN")]
        public decimal? MaxLength
        {
            get
            {
                CheckLoad();
                return m_MaxLength;
            }
            set
            {
                m_MaxLength = value;
                NotifyPropertyChanged("MaxLength");
            }
        }

        /// <summary>
        /// SQL-запрос списка допустимых значений (первая колонка TEXT, вторая CODE)
        /// </summary>
        [RSavedProperty("n60lsql", "p_sLSQL")]
        public string SqlForAcceptedValues
        {
            get
            {
                CheckLoad();
                return m_SqlForAcceptedValues;
            }
            set
            {
                m_SqlForAcceptedValues = value;
                // Clears the cached list so that the next read of AcceptedValues runs the new
                // query instead of returning rows from the old text.
                m_AcceptedValues = null;
                NotifyPropertyChanged("SqlForAcceptedValues");
                // IsListParameter is derived from this text, so bound views must re-read it as
                // well.
                NotifyPropertyChanged("IsListParameter");
            }
        }

        /// <summary>
        /// Параметр со списком допустимых значений
        /// </summary>
        public bool IsListParameter
        {
            // A null or empty SQL text makes the parameter an ordinary value parameter.
            get { return !String.IsNullOrEmpty(SqlForAcceptedValues); }
        }

        /// <summary>
        /// Шаблон, которому принадлежит параметр; у общего параметра не задан
        /// </summary>
        [RSavedProperty("n60temp", "p_nTEMP")]
        protected decimal? TemplateID
        {
            get
            {
                CheckLoad();
                // A template object, when one is set, takes precedence over the stored id, so the
                // saved id matches the object assigned through Template.
                return m_Template != null ? m_Template.ID : m_TemplateID;
            }
            set
            {
                m_TemplateID = value;
                // Drops the template object so that a stale object cannot override the new id.
                // Template then reloads it on its next read.
                m_Template = null;
            }
        }

        public ITypicalLegalPaymentTemplate Template
        {
            get
            {
                // The TemplateID check also runs CheckLoad, so m_TemplateID has been loaded before
                // the next line reads it. No id means a shared parameter, and that returns null.
                if (m_Template == null && TemplateID.HasValue)
                {
                    m_Template = RBusinessObjectFactory.Current.GetObject(m_TemplateID.Value, typeof(RTypicalLegalPaymentTemplate)) as ITypicalLegalPaymentTemplate;
                }
                return m_Template;
            }
            set
            {
                m_Template = value;
                // Keeps the id in step with the object, so TemplateID returns the same value
                // whichever field it reads.
                m_TemplateID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged("Template");
            }
        }

        /// <summary>
        /// Значения других параметров, от которых зависит список; a new context drops the read list.
        /// </summary>
        public RListValueParameterContext ListParameterContext
        {
            get { return m_ListParameterContext; }
            set
            {
                m_ListParameterContext = value;
                // The accepted values depend on this context, so a new context forces them to be
                // read again.
                m_AcceptedValues = null;
            }
        }

        /// <summary>
        /// Допустимые значения сохраненного параметра, read once per context.
        /// </summary>
        public IStandardCollection AcceptedValues
        {
            get
            {
                // The collection is built once and kept until the SQL text or the context changes.
                // A non-list parameter caches an empty collection and never calls the server.
                if (m_AcceptedValues == null)
                {
                    m_AcceptedValues = new RStandardCollection();
                    if (IsListParameter)
                    {
                        // The service is handed the whole parameter rather than the SQL text.
                        m_AcceptedValues.Load(new RGetParameterAcceptedValuesService(this));
                    }
                }
                return m_AcceptedValues;
            }
        }

        /// <summary>
        /// Runs the current SQL text of the parameter, saved or not, and returns its rows.
        /// </summary>
        public RStandardCollection GetAcceptedValuesBySQL()
        {
            // Builds a new collection on every call and keeps no cache. It runs the text that the
            // property holds now, even when that text is unsaved, and passes no list context.
            RStandardCollection result = new RStandardCollection();
            result.Load(new RGetAcceptedValuesBySQLService(SqlForAcceptedValues));
            return result;
        }
    }
}
