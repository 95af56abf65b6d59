using System;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Data.Access.PersistentStorage;
using QUARATOR.Business.Core;
using QUARATOR.Core.ComplexTypes;
using QUARATOR.Core.Persistence;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree;
using QUARATOR.Core.ComplexTypes.TypedCollection;
using QUARATOR.Business.Money;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.Core.SmartBinding.DataClient;

namespace QUARATOR.Business.Card
{
  /// <summary>
  /// Card business object; it also exposes the identification texts and contact info.
  /// </summary>
  public interface ICard : IBusinessObject, ICardIdentText, IObjectWithContactInfo
  {
    /// <summary>
    /// Masked form of the P002 number, safe to display; read-only.
    /// </summary>
    string MaskP002 { get;}
    INaturalIdentDocType DocType { get; set; }//Если карта представленная - то тут документ держателя, в карте только наименование
    /// <summary>
    /// Только для обновления данных при редактировании.
    /// аккаунт не создается & не удаляется. !!
    /// </summary>
    IBaseAgree Agree { get; }

    /// <summary>
    /// Read-only supplementary-card flag.
    /// </summary>
    decimal? SupplmntCardFlag { get; }
    decimal? PAN_Active { get; set; }
    DateTime? StardCardDate { get; set; }
    DateTime? AnnulmentDate { get; set; }
    decimal? DistributionDepartment { get; set; }
    string ExceptionIndicator { get; set; }
    ICardOnlineParameters OnlineParameters { get;  }
    ICardRange CardDateRange { get; set; }
    ICardGroup CardGroup { get; set; }
    /// <summary>
    /// Имя карты эмбосиря на карту
    /// </summary>
    string CardholdEmbossName { get; set; }
    /// <summary>
    /// PAN - текущий Primary Account Number -   
    /// проверяется code2: Processing OperationRouter
    /// содержит номер карты
    /// основная функция формирования - getCardNumber()
    /// </summary>
    string PAN { get; set; }

    /// <summary>
    /// Код дизайна карты
    /// </summary>
    int DesignCode { get; set; }

    /// <summary>
    /// Последняя операция над картой:
    /// Создание, перевыпуск, представление, окончательное изготовление, аннулирование, уничтожение 
    /// (Под уничтожением понимается отметка о закрытии карты)
    /// </summary>
    cardActionType ActType
    {
      get;
      set;
    }
    ICurrency Currency { get; set; }
    ICardDising CardDising { get; set; }
    IDepartment DistrDepartment { get; set; }
    /// <summary>
    /// Read-only client id of the card holder.
    /// </summary>
    decimal ClientID{ get; }

    /// <summary>
    /// Kind of card; read-only.
    /// </summary>
    CardTypes CardType { get; }

    /// <summary>
    /// Overloads: the second also takes a card group and the operation id.
    /// </summary>
    ICard Create(IBaseAgree _agree);
    /// <summary>
    /// Builds the card number from an operation id.
    /// </summary>
    string getCardNumber(decimal opid);
    /// <summary>
    /// Возвращает имя для эмбосирования на карту 
    /// вместе со словом временная картка в случае если 
    /// карта является основным обьектом PreparedCArd (представленная карта).
    /// </summary>
    string GetEmbosName();
    ICard Create(IBaseAgree _agree, ICardGroup gGroup, decimal opid);
    ICardGroupCollection getCardGroups();
    ICardDisingCollection getCardDisings();
    ICardDising getCardDising();
    ICard GetCard(string cardNumber);
    DateTime? ExpiryDate { get; set; }
    string CompanyEmbossName { get; set; }
    /// <summary>
    /// Payment system checks by card.
    /// </summary>
    bool IsVisaCard();
    bool IsMCICard();
    void ChangeCardDocumentType(IBankOperation bankOperation, INaturalIdentDocType newDocumentType);
  }

}
