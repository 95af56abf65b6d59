/*
 * Backs a WPF form that lists the documents of the card-file queue for one account, and adds three
 * value converters for the sums shown beside them. The constructor takes the operating date, flag
 * and account from the activity. CardFile loads the report-backed document collection once and
 * caches it, and CardFileList wraps it for binding. The move commands swap the Order values of two
 * adjacent documents, save both in one transaction and call refreshAll, which re-sorts the
 * collection and restores the selection. The context menu starts from the base transitions and is
 * filtered by header text and by the account rest. ContextMenuOnEvent keeps the cached collection
 * in step with queue documents that are added or deleted elsewhere.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Interface.Accounting;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.CardFile.Applications.Activities;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.CardFile.Applications.ViewModels;

public class CardFileViewModel : ContextMenuViewModel
{
    /// <summary>
    /// Operating date the form works on. When it differs from the environment's current date, the
    /// context menu comes back empty, so the form is view-only.
    /// </summary>
    private DateTime operDate;
    private decimal m_AccountID;
    private RAccount m_Account;
    /// <summary>
    /// Passed to RCardFile and compared with "2" when the context menu is built; only that value
    /// offers the move items.
    /// </summary>
    private string m_Flag;
    private RCardFile m_CardFile;
    private RCardFileDocument m_CurrentCardFile;
    /// <summary>
    /// Cached view over CardFile. The getter rebuilds it whenever it is null or empty.
    /// </summary>
    private ListCollectionView m_CardFileList;
    private IList<RCardFileDocument> m_CurrentCardFileDocuments;
    private bool m_IsShowedPayedDocuments;

    public CardFileViewModel(IActivity activity)
        : base(activity)
    {
        var ca = (CardFileActivity)activity;
        // Falls back to the environment's operating date when the activity carries none.
        operDate = ca.OperDate.Value ?? REnvironment.Current.OperDate;
        m_Flag = ca.Flag.Value;
        m_IsShowedPayedDocuments = true;

        // The account is loaded only when the activity has an AccountID. Otherwise m_AccountID
        // stays 0, m_Account stays null and Title is not set.
        if (ca != null && ca.AccountID != null && ca.AccountID.Value.HasValue)
        {
            m_AccountID = ca.AccountID.Value.Value;
            m_Account = RBusinessObjectFactory.Current.GetObject(m_AccountID, typeof(RAccount)) as RAccount;
            Title = "Картотека 2 по счету № " + m_Account.Name;
        }

        ErrorCollection.Clear();
    }

    #region Properties

    public RCardFile CardFile
    {
        get
        {
            if (m_CardFile == null)
            {
                // Built on first read from the "CardFile2DocumentsList" report, with ACC set to
                // the account and U01STAT set to 1 before Load. Later reads return the same loaded
                // instance.
                m_CardFile = new RCardFile(m_AccountID, m_Flag, CydaLixReport.GetReport("CardFile2DocumentsList"));
                m_CardFile.Parameters["ACC"].Values.Add(m_AccountID);
                m_CardFile.Parameters["U01STAT"].Values.Add(1M);
                m_CardFile.Load();
            }

            var docType = m_CardFile.FirstOrDefault()?.Document.Type;
            return m_CardFile;
        }
        set { m_CardFile = value; }
    }

    public IList<RCardFileDocument> CurrentCardFileDocuments
    {
        get { return m_CurrentCardFileDocuments; }
        set
        {
            m_CurrentCardFileDocuments = value;
            RaisePropertyChanged(() => CurrentCardFileDocuments);
        }
    }

    public ListCollectionView CardFileList
    {
        get
        {
            // An empty view is rebuilt as well, so a view made before the collection had rows is
            // replaced on the next read. Sort descriptions are cleared so rows appear in the
            // collection's own order, which refreshAll sets.
            if (m_CardFileList == null ||
                (m_CardFileList != null && m_CardFileList.Count == 0))
            {
                m_CardFileList = new RListCollectionView(CardFile);
                m_CardFileList.SortDescriptions.Clear();
            }

            return m_CardFileList;
        }
    }

    public RCardFileDocument CurrentCardFile
    {
        get { return m_CurrentCardFile; }
        set
        {
            // Clears CurrentPayDocument on the row being left before the new row is taken.
            if (m_CurrentCardFile != null)
                m_CurrentCardFile.CurrentPayDocument = null;
            m_CurrentCardFile = value;
            RaisePropertyChanged(() => CurrentCardFile);
        }
    }

    public RAccount Account
    {
        get { return m_Account; }
        set
        {
            m_Account = value;
            RaisePropertyChanged(() => Account);
        }
    }

    public decimal? AccountRestAmount
    {
        get
        {
            // Queries the input rest at operDate on every read; nothing is cached. The setter
            // ignores its value and only raises PropertyChanged, which ContextMenuOnEvent uses to
            // make bindings read the rest again.
            return Account.AccountRest(AccountRestTypes.Input, operDate).Amount;
                
        }
        set { RaisePropertyChanged(() => AccountRestAmount); }
    }

    public bool IsShowedPayedDocuments
    {
        get { return m_IsShowedPayedDocuments; }
        set
        {
            m_IsShowedPayedDocuments = value;
            RaisePropertyChanged(() => IsShowedPayedDocuments);
        }
    }


    public ICommand СloseFormCommand
    {
        // Each command getter builds a new RDelegateCommand on every read.
        get { return new RDelegateCommand(() => { closeForm(); }); }
    }

    public ICommand ConfirmFormCommand
    {
        get { return new RDelegateCommand(() => { confirmForm(); }); }
    }

    public ICommand MovePaymentUp
    {
        // Moves one row up (delta -1). It is enabled only while CanReorderCardDocument(true)
        // allows it.
        get { return new RDelegateCommand(() => { exchangePositionElements(-1); }, () => { return CanReorderCardDocument(true); }); }
    }

    public ICommand MovePaymentDown
    {
        get { return new RDelegateCommand(() => { exchangePositionElements(1); }, () => { return CanReorderCardDocument(false); }); }
    }

    public ICommand ShowHidePayedDocumentsCommand
    {
        get { return new RDelegateCommand(() => { showHidePayedDocuments(); }); }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Swaps the selected row with its neighbour p_nDelta positions away in CardFile. The neighbour
    /// is found by index, so CardFile must already be in Order sequence, as refreshAll leaves it.
    /// </summary>
    private void exchangePositionElements(int p_nDelta)
    {
        var selected = CurrentCardFile;

        var index = CardFile.IndexOf(CurrentCardFile);
        var reference = CardFile[index + p_nDelta];

        //swap orders
        var tmporder = reference.Order - selected.Order;
        // Swapping by difference: with selected Order 3 and reference Order 2, tmporder is -1, so
        // reference becomes 3 and selected becomes 2.
        reference.Order = reference.Order - tmporder;
        selected.Order = selected.Order + tmporder;


        // apply in db
        var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();

        try
        {
            saveProvider.BeginTransaction(ScriptState);
            // Both documents whose orders were swapped are written inside this transaction.
            reference.Save(saveProvider);
            selected.Save(saveProvider);
            saveProvider.Commit();
        }
        catch (Exception ex)
        {
            // On failure the transaction is rolled back and the errors are shown. refreshAll still
            // runs after the finally block.
            saveProvider.Rollback();
            ShowErrors(ex);
        }
        finally
        {
            saveProvider.Dispose();
        }


        // Re-sorts so both rows show in their new places and the moved row stays selected.
        refreshAll(CurrentCardFile);
    }

    private bool CanReorderCardDocument(bool p_bUp)
    {
        // Only documents still waiting in the queue (Active) can be moved.
        if (CurrentCardFile == null || (CurrentCardFile != null && CurrentCardFile.State != RCardDocumentState.Active))
            return false;
        // Moving up needs an Order above 1.
        if (p_bUp)
            return CurrentCardFile.Order > 1;
        else
        {
            var index = CardFile.IndexOf(CurrentCardFile);
            // Moving down also needs the next row to be Active, so a queued document never drops
            // below documents in another state.
            return index < CardFile.Count - 1 && CardFile[index + 1].State == RCardDocumentState.Active;
        }

    }
        
    /// <summary>
    /// Reorders CardFile in place: by State as a decimal, highest first, then by Order ascending.
    /// Each document in that sequence is moved to position i in turn, so positions before i are
    /// already final when the next one is placed. For example, two rows in the same state with
    /// Orders 2 and 1 end up with Order 1 first.
    /// </summary>
    private void refreshAll(RCardFileDocument p_objSelected)
    {
        var ordered = CardFile.OrderByDescending(p => (decimal)p.State).ThenBy(p => p.Order);
        int i = 0;
        foreach (var doc in ordered)
        {
            CardFile.Move(CardFile.IndexOf(CardFile.FirstOrDefault(p => p.ID == doc.ID)), i);
            i++;
        }

        CardFileList.Refresh();
        RaisePropertyChanged(() => CardFileList);
        // The setter clears CurrentPayDocument on the previous selection, even when it is the same
        // object as p_objSelected.
        CurrentCardFile = p_objSelected;
    }

    protected override ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
    {
        var result = new ObservableCollection<IViewModelMenuItem>();

        //хак для перевода формы "только на просмотр"
        if (operDate != REnvironment.Current.OperDate)
        {
            result.Clear();

            return result;
        }

        // The header shows the action the toggle will take, based on the current
        // IsShowedPayedDocuments value.
        var item = new RViewModelMenuItem
        {
            Header = IsShowedPayedDocuments ? "Скрыть документы списания" : "Показать документы списания",
            ItemCommand = ShowHidePayedDocumentsCommand,
        };
        result.Add(item);

        if (CurrentCardFile != null)
        {
            var tiSeparator = new RBaseVisualViewModelTreeItem();
            tiSeparator.Separator = true;

            // Queue-specific handling applies only when exactly one object is selected.
            if (m_SelectedObjectsForContextMenu != null && m_SelectedObjectsForContextMenu.Count == 1)
            {
                // Обработка контекстного меню при вызове из ветки редактирования
                var currentCard = (RCardFileDocument)m_SelectedObjectsForContextMenu[0];

                if (m_Flag == "2")
                {
                    //если в очереди документ, то заменить документ в списке выбранных для вызова на первичный и обрабатывать меню у документа
                    if (currentCard.CurrentPayDocument != null)
                    {
                        // Swaps the selected row for its pay document and sets the base type ID to
                        // 0, so the base menu below is built for that document.
                        m_SelectedObjectsForContextMenu[0] = currentCard.CurrentPayDocument;
                        m_CurrentBaseTypeID = 00;
                    }
                    else //если не в очереди то как бы обычное меню
                    {
                        item = new RViewModelMenuItem
                        {
                            Header = "Переместить вверх",
                            ItemCommand = MovePaymentUp,
                        };
                        // Shift+Up and Shift+Down are bound to the move commands.
                        item.Gesture = new KeyGesture(Key.Up, ModifierKeys.Shift);
                        result.Add(item);

                        item = new RViewModelMenuItem
                        {
                            Header = "Переместить вниз",
                            ItemCommand = MovePaymentDown,
                        };
                        item.Gesture = new KeyGesture(Key.Down, ModifierKeys.Shift);
                        result.Add(item);

                        result.Add(tiSeparator);
                    }
                }
            }
        }

        // Base transitions are added, then the edit, view, delete and "--" items are removed by
        // header. A header that is absent gives FirstOrDefault null, and Remove(null) just returns
        // false.
        result.AddRange(base.GetBusinessObjectTransitionsContextMenuItems());

        result.Remove(result.FirstOrDefault(cur => cur.Header == "Редактирование"));
        result.Remove(result.FirstOrDefault(cur => cur.Header == "Просмотр"));
        result.Remove(result.FirstOrDefault(cur => cur.Header == "Удалить"));
        result.Remove(result.FirstOrDefault(cur => cur.Header == "--"));

        var mainTransitionsRootItem = result.FirstOrDefault(cur => cur.Header == "Операции с выбранными объектами") as RViewModelMenuItem;

        // With a zero rest, both write-off items are removed. A null rest fails both comparisons,
        // so nothing is removed in that case.
        if (AccountRestAmount == 0)
        {
            if (mainTransitionsRootItem != null)
            {
                mainTransitionsRootItem.ChildrenItems.Remove(mainTransitionsRootItem.ChildrenItems.FirstOrDefault(cur => cur.Header == "Частичное списание"));
                mainTransitionsRootItem.ChildrenItems.Remove(mainTransitionsRootItem.ChildrenItems.FirstOrDefault(cur => cur.Header == "Полное списание"));
            }

        }
        // Full write-off is hidden when the rest is below the document sum. For example, rest 500
        // against sum 800 removes it and leaves partial write-off.
        if (CurrentCardFile != null && AccountRestAmount < CurrentCardFile.Sum.Amount)
        {
            if (mainTransitionsRootItem != null)
                mainTransitionsRootItem.ChildrenItems.Remove(mainTransitionsRootItem.ChildrenItems.FirstOrDefault(cur => cur.Header == "Полное списание"));
        }


        // Second pass: the selection is cleared and the base type ID is set to 772 to get
        // transitions with no selected object. Both values are restored afterwards so later calls
        // see the original state.
        var backupSelected = m_SelectedObjectsForContextMenu;
        m_SelectedObjectsForContextMenu = null;

        var backupTypeID = m_CurrentBaseTypeID;
        m_CurrentBaseTypeID = 772L;

        var abstractDocumentTransitions = base.GetBusinessObjectTransitionsContextMenuItems();
        result.AddRange(abstractDocumentTransitions);
        m_CurrentBaseTypeID = backupTypeID;

        m_SelectedObjectsForContextMenu = backupSelected;
            
        // The "Платежный ордер" item is removed after both passes are merged.
        result.Remove(result.FirstOrDefault(cur => cur.Header == "Платежный ордер"));

        return result;
    }

    /// <summary>
    /// Parameters for the child operation that picks documents to add to the queue: selection mode,
    /// the account as DebitAccountID, and a report title built from m_Account.Name, which must be
    /// loaded.
    /// </summary>
    protected override ActivityParameters InitializeParametersForExecutingConstructorChildOperation()
    {
        var operationParameters = new ActivityParameters();

        var param = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
        operationParameters.Add(param);
        param = new RNamedNullableValue("DebitAccountID", new NumberWrapper(m_AccountID));
        operationParameters.Add(param);
        param = new RNamedNullableValue("ReportTitle", new StringWrapper("Документы для постановки на картотеку по счету №" + m_Account.Name));
        operationParameters.Add(param);

        return operationParameters;
    }

    protected override ActivityParameters InitializeParametersForExecutingChildOperation()
    {
        var operationParameters = new ActivityParameters();

        // Only the two write-off transitions get SEID and TYPE, taken from CurrentCardFile, so a
        // row must be selected for them. Every other transition gets an empty parameter set.
        if (m_currentTransition == "Частичное списание" || m_currentTransition == "Полное списание")
        {
            var param = new RNamedNullableValue("SEID", new NumberWrapper(CurrentCardFile.ID));
            operationParameters.Add(param);
            param = new RNamedNullableValue("TYPE", new NumberWrapper((decimal)CurrentCardFile.Document.TypeID));
            operationParameters.Add(param);
        }

        return operationParameters;
    }

    protected override void ContextMenuOnEvent(IEvent e)
    {
        // Only DocumentInCardFile events are handled. Each object in the event is fetched again by
        // ID and loaded.
        if (e.ObjectType == RObjectStandardTypes.DocumentInCardFile)
        {
            foreach (var eventObject in e.Objects)
            {
                var card = RBusinessObjectFactory.Current.GetObject(eventObject.ObjectID, typeof(RCardFileDocument)) as RCardFileDocument;
                card.Load();
                if (card.Flag == "2")
                {
                    // Flag "2" rows are handled only when the payment with the same ID has this
                    // account's name as the payer account.
                    var payment = RBusinessObjectFactory.Current.GetObject(card.ID, typeof(RBaseExternalPayment)) as RBaseExternalPayment;
                    if (payment.Payer.Acc == Account.Name)
                    {
                        //Если добавили платежный документ, нужно его добавить в карточку (так как мы можем редактировать каждый документ независимо)
                        if (e.EventType == REventType.ObjectAdded)
                        {
                            // On an add, the whole card file is reloaded and re-sorted, and the
                            // new document is selected.
                            CardFile.Load();
                            refreshAll(card);
                        }
                        //Если удалили платежный документ, нужно заменить его документом основания (так как мы можем редактировать каждый документ независимо)
                        else if (e.EventType == REventType.ObjectDeleted)
                        {
                            // On a delete, the row is replaced in place by the freshly loaded
                            // card, or the file is reloaded if the row is absent. The account is
                            // then reloaded, and the self-assignment raises PropertyChanged so the
                            // shown rest updates.
                            var objectInCardFile = CardFile.FirstOrDefault(cur => cur.ID == card.ID);
                            if (objectInCardFile != null)
                            {
                                var index = CardFile.IndexOf(objectInCardFile);
                                CardFile.RemoveAt(index);
                                CardFile.Insert(index, card);
                                refreshAll(card);
                            }
                            else
                            {
                                CardFile.Load();
                                refreshAll(card);
                            }
                            Account.Load();
                            AccountRestAmount = AccountRestAmount;
                        }
                    }
                }
                else if (card.Flag == "1" && CardFile.FirstOrDefault(cur => cur.ID == card.ID) != null)
                {
                        // A flag "1" document that is present in the collection is removed from
                        // it.
                        CardFile.Remove(card);
                }
            }
        }
    }

    private void closeForm()
    {
        OnCloseCommand();
    }

    private void confirmForm()
    {
        OnOkCommand();
    }

    private void showHidePayedDocuments()
    {
        IsShowedPayedDocuments = !IsShowedPayedDocuments;
    }

    #endregion
}

/// <summary>
/// Sums Sum.Amount over a list of remittances and returns 0 for null; for example, 100.50 and 200
/// give 300.50. A null amount makes .Value throw. ConvertBack returns null, so the binding works
/// one way only.
/// </summary>
[ValueConversion(typeof(object), typeof(decimal))]
public class DocumentCommonSumConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var result = 0M;

        if (value != null)
        {
            var payDocuments = (IList<RBaseRemittance>)value;

            result = payDocuments.Sum((p) => p.Sum.Amount.Value);
        }
        return result;
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}

/// <summary>
/// Takes the first link whose typical link ID is 196, reads its member as an accept document, and
/// parses its Name as a number divided by 100. For example, "12550" gives 125.50. The parse uses
/// the current culture, and a non-numeric Name throws.
/// </summary>
[ValueConversion(typeof(IObjectLinkCollection), typeof(decimal))]
public class AcceptedSummFromDocumentConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var result = 0M;
        if (value != null)
        {
            IObjectLinkCollection documentLinks = (IObjectLinkCollection)value;
            var objLink = documentLinks.FirstOrDefault(p => p.TypicalLink.ID == 196M);
            if (objLink != null)
            {
                var acceptDocument = objLink.Member as RAcceptDocument;
                result = decimal.Parse(acceptDocument.Name) / 100;
            }
        }
        return result;
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}

/// <summary>
/// Returns the document's remittance sum minus the sums of its paid documents; for example, 1000
/// minus 300 and 200 gives 500. Any exception is shown in a message box and the converter returns
/// -1.
/// </summary>
[ValueConversion(typeof(object), typeof(decimal))]
public class InacceptedToRestConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var result = 0M;
        try
        {
            if (value != null)
            {
                var document = (RCardFileDocument)value;
                result = ((RBaseRemittance)document.Document).Sum.Amount.Value;
                if (document.PayedDocuments != null && document.PayedDocuments.Count > 0)
                    result = result - document.PayedDocuments.Sum(p => p.Sum.Amount.Value);
            }
        }
        catch (Exception e)
        {
            System.Windows.MessageBox.Show(e.ToString());
            return -1;
        }
        return result;
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
