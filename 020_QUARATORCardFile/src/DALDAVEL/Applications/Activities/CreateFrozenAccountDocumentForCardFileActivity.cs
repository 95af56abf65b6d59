/*
 * Reads a stored tax message, pulls client names and account numbers out of it, and resolves each
 * pair to an account through a database service. It then either creates freeze documents for those
 * accounts or records operation documents for freezes already on them. Process drives the work:
 * parsing fills AccountsCollection first, and WorkMode decides what follows. In mode 1, each
 * account gets a new freeze document; its restriction and agreement link are attached, the
 * document is saved in its own transaction, and then an operation document pointing at it is
 * saved. Errors in most steps are wrapped and appended to the script state's error collection
 * instead of stopping the activity, so later steps run on whatever earlier steps produced.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities 
{
/// <summary>
/// TransactionDate, TransactionIDInDate and WorkMode must all be set with values before Process
/// runs, since each is read through .Value.Value.
/// </summary>
public class CreateFrozenAccountDocumentForCardFileActivity: RNonInterfacePhaseActivity
{        
	public CreateFrozenAccountDocumentForCardFileActivity(IScriptState scriptState) : base(scriptState)
	{
		Visible = true;
	}
			
    #region Свойства


    private const string ClientBeginDivider = "НаимНП:";
    private const string AccountBeginDivider = "НомСч:";
    private const string AccountEndDivider = "ВидСч:";

    /// <summary>
    /// Chosen once from the whole message text, so every entry of one message ends its client name
    /// at the same marker.
    /// </summary>
    private string ClientEndDivider;

    private RTaxMessage m_InputTaxMessage;
    public RTaxMessage InputTaxMessage
    {
      get
      {
        // Loaded once on first read, keyed by TransactionDate and TransactionIDInDate; a value
        // given through the setter is used as is and is not reloaded.
        if (m_InputTaxMessage  == null)
        {
          m_InputTaxMessage = new RTaxMessage(TransactionDate.Value.Value, "H", TransactionIDInDate.Value.Value);
          m_InputTaxMessage.Load();
        }
        return m_InputTaxMessage;
      }
      set
      {
        m_InputTaxMessage = value;
      }
    }

    List<RFrozenAccountDocument> m_FrozenAccountDocumentsCollection;
    public List<RFrozenAccountDocument> FrozenAccountDocumentsCollection
    {
      get
      {
        if (m_FrozenAccountDocumentsCollection == null)
        {
          m_FrozenAccountDocumentsCollection = new List<RFrozenAccountDocument>();
        }
        return m_FrozenAccountDocumentsCollection;
      }
    }

    List<IAccount> m_AccountsCollection;
    public List<IAccount> AccountsCollection
    {
      get
      {
        if (m_AccountsCollection == null)
        {
          m_AccountsCollection = new List<IAccount>();
        }
        return m_AccountsCollection;
      }
    }

    private IEnumerable<ITypicalRestriction> m_TypicalRestrictionCollection;
    public IEnumerable<ITypicalRestriction> DocumentTypicalRestrictions
    {
      get
      {
        // The preference list is read once and cached, but the category filter is applied again on
        // each access, so DocumentTypicalRestriction filters anew every time it is read.
        if (m_TypicalRestrictionCollection == null)
        {
          m_TypicalRestrictionCollection = REnvironment.Current.SystemPreferences.TypicalRestrictionCollection;
        }
        return m_TypicalRestrictionCollection.Where(r => r.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForFrozenAccountDocument);
      }
    }

    public ITypicalRestriction DocumentTypicalRestriction
    {
      get
      {
        // Yields null when no restriction of this category has ID 83; saveRestrictions then fails
        // on reading Flag for a new restriction and records an error.
        return DocumentTypicalRestrictions.Where(restr => restr.ID == 83).FirstOrDefault();
      }
    }

    public NumberWrapper TransactionIDInDate 
    {
      get; set;
    }

    public DateWrapper TransactionDate 
    {
      get; set;
    }

    public NumberWrapper WorkMode
    {
      get; set;
    }
    #endregion

   #region методы

    protected override void Process(IActivityParameters parameters)
    {
      createFrozenAccountsCollectionByTaxMessage();
      // Mode 1 creates and saves new freeze documents; any other value only adds operation
      // documents for freezes already linked to the parsed accounts.
      if (WorkMode.Value.Value == 1)
      {
        createFrozenAccountDocumentsCollection();
        saveFrozenAccountDocumentCollection();
      }
      else
      {
        foreach (RAccount account in AccountsCollection)
        {
          // Type 197 links are the account's restrictions. Only restrictions whose owner is a
          // freeze document that is not yet Closed get an operation document, so completed
          // freezes are skipped.
          var links = account.ObjectLinkCollection.Where(cur => cur.Member.TypeID == 197);
          foreach (var link in links)
          {
            var restr = link.Member as RObjectRestriction;
            if(restr != null)
            {
              var doc = restr.Owner as RFrozenAccountDocument;
              if(doc != null && doc.ApplicationState != FrozenAccountDocumentState.Closed)
              {
                createOperationDocument(doc);
              }
            }
          }
        }
      }
    }

    private void createFrozenAccountsCollectionByTaxMessage()
    {
      try
      {
        string message = InputTaxMessage.ClobObject.Value;
        // Splitting on '@' with empty parts dropped gives the entries; part 0 is skipped because
        // the loop starts at 1, and parts that trim to '===' are skipped as separators.
        string[] entryCollection = message.Split("@".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        ClientEndDivider = message.Contains("РЕШЕНОТМЕНА") ? "НомРешПр:": "АдрНП:";

        for (int entryIndex = 1; entryIndex < entryCollection.Count(); entryIndex++)
        {
          if (entryCollection[entryIndex].Trim() != "===")
          {
            int clientBeginIndex = entryCollection[entryIndex].Trim().IndexOf(ClientBeginDivider);
            int clientEndIndex = entryCollection[entryIndex].Trim().IndexOf(ClientEndDivider);
            // The client name is the trimmed text between the two markers. For example, if the
            // begin marker sits at index 2 and the end marker at index 20, the substring starts at
            // 2 + 7 = 9 and runs 20 - 2 - 7 = 11 characters. A missing marker makes IndexOf return
            // -1, which breaks the Substring arithmetic. Because the catch sits outside both
            // loops, one bad entry ends parsing of all later entries, while accounts already added
            // stay in the list.
            string client = entryCollection[entryIndex].Trim().Substring(clientBeginIndex + ClientBeginDivider.Length, 
                                                                                       clientEndIndex - clientBeginIndex - ClientBeginDivider.Length).Trim();

            // Within an entry, '#' separates account blocks. Part 0 holds the client data and is
            // skipped, and each later part yields one account number between its own two markers,
            // paired with the entry's client.
            string[] accountCollection = entryCollection[entryIndex].Trim().Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int accountIndex = 1; accountIndex < accountCollection.Count(); accountIndex++)
            {  
              int accountBeginIndex = accountCollection[accountIndex].Trim().IndexOf(AccountBeginDivider);
              int accountEndIndex = accountCollection[accountIndex].Trim().IndexOf(AccountEndDivider);
              string accountNumber = accountCollection[accountIndex].Trim().Substring(accountBeginIndex + AccountBeginDivider.Length,
                                                                                      accountEndIndex - accountBeginIndex - AccountBeginDivider.Length).Trim(); 
              addAccount(client, accountNumber);
            }
          }
        }
      }
      catch(Exception ex)
      {
        RGeneralException exception = new RGeneralException("Ошибка разбора сообщения:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }

    private void addAccount(string client, string account)
    {
      try
      {
        // Each lookup has its own try, so a failed lookup drops only this account and the rest of
        // the message is still processed.
        GetAccountByAccNumberAndClientNameAdapter adapter = new GetAccountByAccNumberAndClientNameAdapter(account, client);
        adapter.Execute();
        // The adapter returns the account id in ACNC, and it stays 0 if the service sets nothing.
        // An account that cannot be loaded or cast is reported by the catch and not added, so the
        // later loops never meet a null.
        RAccount restrictedAcc = RBusinessObjectFactory.Current.GetObject(adapter.ACNC, RObjectStandardTypes.Account) as RAccount;
        if (restrictedAcc == null)
          throw new RGeneralException("TEXT", "Не найден счёт " + account + " клиента " + client);
        AccountsCollection.Add(restrictedAcc);
      }
      catch(Exception ex)
      {
        RGeneralException exception = new RGeneralException("Ошибка заполнения коллекции блокируемых счетов:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }

    private void createFrozenAccountDocumentsCollection()
    {
      // Builds one new, unsaved document per parsed account, in list order; nothing here catches
      // errors, so an exception from initializeFrozenDocument stops Process.
      foreach (RAccount account in AccountsCollection)
      {
        RFrozenAccountDocument fDoc = initializeFrozenDocument(account);
        FrozenAccountDocumentsCollection.Add(fDoc);
      }
    }

    private void saveFrozenAccountDocumentCollection()
    {
      // The order matters: the restriction and the agreement link are added to the document's
      // collections before the document is saved. The operation document comes last because it
      // copies the document's TypeID and ID. Each helper catches its own errors, so the operation
      // document is still attempted when the save failed.
      foreach (RFrozenAccountDocument fDoc in FrozenAccountDocumentsCollection)
      {
        saveRestrictions(fDoc);
        saveFrozenDocumentAgreeLink(fDoc);
        saveFrozenAccountDocument(fDoc);
        createOperationDocument(fDoc);
      }
    }

    private void saveFrozenAccountDocument(RFrozenAccountDocument doc)
    {
      IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
      try
      {
        provider.BeginTransaction(ScriptState);
        // Each document is saved in its own transaction, so a failure rolls back only this
        // document and leaves earlier ones committed.
        doc.Save(provider);
        provider.Commit();
      }
      catch(Exception ex)
      {
        provider.Rollback();
        RGeneralException exception = new RGeneralException("Ошибка создания документа по блокировке счёта:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }

    protected RFrozenAccountDocument initializeFrozenDocument(IAccount acc)
    {
      RFrozenAccountDocument frozenDoc = new RFrozenAccountDocument(true);
      // The account's owner serves both as the document owner and, when it is an RBaseAgree, as
      // the agreement. Otherwise Agreement is null, and saveRestrictions records an error when it
      // reads the agreement's ID.
      frozenDoc.Owner = acc.Owner;
      frozenDoc.GenerateNumber(DateTime.Now);
      frozenDoc.StartDate = DateTime.Now;
      frozenDoc.OIDS = ScriptState.EMID;
      frozenDoc.Agreement = acc.Owner as RBaseAgree;
      frozenDoc.Comment = "Блокировка по запросу ФНС";
      return frozenDoc;
    }

    protected void saveRestrictions(RFrozenAccountDocument frozenDoc)
    {
      try
      {
        // Looks for a restriction already on the document that has a type 105 link to an account
        // whose owner is of type 101 and has the same ID as the document's agreement. A match is
        // reused instead of making a new restriction.
        var accLink = frozenDoc.ObjectRestrictionCollection.SelectMany(r => r.ObjectLinkCollection.Where(link => link.Member.TypeID == 105 
                                                                                                              || link.Owner.TypeID == 105));
        var accAndAgree = accLink.Select(link => new g<decimal, RObjectRestriction, IObject>(link.ID, link.Owner as RObjectRestriction, (link.Member as IAccount).Owner))
                                .Where(a => a.Agreement.TypeID == 101);

        var pair = accAndAgree.Where(a => a.Agreement.ID == (frozenDoc.Agreement as IObject).ID).FirstOrDefault();

        RObjectRestriction frozenRestriction;
        if (pair != null)
        {
          frozenRestriction = pair.Restriction;
        }
        else
        {
          // Only a freshly created restriction gets the comment, the typical restriction's flag
          // and the document as owner; a reused one keeps its own values.
          frozenRestriction = RBusinessObjectFactory.Current.CreateObject(typeof(RObjectRestriction)) as RObjectRestriction;
          frozenRestriction.New = true;
          frozenRestriction.Comment = "Ограничение, созданное по документу";
          frozenRestriction.Flag = DocumentTypicalRestriction.Flag;
          frozenRestriction.Owner = frozenDoc;
          // A new restriction takes its state from the document: Active gives Active, Revised
          // gives Suppress, Closed gives Obsolete. Any other state leaves the factory default.
          if(frozenDoc.ApplicationState == FrozenAccountDocumentState.Active)
          {
            frozenRestriction.ApplicationState = RObjectRestrictionState.Active;
          }
          else if(frozenDoc.ApplicationState == FrozenAccountDocumentState.Revised)
          {
            frozenRestriction.ApplicationState = RObjectRestrictionState.Suppress;
          }
          else if(frozenDoc.ApplicationState == FrozenAccountDocumentState.Closed)
          {
            frozenRestriction.ApplicationState = RObjectRestrictionState.Obsolete;
          }
        }

        // Type, dates and a sum of 1 in the agreement's currency are set on both new and reused
        // restrictions, so a reused restriction follows the document's current dates.
        frozenRestriction.RestrictionType = DocumentTypicalRestriction;
        frozenRestriction.BeginDate = frozenDoc.StartDate;
        frozenRestriction.EndDate = frozenDoc.FinishDate;
        frozenRestriction.SourceSum = new RSum(RCurrencyCollection.CurrencyCollection.Find(frozenDoc.Agreement.CURC), 1);
        ITypicalLink tAccountRestrictionLink = RTypicalLink.GetTypicalLink(8);
        IObjectLink accountRestrictionLink;
        try
        {
          // The link goes to the agreement's first main account; First throws when there are none,
          // and the outer catch records that.
          accountRestrictionLink = tAccountRestrictionLink.GetLink(frozenRestriction, frozenDoc.Agreement.MainAccounts.First(), RTypicalLinkMemberState.Active);
        }
        catch(Exception)
        {
          accountRestrictionLink = tAccountRestrictionLink.GetLink(frozenRestriction, frozenDoc.Agreement.MainAccounts.First(), RTypicalLinkMemberState.Active);
        }
        
        // Adds the link only when the restriction has no link whose member has that account's ID,
        // so reusing a restriction does not duplicate its account link.
        if(frozenRestriction.ObjectLinkCollection.Where(link => link.Member.ID == frozenDoc.Agreement.MainAccounts.First().ID).Count() == 0)
        {
          frozenRestriction.ObjectLinkCollection.Add(accountRestrictionLink);
        }

        // A reused restriction is already in the document's collection, so only a new one is
        // added.
        if(frozenRestriction.New && pair == null)
        {
          frozenDoc.ObjectRestrictionCollection.Add(frozenRestriction);
        }
      }
      catch(Exception ex)
      {
        RGeneralException exception = new RGeneralException("Ошибка создания ограничений по счёту:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }

    protected void saveFrozenDocumentAgreeLink(RFrozenAccountDocument frozenDoc)
    {
      try
      {
        // Adds the document-agreement link only when FindLink finds none for the document's pair
        // id and agreement, so running this again on the same document adds nothing.
        if(frozenDoc.ObjectLinkCollection.FindLink(frozenDoc.DocumentAgreePairId, frozenDoc.Agreement) == null)
        {
          ITypicalLink tDocAgreeLink = RTypicalLink.GetTypicalLink(190);
          RObjectLink docAgreeLink = tDocAgreeLink.GetLink(frozenDoc, frozenDoc.Agreement, RTypicalLinkMemberState.Active) as RObjectLink;
          docAgreeLink.StartDate = DateTime.Now;
          frozenDoc.ObjectLinkCollection.Add(docAgreeLink);
        }  
      }
      catch(Exception ex)
      {
        RGeneralException exception = new RGeneralException("Ошибка создания связи Договор - Документ по блокировке счёта:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }       
    #endregion

    #region Методы
    private void createOperationDocument(RFrozenAccountDocument frozenDoc)
    {
      IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
      try
      {
        // The operation document belongs to the script's bank operation and refers to the freeze
        // document by its type ID and ID rather than holding the object.
        ROperationDocument operDoc = new ROperationDocument(ScriptState.BankOperation);
        operDoc.New = true;
        operDoc.PrimaryObjectBaseTypeID = frozenDoc.TypeID;
        operDoc.PrimaryObjectID = frozenDoc.ID;

        provider.BeginTransaction(ScriptState);
        // Save and CompleteElement share one transaction, so a failure in either rolls back both.
        operDoc.Save(provider);
        operDoc.CompleteElement(provider);
        provider.Commit();
      }
      catch(Exception ex)
      {
        provider.Rollback();
        RGeneralException exception = new RGeneralException("Ошибка создания операционного документа:  \n StackTrace: " + ex.StackTrace + ". \n Message: " + ex.Message,
                                                             ex);
        ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
      }
    }
    #endregion

}
/// <summary>
/// Wraps the named database service: ACCN and ClientName go in as CLOB parameters of size 3000, and
/// ACNC comes back as the decimal output, which stays at its starting value of 0 until Execute
/// fills it.
/// </summary>
[RServiceName("TAX_DATA_EXCHANGE.GetACNCByACCNANDClName", AutoAddErrorParam=false)]
 public class GetAccountByAccNumberAndClientNameAdapter : RExecServiceAdapter
{
	private string m_ACCN;
	private string m_ClientName;
	private decimal m_ACNC;

    public GetAccountByAccNumberAndClientNameAdapter(string accn, string clientName)
    {
        m_ACCN = accn;
        m_ClientName = clientName;
		m_ACNC = 0;
    }

	[RServiceProperty("p_ACCN", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 3000)]
	public string ACCN
	{
		get { return m_ACCN; }
		set { m_ACCN = value; }
	}
	[RServiceProperty("p_ClientName", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 3000)]
	public string ClientName
	{
		get { return m_ClientName; }
		set { m_ClientName = value; }
	}
	[RServiceProperty("p_ACNC", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
	public decimal ACNC
	{
		get { return m_ACNC; }
		set { m_ACNC = value; }
	}
}
}
