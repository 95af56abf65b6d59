/*
 * Lets an operator assign staff to serve legal-entity accounts, remove them, and print the acts
 * that record these assignments. Choosing a user in UserCollection loads that user's served
 * accounts into UserAccountCollection. Choosing one or more accounts splits all users into
 * UserCollection2, those linked to every selected account, and UserCollection1, everyone else.
 * designateCommand creates serving links and shootCommand deletes them, each in one save-provider
 * transaction that is mirrored in the in-memory link collections of both the user and the account.
 * Print builds a user/account ID parameter string, starts a report operation and marks entries in
 * AccountIDCollectionPrint as printed; close asks before closing while unprinted entries remain.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Reporting.Core;
using QUARATOR.Security;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.ClientServicing.LinkUsersOfAccounts {
    /// <summary>
    /// The selection setters do the data work, so the command handlers refresh dependent lists by
    /// assigning a selection property to itself.
    /// </summary>
    public class DistributionAccountsViewModel : RBaseEditablePhaseViewModel {
        #region Поля

        /// <summary>
        /// All users plus a leading "&lt;&lt;все&gt;&gt;" row with user ID 0, built lazily by
        /// UserCollection.
        /// </summary>
        private RUsers2 _UserCollection;
        /// <summary>
        /// Users not in UserCollection2. The SelectedAccount setter rebuilds it as the complement
        /// of UserCollection2 within UsersStaticCollection.All, and it is the source list for
        /// designating.
        /// </summary>
        private RUsers2 _UserCollection1;
        /// <summary>
        /// Users holding a serving link to the selected account, or to every selected account when
        /// several are selected; removal and printing work from this list.
        /// </summary>
        private RUsers2 _UserCollection2;
        private CYDALIXCollection _SQLAccountsCollection;
        private RUserAccountCollection _UserAccountCollection;
        private RUser2 _SelectedUser;
        private decimal _SelectedUserIndex;
        private RUser2 _SelectedUser1;
        /// <summary>
        /// Multi-selection over UserCollection1; designateCommand iterates its items as RUser2.
        /// </summary>
        private IList _SelectedUser1Collection;
        private RUser2 _SelectedUser2;
        /// <summary>
        /// Multi-selection over UserCollection2; shootCommand, printCommand and previewCommand read
        /// it.
        /// </summary>
        private IList _SelectedUser2Collection;
        private RUserAccount _SelectedAccount;
        /// <summary>
        /// Multi-selected RUserAccount rows; assigning them recomputes UserCollection2.
        /// </summary>
        private IList _SelectedUserAccountCollection;
        private CydaLixReport _AccountsReport;

        //Для Истечения
        private bool _CheckedExpirationDate;
        /// <summary>
        /// Common expiration date copied to the ExpirationDate of each UserCollection1 user;
        /// designateCommand uses that date as the end of each new link.
        /// </summary>
        private DateTime? _ExpirationDateAll;

        /// <summary>
        /// Report launch parameters; Print discards this list and rebuilds it for every report.
        /// </summary>
        private RNamedNullableValueList _NamedNullableValueList;
        /// <summary>
        /// Kept as the opposite of _IsNewPrint by both print-mode setters.
        /// </summary>
        private bool _IsSelectedPrint = false;
        private bool _IsNewPrint = false;
        #endregion

        #region Конструктор
        /// <summary>
        /// Sets the title, forces UserCollection to build, and starts in selected-accounts print
        /// mode.
        /// </summary>
        public DistributionAccountsViewModel(IActivity activity)
            : base(activity) {
                this.Title = ("Назначение сотрудников для обслуживания счетов юридических лиц");
            // Reading UserCollection here triggers its lazy build, so the "<<все>>" placeholder
            // row is also visited by this loop.
            foreach (RUser2 u in this.UserCollection)
            {
                // Assigns AccountIDCollectionOld to itself, so the value returned by its getter
                // goes through its setter for each user.
                u.AccountIDCollectionOld = u.AccountIDCollectionOld; 
            }

            // The setter also writes false into the IsNewPrint backing field.
            this.IsSelectedPrint = true;

        }

        #endregion
        #region Методы

        #endregion
        #region Команды

        /// <summary>
        /// Each command getter returns a new RDelegateCommand around a private handler. No
        /// can-execute test is supplied, so the handlers check the selections themselves.
        /// </summary>
        public ICommand DesignateCommand {
            get {
                return new RDelegateCommand(() => this.designateCommand());
            }
        }

        public ICommand ShootCommand {
            get {
                return new RDelegateCommand(() => this.shootCommand());
            }
        }

        public ICommand PrintCommand {
            get {
                return new RDelegateCommand(() => this.printCommand());
            }
        }

        public ICommand PreviewCommand {
            get {
                return new RDelegateCommand(() => this.previewCommand());
            }
        }

        public ICommand Close {
            get {
                return new RDelegateCommand(() => this.close());
            }
        }

        #endregion
        #region Обработчики команд
        /// <summary>
        /// Removes serving links between every selected account and every selected UserCollection2
        /// user, and does nothing unless both selections are non-empty. For each account, a serving
        /// link whose member is a selected user is marked Deleted and saved inside one transaction.
        /// The same call drops the user's mirrored link and removes the ID from the user's
        /// AccountIDCollectionNew. After commit, both selections are reassigned so their setters
        /// rebuild the two user lists.
        /// </summary>
        private void shootCommand() {
            //"Стрелочка" вправо(Грохнуть)
            if (this.SelectedUser2Collection != null && this.SelectedUser2Collection.Count > 0 &&
                this.SelectedUserAccountCollection != null && this.SelectedUserAccountCollection.Count > 0) {
                // Declared outside the try block so the catch block can roll back the same
                // provider.
                IRSaveProvider p = null;
                try {
                    RObjectLinkCollection removelinkcoll = new RObjectLinkCollection();
                    p = REnvironment.Current.SaveProviderPool.GetProvider();
                
                    p.BeginTransaction(this.ScriptState);
                    foreach (RUserAccount accountit in this.SelectedUserAccountCollection as IEnumerable) {
                        RObjectLink link;
                        // Reset for each account. It collects the links found for that account so
                        // they are removed after the loop over its ObjectLinkCollection, not while
                        // that collection is being enumerated.
                        removelinkcoll.Clear();
                        foreach (RObjectLink linkit in accountit.ObjectLinkCollection) {
                            // Only serving links are considered; links of other types on the
                            // account are left untouched.
                            if (linkit.TypicalLink.ID == RUser2.ServingLinkTypeID) {
                                foreach (RUser2 v in this.SelectedUser2Collection as IEnumerable)
                                {
                                    // An account-side link has the user as its Member, so a match
                                    // means this link ties the account to user v.
                                    if (linkit.Member.ID == v.User.ID)
                                    {                                        
                                        // The user's collection holds the mirrored link, whose
                                        // Member is the account. It is found by link type and
                                        // account ID and removed only in memory, since only linkit
                                        // is saved as deleted.
                                        link = v.User.ObjectLinkCollection.FirstOrDefault(o => o.TypicalLink.ID == RUser2.ServingLinkTypeID && o.Member.ID == accountit.AccountID) as RObjectLink;
                                        if (link != null)
                                            v.User.ObjectLinkCollection.Remove(link);
                                        //удаление из коллекции счетов для печати
                                        v.AccountIDCollectionNew.Remove(accountit.ID);
                                        // Count is set to null and then assigned from its own
                                        // getter; the same sequence is used on accounts below and
                                        // on users in designateCommand.
                                        v.Count = null;
                                        v.Count = v.Count;
                                        removelinkcoll.Add(linkit);
                                        linkit.Deleted = true;
                                        linkit.Save(p);
                                        // A link has a single member, so once one selected user
                                        // matches, the rest need not be checked for this link.
                                        break;
                                    }                                
                                }
                            }
                        }
                        foreach (RObjectLink linkit in removelinkcoll)
                        {
                            accountit.ObjectLinkCollection.Remove(linkit); 
                        }
                    }
                    // Commit runs only after every account is processed, so a failure anywhere
                    // rolls back all deletions from this call.
                    p.Commit();
                    // Counts on the accounts are refreshed only after a successful commit.
                    foreach (RUserAccount u in this.SelectedUserAccountCollection)
                    {
                        u.Count = null;
                        u.Count = u.Count; 
                    }
                    foreach (RUser2 v in this.SelectedUser2Collection as IEnumerable)
                    {
                        v.RaisePropertyChangeThisClass(); 
                    }
                    // Order matters here. Reassigning SelectedUserAccountCollection recomputes
                    // UserCollection2 for a multi-selection. Reassigning SelectedAccount then
                    // rebuilds UserCollection2 for a single account and always rebuilds
                    // UserCollection1 as its complement.
                    this.SelectedUserAccountCollection = this.SelectedUserAccountCollection;
                    this.SelectedAccount = this.SelectedAccount;

                }
                catch (Exception exc) {
                    // Any failure rolls back the transaction and shows the exception message; the
                    // exception is not rethrown.
                    p.Rollback();
                    MessageBox.Show(exc.Message);
                }
            }
        }

        /// <summary>
        /// Creates serving links from each selected UserCollection1 user to each selected account;
        /// both selections must be non-empty. Example: users X and Y with accounts A and B, where X
        /// already serves A, creates X–B, Y–A and Y–B. Each new link is saved in one transaction
        /// and added to the account's ObjectLinkCollection. A reversed clone goes into the user's
        /// collection, and the account ID into the user's AccountIDCollectionNew.
        /// </summary>
        private void designateCommand() {
            //"Стрелочка" влево(Назначить)
            if (this.SelectedUser1Collection != null  && this.SelectedUserAccountCollection != null && 
                this.SelectedUser1Collection.Count > 0 && this.SelectedUserAccountCollection.Count > 0) {
                // The typical link definition is fetched by a fixed ID; its members are searched
                // below for each account's type.
                RTypicalLink typlink = RBusinessObjectFactory.Current.GetObject(182, typeof(RTypicalLink)) as RTypicalLink;
                IRSaveProvider provider = null;
                // Collects every link saved in this call so the catch block can undo the in-memory
                // additions.
                RObjectLinkCollection linkcoll = new RObjectLinkCollection(); 
                try {
                    provider = REnvironment.Current.SaveProviderPool.GetProvider();                    
                    provider.BeginTransaction(this.ScriptState);
                    foreach (RUser2 userit in this.SelectedUser1Collection) {
                        foreach (RUserAccount accountit in this.SelectedUserAccountCollection as IEnumerable) {
                            // Picks the typical-link member whose secondary member type matches
                            // the account's TypeID. FirstOrDefault yields null when none matches,
                            // and that value is passed to Create unchanged.
                            var innmember = typlink.MemberCollection.FirstOrDefault(p => p.SecondaryMemberType.ID == accountit.TypeID);
                            // An existing serving link between this account and user is skipped,
                            // so running the command twice creates no duplicates.
                            if (!IsExistsLink(accountit.ObjectLinkCollection, userit.User.ID, RUser2.ServingLinkTypeID)) { 
                                RObjectLink link = new RObjectLink();
                                // The link starts now and ends at the user's ExpirationDate (a
                                // null date leaves it open-ended). The current environment user is
                                // recorded on it and its state is Active.
                                link.Create(innmember, accountit, null, userit.User, null, DateTime.Now, userit.ExpirationDate, REnvironment.Current.User, string.Empty, RTypicalLinkMemberState.Active);
                                link.Save(provider);
                                linkcoll.Add(link);
                                accountit.ObjectLinkCollection.Add(link);
                                accountit.Count = null;
                                accountit.Count = accountit.Count;
                                
                                // The clone with Owner and Member swapped is the user-side view of
                                // the same link. It is added only in memory; only the account-side
                                // link is saved.
                                RObjectLink revlink = link.Clone() as RObjectLink;
                                revlink.Owner = link.Member;
                                revlink.Member = link.Owner;
                                //Добавление id счета в коллекцию новых счетов и его отправка на печать
                                userit.AccountIDCollectionNew.Add(accountit.AccountID);                                
                                userit.User.ObjectLinkCollection.Add(revlink);                           
                            }
                        }
                        userit.Count = null;
                        userit.Count = userit.Count;
                        // The user's expiration date is cleared once that user's links are made,
                        // so the next designation starts with no date unless one is set again.
                        userit.ExpirationDate = null;
                        userit.RaisePropertyChangeThisClass();
                    }
                    // One commit covers all selected users and accounts.
                    provider.Commit();
                    // Reassigning both selections reruns their setters so the user lists show the
                    // new links.
                    this.SelectedUserAccountCollection = this.SelectedUserAccountCollection;
                    this.SelectedAccount = this.SelectedAccount;
                }
                catch (Exception exc) {
                    // After rollback, each link from this call is removed from memory. The
                    // mirrored copy is found by ID in a selected user's collection and removed,
                    // along with the account ID taken from the link's Owner. The account-side link
                    // is then removed from whichever selected account holds it.
                    provider.Rollback();
                    //Несохранившиеся связи  - удаляем
                    foreach (RObjectLink itlink in linkcoll) { 
                        RObjectLink unlink = null;
                        foreach(RUser2 user in this.SelectedUser1Collection) {
                            unlink = user.User.ObjectLinkCollection.FirstOrDefault(o => o.ID == itlink.ID) as RObjectLink;
                            if(unlink != null) {
                                user.User.ObjectLinkCollection.Remove(unlink);
                                user.AccountIDCollectionNew.Remove(itlink.Owner.ID);
                                user.RaisePropertyChangeThisClass();
                                break;
                            }
                        }
                        unlink = null;
                        foreach (RUserAccount account in this.SelectedUserAccountCollection as IEnumerable) {
                            unlink = account.ObjectLinkCollection.FirstOrDefault(o => o.ID == itlink.ID) as RObjectLink;
                            if(unlink != null){
                                account.ObjectLinkCollection.Remove(unlink);
                                break;
                            }
                        }
                    }
                    MessageBox.Show(exc.Message);
                }
            }

        }

        /// <summary>
        /// Shows a single act on screen. It runs only when exactly one UserCollection2 user and at
        /// least one account are selected, and it passes SelectedUser2, the single-selection
        /// property, with the screen destination. Selecting several users shows a warning; any
        /// other case does nothing.
        /// </summary>
        private void previewCommand() {
            // Print needs a counter passed by reference; the value is not used for a preview.
            int cd = 0;
            if (this.SelectedUser2Collection != null && this.SelectedUser2Collection.Count == 1
                && this.SelectedUserAccountCollection != null && this.SelectedUserAccountCollection.Count > 0)
            {
                this.Print(SelectedUser2, false, true, ref cd); 
            }
            else if (this.SelectedUser2Collection != null && this.SelectedUser2Collection.Count > 1) {
                MessageBox.Show(
                            "Предварительный просмотр осуществляется только для одного документа!", "Информация", MessageBoxButton.OK, MessageBoxImage.Warning
                            ); 
            }
        }

        /// <summary>
        /// Prints acts for the selected UserCollection2 users. In new-print mode, each user's
        /// not-yet-printed AccountIDCollectionPrint entries are sent regardless of the account
        /// selection. Otherwise the selected accounts are sent for each user, and at least one
        /// account must be selected. countdoc counts launched reports, at most one per user.
        /// </summary>
        private void printCommand() {
            int countdoc = 0;
            RUserAccountCollection accountremove = null;
            if (this.IsNewPrint && this.SelectedUser2Collection != null) {
                foreach (RUser2 u in this.SelectedUser2Collection) {
                    Print(u, true, false, ref countdoc); 
                }
            }
            else {
                if (this.SelectedUser2Collection != null && this.SelectedUserAccountCollection != null && this.SelectedUserAccountCollection.Count > 0) {
                    foreach (RUser2 u in this.SelectedUser2Collection) {
                        Print(u, false, false, ref countdoc);
                    }                    
                }
            }
            //Сохраним выбранные счета но сделаем рефрещ коллекции
            if (this.SelectedUserAccountCollection != null && this.SelectedUserAccountCollection.Count > 0) {
                accountremove = new RUserAccountCollection();
                foreach (RUserAccount u in this.SelectedUserAccountCollection) {
                    accountremove.Add(u);
                }                
            }            
            // Reassigning SelectedUser reloads UserAccountCollection and recomputes the IsNotPrint
            // flags from the entries Print just marked.
            this.SelectedUser = this.SelectedUser;
            if (accountremove != null) {
                this.SelectedUserAccountCollection.Clear();
                foreach (RUserAccount u in accountremove) {
                    this.SelectedUserAccountCollection.Add(u);
                }
            }
            // A zero count, for example new-print mode with nothing outstanding, shows a warning
            // instead.
            if (countdoc > 0) {
                MessageBox.Show(
                            "Отправлено на печать " + countdoc + " актов", "Печать", MessageBoxButton.OK, MessageBoxImage.Information
                            ); 
            }
            else {
                MessageBox.Show(
                            "Не найдено ни одного документа для печати!", "Печать", MessageBoxButton.OK, MessageBoxImage.Warning
                            ); 
            }
        }

        /// <summary>
        /// Checks for unprinted acts before closing. Users with any AccountIDCollectionPrint entry
        /// whose IsPrint is false are listed in a Yes/No/Cancel prompt. Yes prints their
        /// outstanding entries and keeps the form open; No closes without printing; Cancel does
        /// nothing. With no outstanding entries the form closes at once.
        /// </summary>
        private void close() {
            RUsers2 userdisplay = new RUsers2();
            StringBuilder strdisplay = new StringBuilder("Для следующих сотрудников назначены новые счета:");
            strdisplay.AppendLine();
            //если все же есть файлы, которые необходимо распечатать - то выводим информацию для обязательной печати при попытки закрыть форму
            bool IsShowPrint = false;
            // Each user is listed once, as soon as one unprinted entry is found for them.
            foreach (RUser2 u in this.UserCollection) {
                //Если файлы есть распечатаем в обязательном порядке!
                if (u.AccountIDCollectionPrint.Count > 0) {
                    foreach (IDAccountPrint d in u.AccountIDCollectionPrint) {
                        if (!d.IsPrint){
                            strdisplay.AppendLine(u.User.Name);
                            IsShowPrint = true;
                            break;
                        }
                    }                
                }
            }
            if (IsShowPrint) {
                strdisplay.AppendLine("Распечатать акты назначения?"); 
                MessageBoxResult mres = MessageBox.Show(strdisplay.ToString(), "Предупреждение", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning
                        );
                if (mres == MessageBoxResult.Yes) {
                    int countdoc = 0;
                    foreach (RUser2 u in this.UserCollection) {
                        // Print is called in new-print mode, so only the outstanding entries are
                        // sent, and they are then marked as printed.
                        if(u.AccountIDCollectionPrint.FirstOrDefault(o=>o.IsPrint == false) != null) {
                            Print(u,true, false, ref countdoc);
                        }
                    }                    
                    if (countdoc > 0) {
                        MessageBox.Show(
                            "Отправлено на печать " + countdoc + " актов", "Печать", MessageBoxButton.OK, MessageBoxImage.Information
                            ); 
                    }
                    else {
                        MessageBox.Show(
                            "Не найдено ни одного документа для печати!", "Печать", MessageBoxButton.OK, MessageBoxImage.Warning
                            ); 
                    }
                    // The form stays open after printing. On the next close attempt, the entries
                    // just printed no longer trigger the prompt.
                    return;
                }
                else if (mres == MessageBoxResult.No) {
                    base.OnCloseCommand();
                    return;
                }
            }
            else{
                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// Builds the report parameters for one user and starts the report operation, adding one to
        /// CountActs when the start call does not throw. The string takes the form "T25EMID =
        /// 15;N67ACNC = 101,102" for user 15 with accounts 101 and 102. IsNwew takes the user's
        /// unprinted AccountIDCollectionPrint entries; otherwise the selected accounts are used.
        /// IsPreview sends output to the screen instead of the printer.
        /// </summary>
        private void Print(RUser2 user, bool IsNwew, bool IsPreview, ref int CountActs) {
            string paramstr = "";
            paramstr += "T25EMID = " + user.User.ID;
            // Becomes true once at least one ID has been appended; if none is appended, the report
            // is not started and nothing is counted.
            bool IsPrint = false;
            if(IsNwew){
                // The first unprinted ID gets the ";N67ACNC = " prefix and later ones a comma.
                // Each entry is marked printed as soon as it is appended, before the operation
                // starts.
                for(int i=0;i<user.AccountIDCollectionPrint.Count;i++){
                    if(!user.AccountIDCollectionPrint[i].IsPrint){
                        if(!IsPrint){
                            paramstr += ";N67ACNC = " + user.AccountIDCollectionPrint[i].ID; 
                        }
                        else{
                            paramstr += "," + user.AccountIDCollectionPrint[i].ID; 
                        }
                        IsPrint = true;
                        user.AccountIDCollectionPrint[i].IsPrint = true;
                    }
                }
            }
            else{
                if(this.SelectedUserAccountCollection != null){
                    // Uses the ID of each selected RUserAccount. The user's matching print entry,
                    // if there is one, is marked printed; accounts without an entry are still
                    // included.
                    for (int i = 0; i < this.SelectedUserAccountCollection.Count; i++) { 
                        IsPrint = true;
                        if (i == 0) {
                            paramstr += ";N67ACNC = " + (this.SelectedUserAccountCollection[i] as RUserAccount).ID; 
                        }
                        else {
                            paramstr += "," + (this.SelectedUserAccountCollection[i] as RUserAccount).ID; 
                        }
                        //поиск для пометки напечатанными
                        IDAccountPrint d = user.AccountIDCollectionPrint.FirstOrDefault(o => o.ID == (this.SelectedUserAccountCollection[i] as RUserAccount).ID);
                        if(d != null)
                        d.IsPrint = true;
                    }
                }    
            }
            // Raising the user's change notification lets bound views show the updated print
            // flags.
            if (IsPrint) {
                user.RaisePropertyChangeThisClass();
                // A fresh list is created for each print, so only this print's values follow the
                // report name.
                this.NamedNullableValueList = null;
                this.NamedNullableValueList.Add(new RNamedNullableValue("ParametersString", new StringWrapper(paramstr))); 
                this.NamedNullableValueList.Add(new RNamedNullableValue("ReportDir", new StringWrapper(IsPreview ? "Screen" : "Printer")));
                this.NamedNullableValueList.Add(new RNamedNullableValue("ShowFilter", new StringWrapper("NotShow")));
                this.NamedNullableValueList.Add(new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1")));
                try {
                    // The operation receives an empty document list; all report input is carried
                    // in NamedNullableValueList.
                    REnvironment.Current.OperationEngineHelper.StartBankOperation(1271, new List<IDraftOperationDocument>(), NamedNullableValueList);
                    REnvironment.Current.Protocol.PutDebugMessage("Запуск операции \"Выполнение отчета\" OPTP=\"1271\"" + "\n " + "Имя отчета=ForPurposeActsFixingCorporateAccounts" + " Параметры=" + paramstr);
                    // The counter increases only after StartBankOperation returns. On failure the
                    // error is shown and the counter is unchanged, but entries marked above stay
                    // marked.
                    CountActs = CountActs + 1;
                }
                catch (Exception exc) {
                    REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка запуска операции \"Выполнение отчета\" OPTP=\"1271\"", exc));
                }
            }
        }

        #endregion
        #region Обработчики свойств
        #endregion
        #region Свойства

        /// <summary>
        /// Lazily copies UsersStaticCollection.All and inserts a "&lt;&lt;все&gt;&gt;" row with
        /// user ID 0 at index 0; the SelectedUser setter treats ID 0 as all accounts. A list
        /// assigned through the setter does not get this placeholder.
        /// </summary>
        public RUsers2 UserCollection {
            get {
                if(_UserCollection == null){
                    _UserCollection = new RUsers2(); 
                    foreach (RUser2 user in UsersStaticCollection.All) {
                        _UserCollection.Add(user); 
                    }                    
                    var allUsersPlaceholder = new RUser(true);
                    allUsersPlaceholder.Name = "<<все>>";
                    allUsersPlaceholder.ID = 0;
                    var allUsersRow = new RUser2();
                    allUsersRow.User = allUsersPlaceholder;
                    _UserCollection.Insert(0, allUsersRow);
                }
                return _UserCollection;
            }
            set {
                _UserCollection = value;
                RaisePropertyChanged(() => this.UserCollection);
            }
        }

        /// <summary>
        /// Starts as an empty list; the SelectedAccount setter replaces it on each account
        /// selection.
        /// </summary>
        public RUsers2 UserCollection1
        {
            get
            {
                if (_UserCollection1 == null)
                {
                    _UserCollection1 = new RUsers2();
                }
                return _UserCollection1;
            }
            set
            {
                _UserCollection1 = value;
                RaisePropertyChanged(() => this.UserCollection1);
            }
        }

        public RUsers2 UserCollection2
        {
            get
            {
                if (_UserCollection2 == null)
                {
                    _UserCollection2 = new RUsers2();
                }
                return _UserCollection2;
            }
            set
            {
                _UserCollection2 = value;
                RaisePropertyChanged(() => this.UserCollection2);
            }
        }

        /// <summary>
        /// Lazily built from the accounts report's SQL expression; the setter raises no change
        /// notification.
        /// </summary>
        public CYDALIXCollection SQLAccountsCollection {
            get {
                if (_SQLAccountsCollection == null) {
                    _SQLAccountsCollection = new CYDALIXCollection(this.AccountsReport.SqlExpression);
                  
                }
                return _SQLAccountsCollection;
            }
            set {
                _SQLAccountsCollection = value;
            }
        }

        /// <summary>
        /// Lazily created from AccountsReport and loaded once. The SelectedUser setter resets its
        /// parameters and reloads it.
        /// </summary>
        public RUserAccountCollection UserAccountCollection {
            get {
                if (_UserAccountCollection == null) {
                    _UserAccountCollection = new RUserAccountCollection(this.AccountsReport);
                    _UserAccountCollection.Load();
                }
                return _UserAccountCollection;
            }
            set {
                _UserAccountCollection = value;
            }
        }

        /// <summary>
        /// Reloads UserAccountCollection for the chosen user after clearing all parameter values.
        /// For a real user (ID above 0), each serving link's member ID is added to the N67ACNC
        /// parameter. The list is loaded only if at least one ID was added, so a user with no
        /// serving links sees an empty list. The ID 0 row loads with no parameter values and clears
        /// every IsNotPrint flag. A null value only clears the flags on the current rows.
        /// </summary>
        public RUser2 SelectedUser {
            get {
                return _SelectedUser;
            }
            set {
                _SelectedUser = value;
                if (value != null) {
                    foreach (var v in this.UserAccountCollection.Parameters)
                    {
                        v.Values.Clear(); 
                    }
                    this.UserAccountCollection.Clear();
                    if (this.SelectedUser.User.ID > 0)
                    {
                        var objlinkcoll = this.SelectedUser.User.ObjectLinkCollection;
                        if(objlinkcoll != null && objlinkcoll.Count > 0){
                            bool IsEnt = false;
                            foreach (RObjectLink linkit in objlinkcoll) {
                                if (linkit.TypicalLink.ID == RUser2.ServingLinkTypeID)
                                {
                                    this.UserAccountCollection.Parameters["N67ACNC"].Values.Add(linkit.Member.ID);    
                                    IsEnt = true;
                                }
                            }
                            if (IsEnt) {
                            this.UserAccountCollection.Load();
                            }
                            //Пометить флаги IsNotPrint для счетов, которые должны быть распечатаны и не печатались ранее
                            if (this.SelectedUser.IsExistsNewAccount > 0) {
                                foreach (var it in this.UserAccountCollection) {                                    
                                    if(this.SelectedUser.AccountIDCollectionPrint.Exists(o=>o.ID == it.AccountID && !o.IsPrint)){
                                        it.IsNotPrint = true; 
                                    }
                                    else{
                                        it.IsNotPrint = false; 
                                    }
                                }                            
                            }
                        }
                    }
                    else if (this.SelectedUser.User.ID == 0) {
                        this.UserAccountCollection.Load();
                        //Убираем флаг на печать со счетов всех сотрудников
                        foreach (var it in this.UserAccountCollection) {                            
                            it.IsNotPrint = false;
                        }

                        // Reruns the SelectedAccount setter. With at most one account selected
                        // this empties UserCollection2, and UserCollection1 becomes all users
                        // minus UserCollection2.
                        this.SelectedAccount = null;
                    }                                    
                }
                else {
                    foreach (var it in this.UserAccountCollection) {
                        it.IsNotPrint = false;
                    }
                }
                this.RaisePropertyChanged(() => this.SelectedUser);
            }
        }

        public decimal SelectedUserIndex {
            get {
                return _SelectedUserIndex;
            }
            set {
                _SelectedUserIndex = value;
                this.RaisePropertyChanged(() => this.SelectedUserIndex);
            }
        }
        
        public RUser2 SelectedUser1 {
            get {
                return _SelectedUser1;
            }
            set {
                _SelectedUser1 = value;
                this.RaisePropertyChanged(() => this.SelectedUser1);
            }
        }

        public IList SelectedUser1Collection {
            get {
                return _SelectedUser1Collection;
            }
            set {
                _SelectedUser1Collection = value;
                this.RaisePropertyChanged(() => this.SelectedUser1Collection);
            }
        }

        public RUser2 SelectedUser2 {
            get {
                return _SelectedUser2;
            }
            set {
                _SelectedUser2 = value;
                this.RaisePropertyChanged(() => this.SelectedUser2);
            }
        }

        public IList SelectedUser2Collection {
            get {
                return _SelectedUser2Collection;
            }
            set {
                _SelectedUser2Collection = value;
                this.RaisePropertyChanged(() => this.SelectedUser2Collection);
            }
        }
        /// <summary>
        /// Rebuilds the user lists for one account. When there is no multi-selection or exactly one
        /// account is selected, UserCollection2 is refilled with users from
        /// UsersStaticCollection.All that hold a serving link to the account. Each gets the link's
        /// EndDate as ExpirationDate2, and the list is kept sorted by name. UserCollection1 is then
        /// always rebuilt as all users minus UserCollection2.
        /// </summary>
        public RUserAccount SelectedAccount {
            get {
                return _SelectedAccount;
            }
            set {
                _SelectedAccount = value;
                if (this.SelectedUserAccountCollection == null || this.SelectedUserAccountCollection.Count == 1) {
                    QUARATOR.Business.Core.IObjectLinkCollection objlinkcoll;
                    this.UserCollection2.Clear();
                    if (value != null ) {
                        // The account's link collection is read from the business object fetched
                        // by AccountID, not from the RUserAccount row.
                        RAccount acc = RBusinessObjectFactory.Current.GetObject(SelectedAccount.AccountID, RObjectStandardTypes.AnalyticalAccount) as RAccount; 
                        objlinkcoll = acc.ObjectLinkCollection;
                        if (objlinkcoll != null && objlinkcoll.Count > 0) {
                            foreach (RObjectLink lnkit in objlinkcoll) {
                                if (lnkit.TypicalLink.ID == RUser2.ServingLinkTypeID)
                                {
                                    // Links whose member is not in UsersStaticCollection.All are
                                    // skipped.
                                    var user2 = UsersStaticCollection.All.FirstOrDefault(o => o.User.ID == lnkit.Member.ID);
                                    if (user2 != null)
                                    {
                                        user2.ExpirationDate2 = lnkit.EndDate;
                                        this.UserCollection2.Add(user2);
                                        this.UserCollection2.Sort(CompareUserName);
                                    }
                                }
                            }
                        }
                    }                    
                }       
                var ulist = new RUsers2();
                foreach (RUser2 u in UsersStaticCollection.All) {
                    ulist.Add(u);
                }
                foreach(RUser2 u in this.UserCollection2) {
                    ulist.Remove(u);
                }
                this.UserCollection1.Clear();
                // Assigning the new list through the setter raises change notification; the Clear
                // call before it empties the previous instance.
                this.UserCollection1 = ulist;                
                this.RaisePropertyChanged(() => this.SelectedAccount);
            }
        }

        /// <summary>
        /// With more than one account selected, UserCollection2 becomes the users whose own link
        /// collection has a serving link to every selected account. Example: with A and B selected,
        /// user X serving both is listed, while user Y serving only A is not. With null, zero or
        /// one account, the SelectedAccount setter is rerun instead.
        /// </summary>
        public IList SelectedUserAccountCollection {
            get {
                return _SelectedUserAccountCollection;
            }
            set {
                _SelectedUserAccountCollection = value;
                if (value != null && value.Count > 1) {
                    this.UserCollection2.Clear();
                    bool IsLink;
                    RObjectLink link;
                    foreach (RUser2 u in UsersStaticCollection.All) {
                        IsLink = true;
                        // The inner loop stops at the first selected account the user does not
                        // serve.
                        foreach (RUserAccount userAccount in _SelectedUserAccountCollection) {
                            link = u.User.ObjectLinkCollection.FirstOrDefault(o => o.Member.ID == userAccount.AccountID && o.TypicalLink.ID == RUser2.ServingLinkTypeID) as RObjectLink;
                            if (link == null) {
                                IsLink = false;
                                break;
                            }
                        }
                        if (IsLink) {
                            this.UserCollection2.Add(u);
                        }
                    }                    
                }
                else {
                        this.SelectedAccount = this.SelectedAccount;
                }
                this.RaisePropertyChanged(() => this.SelectedUserAccountCollection);
            }
        }

        /// <summary>
        /// Lazily fetched by report name; UserAccountCollection and SQLAccountsCollection are both
        /// built from it.
        /// </summary>
        public CydaLixReport AccountsReport {
            get {
                if (_AccountsReport == null) {
                    _AccountsReport = QUARATOR.Business.TypeManager.Report.CydaLixReport.GetReport("ListOfLegalAccounts");
                }
                return _AccountsReport;
            }
            set {
                _AccountsReport = value;
            }
        }
        
        //Для Истечения
        public bool CheckedExpirationDate {
            get {
                return _CheckedExpirationDate;
            }
            // Checking copies ExpirationDateAll to every UserCollection1 user. Unchecking clears
            // only the backing field and raises its notification, bypassing the ExpirationDateAll
            // setter, so dates already copied to users stay in place.
            set {
                _CheckedExpirationDate = value;
                if (value) {
                    foreach (RUser2 u in this.UserCollection1) {
                        u.ExpirationDate = this.ExpirationDateAll;
                    }
                }
                else {
                    _ExpirationDateAll = null;
                    this.RaisePropertyChanged(() => this.ExpirationDateAll);
                }
                this.RaisePropertyChanged(() => this.CheckedExpirationDate);
            }
        }

        public DateTime? ExpirationDateAll {
            get {
                return _ExpirationDateAll;
            }
            // Pushes the date to every current UserCollection1 user whether or not
            // CheckedExpirationDate is set; users who enter UserCollection1 later keep their own
            // date.
            set {
                _ExpirationDateAll = value;
                foreach (RUser2 u in this.UserCollection1) {
                    u.ExpirationDate = value;
                }
                this.RaisePropertyChanged(() => this.ExpirationDateAll);
            }
        }

        /// <summary>
        /// Lazily created with ReportName as its first entry; setting it to null makes the next
        /// read build a new list.
        /// </summary>
        public RNamedNullableValueList NamedNullableValueList {
            get {
                if(_NamedNullableValueList == null){
                    _NamedNullableValueList = new RNamedNullableValueList();
                    _NamedNullableValueList.Add(new RNamedNullableValue("ReportName", new StringWrapper("ForPurposeActsFixingCorporateAccounts"))); 
                }
                return _NamedNullableValueList;
            }
            set {
                _NamedNullableValueList = value;
            }
        }

        public bool IsSelectedPrint {
            get {
                return _IsSelectedPrint;
            }
            // Each print-mode setter writes the opposite value directly into the other's backing
            // field instead of calling its setter, so the two setters never call each other; both
            // notifications are raised.
            set {
                _IsSelectedPrint = value;
                this._IsNewPrint = !this._IsSelectedPrint;
                this.RaisePropertyChanged(() => this.IsNewPrint);
                this.RaisePropertyChanged(() => this.IsSelectedPrint);
            }
        }

        public bool IsNewPrint {
            get {
                return _IsNewPrint;
            }
            // printCommand reads this flag to choose between outstanding entries and the selected
            // accounts.
            set {
                _IsNewPrint = value;
                this._IsSelectedPrint = !this._IsNewPrint;
                this.RaisePropertyChanged(() => this.IsSelectedPrint);
                this.RaisePropertyChanged(() => this.IsNewPrint);
            }
        }
        #endregion
        #region Дополнительные механизмы

        /// <summary>
        /// Orders users by User.Name with null names first; non-null names use the
        /// culture-sensitive String.Compare. Used to keep UserCollection2 sorted.
        /// </summary>
        static int CompareUserName(RUser2 user1, RUser2 user2) {
            if (user1.User.Name == null && user2.User.Name == null) {
                return 0;
            }
            else if (user1.User.Name == null) {
                return -1;
            }
            else if (user2.User.Name == null) {
                return 1;
            }
            else {
                return String.Compare(user1.User.Name, user2.User.Name);
            }
        }

        /// <summary>
        /// Returns true at the first link whose typical link ID equals typelinkid and whose member
        /// ID equals idobj; an empty collection gives false.
        /// </summary>
        bool IsExistsLink(IObjectLinkCollection linkcoll, decimal idobj, decimal typelinkid) {
            bool IsEx = false;
            foreach (RObjectLink it in linkcoll) {                            
                if (it.TypicalLink.ID == typelinkid && it.Member.ID == idobj) {
                    IsEx = true;
                    break;
                }
            }
            return IsEx;
        }
        #endregion
        
    }
}
