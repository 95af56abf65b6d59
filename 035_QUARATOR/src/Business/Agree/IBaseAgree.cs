using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Correspondent;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core.Globalization;
using QUARATOR.Utility.Reflection;
using QUARATOR.Business.Document.Payment;
using QUARATOR.Utility.Enums;
using QUARATOR.Business.Document;
using QUARATOR.Business.Dealing;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankProduct.Term;
using QUARATOR.BankProduct.Rate;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.CMK;
using QUARATOR.Utility.Metadata;
using QUARATOR.BankProduct.Utilites;


namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Интерфейс базового договора
    /// </summary>
    public interface IBaseAgree : QUARATOR.Business.Core.IObject, IDynamicTypeDescriptor
    {
        /// <summary>
        /// Тип документа договора
        /// </summary>
        INaturalIdentDocType DocumentType { get; set; }

        /// <summary>
        /// Валюта договора
        /// </summary>
        ICurrency AgreeCurrency { get; set; }


        /// <summary>
        /// Коллекция счетов договора
        /// </summary>
        IAccountCollection Accounts { get; }

        /// <summary>
        /// Коллекция основных счетов договора
        /// </summary>
        IAccountCollection MainAccounts { get; }


        /// <summary>
        /// Подразделения, установившие договор
        /// </summary>
        IDepartment CreateDepartment { get; }

        /// <summary>
        /// Список документов договора
        /// </summary>
        IList<IDocument> LinkedDocuments { get; }

        /// <summary>
        /// Подразделение, принявшее на обслуживание
        /// </summary>
        IDepartment ServiceDepartment { get; set; }

        /// <summary>
        /// Суммарный взвешенный коэффициент риска договора
        /// </summary>
        decimal CURC { get; }

        /// <summary>
        /// Владелец договора
        /// </summary>
        IClient Owner { get; }

        /// <summary>
        /// Юр.лицо
        /// </summary>
        ILegalUnit LegalUnit { get; }

        /// <summary>
        /// Дата начала действия договора
        /// </summary>
        DateTime? AgreeActivateDate { get; }

        /// <summary>
        /// Дата окончания действия договора
        /// </summary>
        DateTime? AgreeDeActivateDate { get; }

        /// <summary>
        /// Еффективная дата окончания договора 
        /// </summary>
        DateTime DateEnd { get; }

        /// <summary>
        /// Cards issued under this agreement. The property has no setter, so callers can change the
        /// contents of the collection but cannot replace it.
        /// </summary>
        ICollection<ICard> Cards { get; }

        /// <summary>
        /// Bank product this agreement is based on. It is read-only here, so a caller cannot assign
        /// a different product through this interface.
        /// </summary>
        IProductBase BankProduct { get; }

        /// <summary>
        /// Изменить тип договора
        /// </summary>
        /// <param name="newDocumentType">Новый тип документа договора</param>
        void ChangeAgreeDocumentType(INaturalIdentDocType newDocumentType);

        /// <summary>
        /// Коллекция документов номинальных счетов договора
        /// </summary>
        INominalAccountDocumentCollection NominalAccountDocuments { get; }

        /// <summary>
        /// Выдержка из лицензии банка для депозита 
        /// </summary>
        string IDLimit { get; set; }
    }
}
