/*
 * Exposes a third-party payer's trust number and trust date as bindable properties over an
 * additional-info document. The constructor looks up, once, which of the two attributes the
 * document's type declares with an additional-info realization. Each getter and setter then checks
 * its attribute before touching the document, so an undeclared attribute reads as empty or null
 * and ignores writes. ClearTrust resets both values through those same setters.
 */
using System;
using System.Linq;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Поручение стороннего плательщика
    /// </summary>
    public class ThirdPartyClientTrust : RBaseObject
    {
        /// <summary>
        /// Документ доп. информации
        /// </summary>
        OperPhaseDocumentAddInfo addinfo;
        /// <summary>
        /// Атрибут номер доверенности
        /// </summary>
        IAttribute notaryNumAttribute;
        /// <summary>
        /// Атрибут дата доверенности
        /// </summary>
        IAttribute notaryDateAttribute;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="addinfo">Документ доп. информации</param>
        public ThirdPartyClientTrust(OperPhaseDocumentAddInfo addinfo)
        {
            New = true;
            this.addinfo = addinfo;
            // Must come after addinfo is assigned, because the lookup reads its TypeID; the input
            // flags and both properties depend on the two fields it fills.
            GetAttributes();
        }

        /// <summary>
        /// Признак - можно вводить номер поручения
        /// </summary>
        public bool CanInputTrustNum
        {
            get 
            {
                return notaryNumAttribute != null;
            }
        }

        /// <summary>
        /// Признак - можно вводить дату поручения
        /// </summary>
        public bool CanInputTrustDate
        {
            get 
            {
                return notaryDateAttribute != null;
            }
        }

        /// <summary>
        /// Признак - есть возможность ввода поручения
        /// </summary>
        public bool CanInputTrust
        {
            get
            {
                // True if either attribute was found, and false only when the type declares
                // neither of them.
                return CanInputTrustNum || CanInputTrustDate;
            }
        }

        /// <summary>
        /// Номер поручения
        /// </summary>
        public string NotaryNum
        {
            get
            {
                string result = string.Empty;
                if (notaryNumAttribute != null)
                {
                    // A null stored value reads as an empty string rather than null.
                    result = addinfo[AttributeSystemName.BeneficiaryTrustNotaryNum].Value != null ? addinfo[AttributeSystemName.BeneficiaryTrustNotaryNum].Value.ToString() : string.Empty;
                }

                return result;
            }

            set
            {
                // When the attribute is not declared, the write is dropped and no change
                // notification is raised.
                if (notaryNumAttribute != null)
                {
                    addinfo[AttributeSystemName.BeneficiaryTrustNotaryNum].Value = value;
                    RaisePropertyChanged(() => NotaryNum);
                }
            }
        }

        /// <summary>
        /// Дата поручения
        /// </summary>
        public DateTime? NotaryDate
        {
            get
            {
                DateTime? result = null;
                if (notaryDateAttribute != null)
                {
                    // The as-cast gives null both for an unset value and for any stored value that
                    // is not a date.
                    result = addinfo[AttributeSystemName.BeneficiaryTrustNotaryDate].Value as DateTime?;
                }

                return result;
            }

            set
            {
                if (notaryDateAttribute != null)
                {
                    addinfo[AttributeSystemName.BeneficiaryTrustNotaryDate].Value = value;
                    RaisePropertyChanged(() => NotaryDate);
                }
            }
        }

        /// <summary>
        /// Очистить поручение
        /// </summary>
        public void ClearTrust()
        {
            // Goes through the setters, so each field is cleared only if its attribute is
            // declared.
            NotaryNum = string.Empty;
            NotaryDate = null;
        }

        /// <summary>
        /// Получить атрибуты
        /// </summary>
        void GetAttributes()
        {
            var ot = RTypePull.GetTypeDeclaration(addinfo.TypeID);
            // FirstOrDefault leaves the field null when the type has no matching attribute with an
            // additional-info realization, which turns off the matching input flag.
            notaryNumAttribute = ot.AllAttributes.Where(p => p.IsHasDopInfoRealization && p.SystemName == AttributeSystemName.BeneficiaryTrustNotaryNum).FirstOrDefault();
            notaryDateAttribute = ot.AllAttributes.Where(p => p.IsHasDopInfoRealization && p.SystemName == AttributeSystemName.BeneficiaryTrustNotaryDate).FirstOrDefault();
        }
    }
}
