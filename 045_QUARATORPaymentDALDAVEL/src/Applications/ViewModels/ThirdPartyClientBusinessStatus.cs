using System.Collections.Generic;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Статус стороннего плательщика
    /// </summary>
    public class ThirdPartyClientBusinessStatus : RBaseObject
    {
        /// <summary>
        /// ИНЦД доп. информации о статусе предпринимателя
        /// </summary>
        private static int StatusINCD = 4;

        /// <summary>
        /// Наименование статуса предпринимателя
        /// </summary>
        string statusName;

        /// <summary>
        /// Атрибут статуса
        /// </summary>
        static IAttribute businessStatusAttribute;

        /// <summary>
        /// Документ доп. информации по ОД
        /// </summary>
        OperPhaseDocumentAddInfo addinfo;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="addinfo">Документ доп. информации по ОД</param>
        public ThirdPartyClientBusinessStatus(OperPhaseDocumentAddInfo addinfo)
        {
            New = true;
            this.addinfo = addinfo;
            if (BusinessStatusAttribute != null)
            {
                // The status is read through the attribute ShortName, while the list of choices
                // comes from the same static attribute.
                StatusName = addinfo[BusinessStatusAttribute.ShortName].Value != null ? addinfo[BusinessStatusAttribute.ShortName].Value.ToString() : string.Empty; 
            }
        }

        /// <summary>
        /// Статус предпринимателя
        /// </summary>
        public string StatusName
        {
            get
            {
                // A null backing field is normalised to empty, so bindings never receive null.
                if (string.IsNullOrEmpty(statusName))
                {
                    statusName = string.Empty;
                }

                return statusName;
            }
            set
            {
                statusName = value;
                RaisePropertyChanged(() => StatusName);

                if (BusinessStatusAttribute != null)
                {
                    // The value is stored as it stands; the form's view model already turns the
                    // EmptyBusinessStatus placeholder into an empty string before setting it.
                    addinfo[BusinessStatusAttribute.ShortName].Value = value; 
                }
            }
        }

        /// <summary>
        /// Очистка статуса
        /// </summary>
        public void Clear()
        {
            StatusName = string.Empty;
        }

        /// <summary>
        /// Пустое значение
        /// </summary>
        public static string EmptyBusinessStatus
        { 
            get
            {
                return @"<Не предприниматель>";
            }
        }

        /// <summary>
        /// Атрибут статуса стороннего плательщика
        /// </summary>
        public static IAttribute BusinessStatusAttribute
        {
            get
            {
                if (businessStatusAttribute == null)
                {
                    // The attribute is looked up once on type 200 by INCD and cached in a static
                    // field; if it is not found the lookup is repeated on each access.
                    IType od = RTypePull.GetTypeDeclaration(200);
                    businessStatusAttribute = od.AllAttributes.FindByINCD(StatusINCD);
                }

                return businessStatusAttribute;
            }
        }

        /// <summary>
        /// Возможные значения статуса
        /// </summary>
        public static List<string> BusinessStatusNames
        {
            get
            {
                // The list is built once and cached statically, and it stays empty if the
                // attribute was missing at the first call.
                if (businessStatuses == null)
                {
                    businessStatuses = new List<string>();
                    if (BusinessStatusAttribute != null)
                    {
                        INamedValueCollection pv = BusinessStatusAttribute.GetPossibleValues();
                        // The placeholder is added first, so it is always the first choice, ahead
                        // of the possible values.
                        businessStatuses.Add(EmptyBusinessStatus);

                        foreach (INamedValue v in pv)
                        {
                            businessStatuses.Add(v.Value.ToString()); 
                        }
                    }
                } 

                return businessStatuses;
            }
        }

        /// <summary>
        /// Возможные значения статусов стороннего плательщика
        /// </summary>
        static List<string> businessStatuses;
    }
}
