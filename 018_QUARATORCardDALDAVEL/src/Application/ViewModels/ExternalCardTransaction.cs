/*
 * A card transaction view model that resolves two related objects on demand from stored codes: the
 * register from BTCH and the terminal from P041. Each getter caches what it loads, and each setter
 * writes the object's key back into the code field, so codes and objects stay in step. Terminal
 * lookups go through RTerminalIdAdapter to map P041 to an id, then through the business object
 * factory to load the terminal. Assigning or resolving a terminal also recomputes P026 from the
 * terminal company's special limits. A copying constructor builds the view model from any existing
 * RCardTransaction.
 */
using System.Linq;
using QUARATOR.Business;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Класс внешней карточной транзакции
    /// </summary>
    public class ExternalCardTransaction : RCardTransaction
    {
        /// <summary>
        /// Cache for the register, filled on the first get when BTCH is positive or directly by the
        /// setter.
        /// </summary>
        private ICardTransactionRegister _registerCardTransaction;
        /// <summary>
        /// Id from the latest P041 lookup; zero or less means the code was not found.
        /// </summary>
        private decimal _idTerminal;
        /// <summary>
        /// Cached terminal; the getter reloads it when its TerminalId no longer equals P041.
        /// </summary>
        private RTerminal _terminal;
        /// <summary>
        /// Last P041 code the lookup did not find; it is not looked up again while P041 keeps it.
        /// </summary>
        private string _unknownTerminalId;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ExternalCardTransaction() : base(false) { Initialization(); }

        public ExternalCardTransaction(bool bNew) : base(bNew) { Initialization(); }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public ExternalCardTransaction(decimal id, string name)
            : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id"></param>
        public ExternalCardTransaction(decimal id)
            : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ExternalCardTransaction(RCardTransaction tr)
        {
            // Copies identity, each listed code and both sums from tr without calling
            // Initialization; register and terminal start uncached and load lazily from the copied
            // BTCH and P041.
            ID = tr.ID;
            Name = tr.Name;

            ABIN = tr.ABIN;
            ACON = tr.ACON;
            ADCI = tr.ADCI;
            AGID = tr.AGID;
            AMTI = tr.AMTI;
            BMSN = tr.BMSN;
            BMTP = tr.BMTP;
            BTCH = tr.BTCH;
            CCRC = tr.CCRC;
            COTA = tr.COTA;
            CRFE = tr.CRFE;
            ECSL = tr.ECSL;
            ERRS = tr.ERRS;
            ESH9 = tr.ESH9;
            FPDT = tr.FPDT;
            FTPN = tr.FTPN;
            ICON = tr.ICON;
            IIDC = tr.IIDC;
            ILVC = tr.ILVC;
            INFO = tr.INFO;
            MBID = tr.MBID;
            MTID = tr.MTID;
            OP32 = tr.OP32;
            OPID = tr.OPID;
            OPRI = tr.OPRI;
            P002 = tr.P002;
            P003 = tr.P003;
            P006 = tr.P006;
            P009 = tr.P009;
            P011 = tr.P011;
            P012 = tr.P012;
            P013 = tr.P013;
            P014 = tr.P014;
            P016 = tr.P016;
            P017 = tr.P017;
            P022 = tr.P022;
            P023 = tr.P023;
            P024 = tr.P024;
            P026 = tr.P026;
            P031 = tr.P031;
            P032 = tr.P032;
            P037 = tr.P037;
            P038 = tr.P038;
            P041 = tr.P041;
            P042 = tr.P042;
            P043 = tr.P043;
            P054 = tr.P054;
            P063 = tr.P063;
            P123 = tr.P123;
            PRCD = tr.PRCD;
            PRFL = tr.PRFL;
            SCDE = tr.SCDE;
            SH06 = tr.SH06;
            TCCA = tr.TCCA;
            TMFA = tr.TMFA;
            TPRF = tr.TPRF;
            TRDI = tr.TRDI;
            TRNT = tr.TRNT;
            TRMT = tr.TRMT;

            SubmissionTransactionSum = tr.SubmissionTransactionSum;
            TransactionSum = tr.TransactionSum;
        }

        /// <summary>
        /// Регистр карточной транзакции
        /// </summary>
        public ICardTransactionRegister RegisterCardTransaction
        {
            get
            {
                // With a null or non-positive BTCH nothing loads and the getter returns the
                // current cache, possibly null; once cached, later changes to BTCH do not trigger
                // a reload.
                if (_registerCardTransaction == null && BTCH != null && BTCH > 0)
                {
                    // For example BTCH 15 fetches register 15, which is loaded once and then
                    // reused.
                    _registerCardTransaction = REnvironment.Current.BusinessObjectFactory.GetObject<ICardTransactionRegister>((decimal)(BTCH));
                    _registerCardTransaction.Load();
                }
                return _registerCardTransaction;
            }
            set
            {
                _registerCardTransaction = value;
                // Clearing the register stores 0, so the getter will not fetch one again from
                // BTCH.
                BTCH = _registerCardTransaction == null ? 0 : _registerCardTransaction.ID;
                NotifyPropertyChanged(() => RegisterCardTransaction);
            }
        }

        /// <summary>
        /// Терминал
        /// </summary>
        public RTerminal Terminal
        {
            get
            {
                // A lookup runs when no terminal is cached but P041 has a code not yet found
                // unknown, or when the cached terminal's code no longer matches P041.
                if ((_terminal == null && !string.IsNullOrEmpty(P041) && P041 != _unknownTerminalId ||
                     (_terminal != null && !_terminal.TerminalId.Equals(P041))))
                {
                    // Executes the lookup service with the current P041 and reads the resulting
                    // id.
                    RTerminalIdAdapter adap = new RTerminalIdAdapter(P041);
                    adap.Execute();
                    _idTerminal = adap.IdTerminal;

                    // An id of zero or less clears _terminal and remembers the unknown code, so it
                    // is not looked up again until P041 changes.
                    if (_idTerminal > 0)
                    {
                        _unknownTerminalId = null;
                        _terminal = RBusinessObjectFactory.Current.GetObject<RTerminal>(_idTerminal);
                        _terminal.Load();

                        // Rewrites P041 with the loaded terminal's TerminalId and recomputes P026
                        // from its company.
                        UpdateTerminalInfo(_terminal);
                    }
                    else
                    {
                        _terminal = null;
                        _unknownTerminalId = P041;
                    }
                }
                return _terminal;
            }
            set
            {
                // Assigning null empties P041 and zeroes P026, so the getter then skips the
                // lookup.
                _terminal = value;
                UpdateTerminalInfo(_terminal);
                NotifyPropertyChanged(() => Terminal);
            }
        }

        /// <summary>
        /// Обновление информации о терминале
        /// </summary>
        protected void UpdateTerminalInfo(RTerminal term)
        {
            // P041 follows the terminal; no terminal gives an empty string.
            P041 = term != null ? term.TerminalId : string.Empty;
            // Reads _terminal, which both callers set to term first; takes the largest non-null
            // CardAccBusinessCode, e.g. codes null, 3 and 7 give 7, and gives 0 with no terminal,
            // no company or no such codes.
            P026 = _terminal?.Company?.ListSpecialLimitsUnAuthOperation.Any(i => i.CardAccBusinessCode != null) != true
                ? 0
                : _terminal.Company.ListSpecialLimitsUnAuthOperation.Where(i => i.CardAccBusinessCode != null)
                    .Max(i => i.CardAccBusinessCode);
        }
    }
}
