using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;

using QUARATOR.Common.DBProvider.SQL;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ProductBase.AccountHolder;
using QUARATOR.Business.ProductBase.Contract;
using QUARATOR.Business.Agreement;
using QUARATOR.Card.Service;
using QUARATOR.Business.Others;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common.ExternalSystems.BISystem;
using System.Text.RegularExpressions;

namespace QUARATOR.Business.Card 
{
    /// <summary>
    /// Every constructor fixes the type ID to the card transaction type through Initialization.
    /// </summary>
    public class RCardTransaction : RBaseCardTransaction, ICardTransaction
    {
        /// <summary>
        /// Конструктор для идентификатора и имени объекта
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        public RCardTransaction(decimal id, string name)
            : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для идентификатора
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public RCardTransaction(decimal id)
            : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор 
        /// </summary>
        public RCardTransaction()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для новго объекта
        /// </summary>
        /// <param name="bNew">Новый.</param>
        public RCardTransaction(bool bNew)
            : base(bNew)
        {
            Initialization();
        }

        protected void Initialization()
        {
            this.SetTypeID(RObjectStandardTypes.CardTransaction);
        }

        /// <summary>
        /// This adds a card number check on top of the base checks. All other properties pass
        /// through with only the base result.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case TransactionCardFields.P002:
                    // The card number must be digits only. The pattern needs at least one digit,
                    // so an empty string fails. A null value fails as well.
                    Regex reg_exp = new Regex("^\\d+$");
                    if (propValue == null || !reg_exp.IsMatch((string)propValue))
                    {
                        IError error = new RError("TEXT", "Номер карты должен состоять из цифр");
                        errors.Add(error);
                    }
                    else if (((string)propValue).Length > 19)
                    {
                        IError error = new RError("TEXT", "Номер карты должен быть менее 19 символов");
                        errors.Add(error);
                    }
                    break;
                default:
                    break;
            }

            return errors;
        }

        //Процедура выполняется перед проведением средствами
        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateAfterSaving(provider);
            // This runs only for a saved object with a link. A link holding an authorization
            // message (AuthMessageId above 0) but no financial one (FinMessageId 0) is reported as
            // an error after saving.
            if (this.ID > 0 &&
                this.ConnectionFinAuth!=null &&
                this.ConnectionFinAuth.FinMessageId == 0 &&
                this.ConnectionFinAuth.AuthMessageId > 0)
            {
                IError errorMessageAuth = new RError("TEXT", "Связь финансового и авторизационного сообщения была сохранена некорректно");
                errors.Add(errorMessageAuth);
            }
            return errors;
        }
    }

    /// <summary>
    /// A credit to a card built from fixed message values plus parameters fetched from a service.
    /// </summary>
    public  class ROriginalCreditTransaction : RCardTransaction
    {
        /// <summary>
        /// This is cached after the first successful fetch in Operation.
        /// </summary>
        private IBankOperation objBankOperation = null; //ссылка на ссылку

        /// <summary>
        /// Конструктор для идентификатора и имени объекта
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        public ROriginalCreditTransaction(decimal id, string name)
            : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для идентификатора
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public ROriginalCreditTransaction(decimal id)
            : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор 
        /// </summary>
        public ROriginalCreditTransaction()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для новго объекта
        /// </summary>
        /// <param name="bNew">Новый.</param>
        public ROriginalCreditTransaction(bool bNew)
            : base(bNew)
        {
            Initialization();
        }

        private void Initialization()
        {
            this.TypeID = (long)RObjectStandardTypes.CardTransaction;
        }

        /// <summary>
        /// The fixed fields are set first because CalculateParameters builds its service from ESH9,
        /// P003 and P024 assigned here.
        /// </summary>
        public void Create(RWorkstation p_objWorkPlace, string p_sCardNumber, RSum p_objTransactionSum)
        {
            MTID = 1240;
            ESH9 = "VISA"; //PSYS
            P002 = p_sCardNumber; //P002 Account Number - PAN
            P024 = 200; //P024
            P003 = new decimal(220000); //Processing Code
            TransactionSum = p_objTransactionSum; //P004 Transaction Sum
            P026 = 4829; //Код категории продавца (MCC) P000048
            TRNT = "08"; //P025 код причины / код типа транзакции
            SCDE = 1; //P016 Symbol code ROBJECT_COLUMNS
            TPRF = 1; //Код типа потока информации / профиля транзакции PXX00033
            BMTP = 41; //код типа карты SXX00013

            // The text fields are set to empty strings so that none of them stays null.
            ERRS = string.Empty; //код ошибки
            ECSL = string.Empty; //код результата авторизации
            P063 = string.Empty; //P063 эмитент-определнное понятное пользователю сообщение
            P123 = string.Empty; //P123 месторасположение точки обслуживания (ATM/ POS)
            ADCI =  string.Empty;//P021 дополнительная информация код
            SH06 = string.Empty; //SXX00022 Дополнительная информация
            P038 = string.Empty; //P038 код разрешения идентификации
            P037 = string.Empty; //P037

            // This call must stay last; it reads the fields set above and overwrites ID.
            CalculateParameters(p_objWorkPlace);
        }

        private void CalculateParameters(RWorkstation p_objWorkPlace)
        {
            IRSaveProvider pConnection = null;
            // Both variables hold the same provider. The finally block disposes it even when
            // Execute throws.
            IRSaveProvider tmpConn = pConnection = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                // A null P003 is passed to the service as 0.
                RGetCardTransactionParametersService objService = 
                    new RGetCardTransactionParametersService(p_objWorkPlace, ESH9, P003 ?? 0, P024, this.ID);
                objService.Execute(pConnection);

                P041 = objService.P041;
                MBID = objService.MBID;
                P031 = objService.P031;
                P032 = objService.P032;
                ABIN = objService.ABIN;
                // ID is replaced by the service's STRF, so after Create the object's identity
                // comes from the service.
                ID = objService.STRF;
                P043 = objService.P043;
                P022 = objService.P022;
                P042 = objService.P042;
                INFO = objService.INFO;
            }

            finally
            {
                if (tmpConn != null)
                {
                    tmpConn.Dispose();
                }
            }
        }

        public IBankOperation Operation
        {
            get
            {
                CheckLoad();
                // StdGet is called only while the field is null; once it returns a value, that
                // value is reused.
                if (objBankOperation == null)
                {
                    objBankOperation = (IBankOperation)this.StdGet(objBankOperation, "Operation");
                }
                return objBankOperation;
            }
        }
    }
}
