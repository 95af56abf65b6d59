using System.Linq.Expressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.PaymentDirectories;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления назначения платежа
    /// </summary>
    public class ROperPhaseAssignment : RObservableContentControl
    {
        /// <summary>
        /// Шаблон назначения платежа
        /// </summary>
        private IAssignment templateAssignment;
        /// <summary>
        /// Объект-значение назначения платежа
        /// </summary>
        private RCurrencyTransactionAssignment vOAssignment;
        /// <summary>
        /// Значение 
        /// </summary>
        private string value;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="assignment">Шаблон назначения платежа</param>
        public ROperPhaseAssignment(IAssignment assignment)
        {
            // The template must be assigned first because the next line reads
            // TemplateAssignment.Value from it.
            TemplateAssignment = assignment;
            VOAssignment = new RCurrencyTransactionAssignment(TemplateAssignment.Value);
            // Value starts as the text held by the value object, so the screen shows the template
            // text before any directory record is applied.
            Value = VOAssignment.Assignment;
        }

        /// <summary>
        /// Шаблон назначения платежа
        /// </summary>
        public IAssignment TemplateAssignment
        {
            get 
            { 
                return templateAssignment; 
            }

            set 
            { 
                templateAssignment = value;
                RaisePropertyChanged(() => TemplateAssignment);
            }
        }

        /// <summary>
        /// Объект-значение назначения платежа
        /// </summary>
        internal RCurrencyTransactionAssignment VOAssignment
        {
            get 
            { 
                return vOAssignment; 
            }

            set 
            { 
                vOAssignment = value;
                RaisePropertyChanged(() => VOAssignment);
            }
        }

        /// <summary>
        /// Значение
        /// </summary>
        public string Value
        {
            get 
            { 
                return value; 
            }

            set 
            { 
                this.value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Выполняет назначение платежа
        /// </summary>
        /// <param name="VO">Объект назначения платежа</param>
        public void MakeAssignmen(RCurrencyTransactionDirectoryRecord VO)
        {
            // The computed text replaces Value and raises PropertyChanged, so any binding to Value
            // sees the new purpose text.
            Value = VOAssignment.MakeAssignment(VO); 
        }
    }
}
