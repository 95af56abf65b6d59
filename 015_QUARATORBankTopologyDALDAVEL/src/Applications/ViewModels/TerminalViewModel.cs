using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Screen of the bank's terminals: the list, the creation of a terminal, or the change of the
    /// state of the terminal the operation document names, as the step's "РежимРаботы" says. The
    /// currencies the terminal serves are chosen from the bank's currencies, as on the terminal
    /// type screen.
    /// </summary>
    public class TerminalViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Work modes of the terminal screen. The codes the step is given for them are not in the
        /// code; these values match no real code.
        /// </summary>
        public enum WorkModesTerminal
        {
            List = -25110,
            Created = -25111,
            ChangeState = -25112
        }

        private RTerminal _terminal;
        private RTypeTerminalCollection _typeTerminalList;
        private ICurrency _selCurrency;
        private RTerminalCurrency _selTerminalCurrency;
        private ICommand _addCurrency;
        private ICommand _delCurrency;

        public TerminalViewModel(IActivity activity)
            : base(activity)
        {
            // Every OK asks the user first, with the text of VirtGetQuestionTitleOnOk.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
        }

        /// <summary>
        /// Mode the screen works in.
        /// </summary>
        public WorkModesTerminal WorkMode { get; set; }

        /// <summary>
        /// State the terminal is put in when the mode is ChangeState.
        /// </summary>
        public decimal? NewState { get; set; }

        /// <summary>
        /// The terminal: a new one in Created mode, otherwise the primary object of the operation's
        /// document. It is read on first access, after the step has set the mode and the new state,
        /// and in ChangeState mode it takes the new state at once.
        /// </summary>
        public RTerminal Terminal
        {
            get
            {
                if (_terminal == null)
                {
                    if (WorkMode == WorkModesTerminal.Created)
                    {
                        _terminal = new RTerminal();
                        _terminal.New = true;
                    }
                    else
                    {
                        _terminal = _LoadTerminalFromSS();
                        if (_terminal == null)
                        {
                            Activity.Terminate();
                            return null;
                        }
                    }

                    if (WorkMode == WorkModesTerminal.ChangeState && NewState.HasValue)
                    {
                        _terminal.StateID = NewState.Value;
                    }
                }
                return _terminal;
            }
        }

        /// <summary>Загрузить терминал из ScriptState.OperationDocuments[0].PrimaryObjectID</summary>
        private RTerminal _LoadTerminalFromSS()
        {
            decimal id = ScriptState.OperationDocuments[0].PrimaryObjectID;
            try
            {
                RTerminal terminal = new RTerminal(id);
                terminal.Load();
                return terminal;
            }
            catch (Exception)
            {
                MessageBox.Show(String.Format("Ошибка чтения терминала ИД = {0}", id), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>The terminal's ID is entered only while the terminal is new.</summary>
        public Boolean IsEnabledTerminalId
        {
            get { return Terminal != null && Terminal.New; }
        }

        /// <summary>Типы терминалов</summary>
        public RTypeTerminalCollection TypeTerminalList
        {
            get
            {
                if (_typeTerminalList == null)
                {
                    _typeTerminalList = new RTypeTerminalCollection();
                    _typeTerminalList.Load();
                }
                return _typeTerminalList;
            }
        }

        /// <summary>Валюты, которые обслуживает терминал (без удаленных)</summary>
        public List<RTerminalCurrency> TerminalCurrencyList
        {
            get
            {
                if (Terminal == null)
                    return null;

                return Terminal.CurrencyCollection
                    .Where(cur => !cur.Deleted && cur.Currency != null)
                    .OrderByDescending(cur => cur.Currency.IsService)
                    .ThenBy(cur => cur.Currency.ShortName)
                    .ToList();
            }
        }

        /// <summary>Валюты банка, которые терминал еще не обслуживает</summary>
        public List<ICurrency> CurrencyList
        {
            get
            {
                List<RTerminalCurrency> served = TerminalCurrencyList;
                if (served == null)
                    return null;

                return RCurrencyCollection.CurrencyCollection
                    .Where(cur => served.All(termCur => termCur.Currency.ID != cur.ID))
                    .OrderByDescending(cur => cur.IsService)
                    .ThenBy(cur => cur.ShortName)
                    .ToList();
            }
        }

        /// <summary>Выбранная в списке валюта банка</summary>
        public ICurrency SelCurrency
        {
            get { return _selCurrency; }
            set
            {
                _selCurrency = value;
                NotifyPropertyChanged(() => SelCurrency);
            }
        }

        /// <summary>Выбранная валюта терминала</summary>
        public RTerminalCurrency SelTerminalCurrency
        {
            get { return _selTerminalCurrency; }
            set
            {
                _selTerminalCurrency = value;
                NotifyPropertyChanged(() => SelTerminalCurrency);
            }
        }

        /// <summary>Команда добавления валюты в список валют терминала</summary>
        public ICommand AddCurrency
        {
            get { return _addCurrency ?? (_addCurrency = new RDelegateCommand(obj => AddCurrencyExecute(obj), obj => Terminal != null && obj is RCurrency)); }
        }

        private void AddCurrencyExecute(Object obj)
        {
            RTerminalCurrency added = new RTerminalCurrency();
            added.New = true;
            // The row takes the terminal's ID as it is now; a later change of the ID is copied
            // into the rows by the terminal.
            added.TerminalID = Terminal.TerminalId;
            added.Currency = (RCurrency)obj;
            Terminal.CurrencyCollection.Add(added);

            SelCurrency = null;
            NotifyPropertyChanged(() => CurrencyList);
            NotifyPropertyChanged(() => TerminalCurrencyList);
            SelTerminalCurrency = added;
        }

        /// <summary>Команда удаления валюты из списка валют терминала</summary>
        public ICommand DelCurrency
        {
            get { return _delCurrency ?? (_delCurrency = new RDelegateCommand(obj => DelCurrencyExecute(obj), obj => Terminal != null && obj is RTerminalCurrency)); }
        }

        private void DelCurrencyExecute(Object obj)
        {
            RTerminalCurrency deleted = (RTerminalCurrency)obj;
            // A row not saved yet is dropped; a saved one is deleted when the terminal is saved.
            if (deleted.New)
                Terminal.CurrencyCollection.Remove(deleted);
            else
                deleted.Deleted = true;

            SelTerminalCurrency = null;
            NotifyPropertyChanged(() => TerminalCurrencyList);
            NotifyPropertyChanged(() => CurrencyList);
        }

        /// <summary>Возвращает признак доступности нажатия кнопки OK</summary>
        protected override Boolean OnCanOkCommand()
        {
            return base.OnCanOkCommand() && Terminal != null && Terminal.NeedToSave;
        }

        /// <summary>Сохраняет терминал вместе с его валютами</summary>
        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            if (Terminal != null)
                Terminal.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>Возвращает вопрос перед сохранением в зависимости от режима работы</summary>
        protected override String VirtGetQuestionTitleOnOk()
        {
            switch (WorkMode)
            {
                case WorkModesTerminal.Created:
                    return String.Format("Создать терминал {0}?", Terminal.TerminalId);
                case WorkModesTerminal.ChangeState:
                    return String.Format("Изменить состояние терминала {0}?", Terminal.TerminalId);
                default:
                    return String.Format("Сохранить изменения терминала {0}?", Terminal.TerminalId);
            }
        }
    }
}
