/*
 * Correspondent account that extends RAccount with a rating and an external (nostro) account
 * number. It is loaded by the procedure named in the class attribute, with the ID passed as input.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.Money;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Корр. счет
    /// </summary>
    [RSavedClassPropertyAttribute("p_nACNC", "p_nACNC", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedureAttribute("ACC_CLEARING.CorrAccount_Get", AutoAddErrorParam = false, ThisOnly = true)]
    public class RCorrespondentAccount : RAccount
    {
        decimal m_Rating; //Рейтинг

        string m_NostroAccountNumber; //Счет Ностро 

        /// <summary>
        /// Both constructors set the correspondent-account type, so an instance keeps that type
        /// whether it is built from an ID for loading or built empty for saving.
        /// </summary>
        public RCorrespondentAccount(decimal id)
            : base(id)
        {
            SetTypeID(RObjectStandardTypes.CorrespondentAcount);
        }

        //конструктор для сохранения 
        public RCorrespondentAccount()
        {
            SetTypeID(RObjectStandardTypes.CorrespondentAcount);
        }


        [RSavedPropertyAttribute("RATING")]
        public decimal Rating
        {
            // Getters call CheckLoad before reading. Setters only store the value and raise no
            // change notification.
            get { CheckLoad(); return m_Rating; }
            set { m_Rating = value; }
        }

        [RSavedPropertyAttribute("EXTERNAL_NUMBER")]
        public string ExternalAccountNumber
        {
            get { CheckLoad(); return m_NostroAccountNumber; }
            set { m_NostroAccountNumber = value; }
        }
    }
}
