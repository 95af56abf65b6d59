/*
 * Card service contract covering card lookup and numbering, number display and masking, embossing
 * names, access checks for full numbers and ident texts, and reference lists of personalization
 * centers and card ranges. Its GetCard matches ICard.GetCard in signature, and AllCardRanges
 * returns the range collection with its lookup and filter calls.
 */
using System.Collections.Generic;
using QUARATOR.Core.Serealizing;
using QUARATOR.Core.Serealizing.PersistentStorage;
using QUARATOR.Core.DataEngine;
using QUARATOR.Core.DataEngine.Binding;
using QUARATOR.Core.ComplexTypes;
using QUARATOR.Core.DataEngine.Binding.BindHelpers;
using QUARATOR.Core.DataEngine.Core;
using QUARATOR.Core.DataEngine.Query;
using QUARATOR.Core.ComplexTypes.TypedCollection;
using QUARATOR.Core.DataType;
using QUARATOR.ViewModel.Core;
using QUARATOR.Data.Access.PersistentStorage;
using QUARATOR.Data.Access.PersistentStorage.DataReaders;
using QUARATOR.Core;
using QUARATOR.Core.RegByte;
using QUARATOR.Core.Persistence;
using QUARATOR.Core.ComplexTypes.Threading;
using QUARATOR.Data.Access.Oracle;
using QUARATOR.Business.Client;
using QUARATOR.Core.Exceptions;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Core.Logger;
using QUARATOR.Core.NetServer;
using System.Collections;
using QUARATOR.Core.SmartBinding.DataClient;
using QUARATOR.Core.NetServer.Config;
using QUARATOR.Core.NetServer.TransactionHadlers;
using QUARATOR.Business.Comparers;
using QUARATOR.Business.BankOperation.DataAccess;
using QUARATOR.Business.Money;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.ComplexTypes.TypedCollection.StringKey;
using QUARATOR.Business.BankTopology;
using QUARATOR.ViewModel;
using QUARATOR.Business.Core.CommonViewModel;
using QUARATOR.Business.Core.RemoteDataClient;
using QUARATOR.ViewModel.Catalog;
using QUARATOR.ViewModel.Managers;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Address;

namespace QUARATOR.Business.Card
{
  public interface ICardManager : IBDObjectReference, IName
  {
    IList<ICard> getAgreeCards(IBaseAgree agree);
    /// <summary>
    /// Builds a number string from a card range, the agreement, a source document id and a script
    /// state; the result is a string, not a card.
    /// </summary>
    string GenerateCardNumber(ICardRange cardRange, IBaseAgree agree, decimal sourceDocID, IScriptState scriptState);
    /// <summary>
    /// Takes the number and the total length the finished number must have, returning an int rather
    /// than a string.
    /// </summary>
    int GetCardLuhn(string cardNumber, int totalCardNumberLength);
    ICard GetCard(string cardNumber);
    /// <summary>
    /// Read-only flag that sits beside VisibleCardNumber and MaskCardNumber; the interface offers
    /// no other sign of whether a full number may be shown.
    /// </summary>
    bool IsVisibleFullCardNumberAccess
    {
      get;
    }
    string VisibleCardNumber(string cardNumber);
    string MaskCardNumber(string cardNumber);
    string GetEmbossName(INatural client, ICardRange cardRange);
    bool IsCardIdentTextAccess
    {
      get;
    }
    bool IsCardIdentTextEdit
    {
      get;
    }
    /// <summary>
    /// Центра персонализации на текущий день
    /// </summary>
    IExternalSystemCollection AllCardPersonalizationCenters
    {
      get;
    }
    ICardValidationErrorCollection EmptyCardValidationErrorCollection
    {
        get;
    }
    ICardDataRangeCollection AllCardRanges
    {
      get;
    }
  }

}
