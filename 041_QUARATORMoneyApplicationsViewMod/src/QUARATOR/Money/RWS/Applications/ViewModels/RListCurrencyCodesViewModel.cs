/*
 * Backs a currency editing screen by loading one currency and its currency pairs into bindable
 * properties and grid rows, then writing them back or deleting them. The constructor builds the
 * name list and the factor list. For an existing currency it also fills the fields and
 * DisplayListCurrencyPair, and keeps the loaded pairs in StartCurrencyPairList. Saving validates
 * through getCurrencyReiteration, commits the currency alone, then replaces all start pairs with
 * the grid rows in a second transaction. Deleting removes every pair using the currency and then
 * the currency in one transaction. Both paths first query table t46 and stop when it still refers
 * to what would be removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Controls;

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Money.RWS;
using QUARATOR.Business.Money;
using QUARATOR.Money.RWS.Applications.Activities;
using QUARATOR.PresentationControls.XamlControls;

namespace QUARATOR.Money.RWS.Applications.ViewModels
{
    /// <summary>
    /// One grid row of the pair list. The view model fills BaseCurrency with the edited currency's
    /// "ShortName Name" text and SecondCurrency with the partner's, so saving can recover a partner
    /// short name from the first three characters. The two list properties hold references to the
    /// shared name and factor lists.
    /// </summary>
    public class sRCurrencyPair
    {
        public sRCurrencyPair(string baseCurrency, string secondCurrency, decimal countOfIdSecondCurrency, List<string> currencyList,
                             List<decimal> currencyFactorList, bool isNew = false)
        {
            BaseCurrency = baseCurrency;
            SecondCurrency = secondCurrency;
            CountOfIdSecondCurrency = countOfIdSecondCurrency;
            // Stores the reference passed in, so every row built by the view model shares one name
            // list.
            srcCurrencyList = currencyList;
            CurrencyFactorList = currencyFactorList;
            // The view model passes true only for rows added by AddGridNewRow.
            New = isNew;
        }
        public string saveMode { get; set; }
        public string BaseCurrency { get; set; }
        public string SecondCurrency { get; set; }
        public decimal SecondCurrencyID { get; set; }

        public decimal CountOfIdSecondCurrency { get; set; }

        public List<string> srcCurrencyList { get; set; }
        public List<decimal> CurrencyFactorList { get; set; }

        public bool New;
    }

    /// <summary>
    /// Wraps the COURSE.getCurrencyReiteration service call. The two private properties become
    /// input parameters, and after Execute the two public ones carry output numbers that
    /// SaveThisCurrSubOper treats as a clash when above zero.
    /// </summary>
    [RServiceName("COURSE.getCurrencyReiteration", AutoAddErrorParam = true)]
    public class getCurrencyReiteration : RExecServiceAdapter
    {
        /// <summary>
        /// The numeric code is bound to p_nCURC and the short name to p_sCURN.
        /// </summary>
        public getCurrencyReiteration(decimal _CURN, string _CURC)
        {
            CURC = _CURN;
            CURN = _CURC;
        }

        [RServiceProperty("p_nCURC")]
        private decimal CURC { get; set; }

        [RServiceProperty("p_sCURN")]
        private string CURN { get; set; }

        [RServiceProperty("p_Result_nCURC", Direction = System.Data.ParameterDirection.Output,
            OutDbType = DbParameterType.Number)]
        public decimal Result_nCURC { get; set; }

        [RServiceProperty("p_Result_sCURN", Direction = System.Data.ParameterDirection.Output,
            OutDbType = DbParameterType.Number)]
        public decimal Result_sCURN { get; set; }
    }

    /// <summary>
    /// ItCurrency is the entity that is saved or deleted, and SaveThisCurr copies the bound scalar
    /// properties into it. DisplayListCurrencyPair is the editable pair list and
    /// StartCurrencyPairList holds the pairs as loaded. Saving deletes the start pairs and then
    /// inserts the grid rows.
    /// </summary>
    class RListCurrencyCodesViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Объект для сохранения через транзакцию
        /// </summary>
        IRSaveProvider m_provider;

        /// <summary>
        /// True when an existing currency was loaded for editing; the constructor sets it to the
        /// negation of the activity's ModeIsNew flag.
        /// </summary>
        public bool ModeIsNew { get; set; }

        /// <summary>
        /// Список курсовых пар для обращения в представление
        /// </summary>
        public ObservableCollection<sRCurrencyPair> DisplayListCurrencyPair { get; set; }

        /// <summary>
        /// Список всех валют
        /// </summary>
        private RCurrencyCollection allCurr { get; set; }

        /// <summary>
        /// Список курсовых пар текущей валюты на старте
        /// </summary>
        private List<RCurrencyPair> StartCurrencyPairList { get; set; }

        /// <summary>
        /// Список доступных валют
        /// </summary>
        public static List<string> CurrencyListName { get; set; }

        /// <summary>
        /// Свойства для формирования представления (привязка по ним)
        /// </summary>
        public RCurrency ItCurrency { get; set; }
        /// <summary>
        /// Null means no numeric code was entered. SaveThisCurr copies it into ItCurrency.ID as 0,
        /// because Convert.ToDecimal of a null value returns 0.
        /// </summary>
        public decimal? CurrencyId { get; set; }
        public string CurrencyChar { get; set; }
        private string _CurrencyName;
        /// <summary>
        /// Setting the name also writes it into ItCurrency.Name, so ItCurrency must exist before
        /// this setter runs; the constructor assigns it first.
        /// </summary>
        public string CurrencyName 
        {
            get
            {
                return _CurrencyName;
            }
            set
            {
                _CurrencyName = value;
                ItCurrency.Name = value;
            }
        }
        public int? currencyPrec;
        /// <summary>
        /// Setting the precision recomputes CurrencyMulti as 1 / 10^precision and notifies the
        /// view. Precision 2 gives 0.01 and precision 0 gives 1; null is converted to 0, so it also
        /// gives 1.
        /// </summary>
        public int? CurrencyPrec
        {
            get
            {
                return currencyPrec;
            }
            set
            {
                currencyPrec = value;
                CurrencyMulti = Convert.ToDecimal(1 / (Math.Pow(10, Convert.ToInt32(currencyPrec))));
                RaisePropertyChanged(() => CurrencyMulti);
            }
        }
        public bool CurrencyIsService { get; set; }
        public decimal? CurrencyMulti { get; set; }
        /// <summary>
        /// The FCNA and SCNA parts are the '|'-separated pieces of ItCurrency.FCNA and
        /// ItCurrency.SCNA; the constructor splits them and SaveThisCurr joins them back.
        /// </summary>
        public string FCNA1 { get; set; }
        public string FCNA2 { get; set; }
        public string FCNA3 { get; set; }
        public string SCNA1 { get; set; }
        public string SCNA2 { get; set; }
        public string SCNA3 { get; set; }

        /// <summary>
        /// Numeric values of the CurrencyFactor enum, handed to each grid row.
        /// </summary>
        public List<decimal> CurrencyFactorList { get; set; }


        /// <summary>
        /// Row selected in the list; DelGridRow removes it.
        /// </summary>
        public sRCurrencyPair ListCurrencyPairSelected { get; set; }

        /// <summary>
        /// Инициализирует экземпляр 
        /// </summary>
        public RListCurrencyCodesViewModel(IActivity activity)
            : base(activity)
        {
            // One save provider is kept for the life of the view model and carries both save
            // transactions and the delete transaction.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            Title = ScriptState.BankOperation.TypicalOperation.Name;
            ErrorCollection.Clear();
            QUARATOR.PresentationCore.RResourceDictionary.Init();
            var exchActivity = (RListCurrencyCodesActivity)Activity;

            // This local shadows the CurrencyId property; the property is filled later from
            // ItCurrency.ID through this.CurrencyId.
            decimal CurrencyId = Convert.ToDecimal(exchActivity.CurrencyID.Value);
            // Because of the negation, ModeIsNew becomes true when the activity flag is false, and
            // true selects loading the existing currency below.
            ModeIsNew = !Convert.ToBoolean(exchActivity.ModeIsNew.Value);

            // Each CurrencyFactor member becomes its underlying number as a decimal; for example,
            // a member with value 10 becomes 10m.
            CurrencyFactorList = Enum
                                .GetValues(typeof(CurrencyFactor))
                                .Cast<CurrencyFactor>()
                                .Select(v => Convert.ToDecimal(v))
                                .ToList();

            // Создание списка валют
            allCurr = new RCurrencyCollection();
            allCurr.Load();
            // The display list is sorted by full name, not by short name.
            var sortL = allCurr.OrderBy(entry => entry.Name).ToList();

            // Создали список отображения с нужной сортировкой
            CurrencyListName = new List<string>();
            foreach (var x in sortL)
            {
                RCurrency tmpl = (RCurrency)x;
                // Each entry reads "ShortName Name", the same format the grid rows use, so at save
                // time the first three characters of a chosen entry give the short name.
                CurrencyListName.Add((tmpl.ShortName + " " + tmpl.Name));
            }

            // Сюда будем всегда записывать пары, которые были на старте
            StartCurrencyPairList = new List<RCurrencyPair>();

            // Исходя из CurrencyId - даем инфу про валюту на компонент - пара RCurrencyPair: CurrencyId (учитываем инверсию)
            DisplayListCurrencyPair = new ObservableCollection<sRCurrencyPair>(); // формируем те пара валют, что уже есть

            if (ModeIsNew)
            {
                ItCurrency = RCurrency.GetCurrency(CurrencyId) as RCurrency;
                this.CurrencyId = ItCurrency.ID;
                CurrencyChar = ItCurrency.ShortName;
                CurrencyName = ItCurrency.Name;
                CurrencyPrec = ItCurrency.CRRM;
                // The CurrencyPrec setter has just computed CurrencyMulti; this assignment
                // replaces it with the stored CRCF value.
                CurrencyMulti = ItCurrency.CRCF;
                CurrencyIsService = ItCurrency.IsService;
                // An empty stored value splits to a single empty string and leaves the parts null.
                // Any other value is read as three parts; for example, "a|b|c" gives FCNA1 = "a",
                // FCNA2 = "b" and FCNA3 = "c".
                string[] firstArr = ItCurrency.FCNA.Split('|');
                string[] secondArr = ItCurrency.SCNA.Split('|');
                if (firstArr[0] != "")
                {
                    FCNA1 = firstArr[0];
                    FCNA2 = firstArr[1];
                    FCNA3 = firstArr[2];
                }
                if (secondArr[0] != "")
                {
                    SCNA1 = secondArr[0];
                    SCNA2 = secondArr[1];
                    SCNA3 = secondArr[2];
                }

                var tmplist = new List<RCurrencyPair>();
                var allPairs = new RAllCurrencyPairsCollection();// список всех курсовых пар id валютной пары и основной, счетчик | не изменяемо
                allPairs.Load();

                // The currency with ID 810 is matched as the base side of its pairs, and every
                // other currency as the second side. In both branches the row's first column gets
                // this currency and the second column gets the partner.
                if (ItCurrency.ID != 810)
                {
                    foreach (var item in allPairs)
                    {
                        if (item.SecondCurrency == ItCurrency)
                        {
                            tmplist.Add(item);

                            // отображаем все данные в милуту под сетку
                            DisplayListCurrencyPair.Add(new sRCurrencyPair(item.SecondCurrency.ShortName + " "
                                                        + item.SecondCurrency.Name, item.BaseCurrency.ShortName + " "
                                                        + item.BaseCurrency.Name, item.CountOfIdSecondCurrency,
                                                        CurrencyListName, CurrencyFactorList, false));
                        }
                    }
                }
                else
                {
                    foreach (var item in allPairs)
                    {
                        if (item.BaseCurrency == ItCurrency)
                        {
                            tmplist.Add(item);
                            // отображаем минпод пару валют под сеткой
                            DisplayListCurrencyPair.Add(new sRCurrencyPair(item.BaseCurrency.ShortName + " " + item.BaseCurrency.Name,
                                item.SecondCurrency.ShortName + " " + item.SecondCurrency.Name, item.CountOfIdSecondCurrency,
                                CurrencyListName, CurrencyFactorList, false));
                        }
                    }
                }
                // StartCurrencyPairList keeps the pairs as loaded; SaveThisCurrSubOper compares it
                // with the grid and deletes all of it before re-inserting the rows.
                StartCurrencyPairList = tmplist;
            }
            else
            {
                // новое создание
                ItCurrency = new RCurrency();
                // A new entity marked New makes SaveThisCurr ask for confirmation before saving.
                ItCurrency.New = true;
            }
        }

        /// <summary>
        /// Сохранение модели валюты в БД по нажатию на кнопку
        /// </summary>
        private void SaveThisCurr()
        {
            // Copies the bound values into ItCurrency before any check runs. A null CurrencyId or
            // CurrencyPrec becomes 0 here, because Convert of a null value returns 0.
            ItCurrency.ID = Convert.ToDecimal(CurrencyId);
            ItCurrency.ShortName = CurrencyChar;
            ItCurrency.RaisePropertyChanged(() => CurrencyName); // cвойство сквозного формирования объектов при вызове set - RaisePropertyChanged
            ItCurrency.Name = CurrencyName;
            ItCurrency.CRRM = Convert.ToInt32(CurrencyPrec);
            ItCurrency.CRCF = Convert.ToDecimal(CurrencyMulti);
            // Three empty or null parts join to "||", which is stored as an empty string so the
            // constructor finds nothing to split. Otherwise, for example, "a", "b" and null are
            // stored as "a|b|".
            ItCurrency.FCNA = (FCNA1 + "|" + FCNA2 + "|" + FCNA3 == "||") ? "" : FCNA1 + "|" + FCNA2 + "|" + FCNA3;
            ItCurrency.SCNA = (SCNA1 + "|" + SCNA2 + "|" + SCNA3 == "||") ? "" : SCNA1 + "|" + SCNA2 + "|" + SCNA3;
            ItCurrency.IsService = CurrencyIsService;

            // Only a new currency asks for confirmation, defaulting to No; declining leaves
            // everything unsaved.
            if (ItCurrency.New)
            {
                var res = MessageBox.Show("Вы уверены что хотите создать новую валюту?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No);

                if (res == MessageBoxResult.Yes)
                {
                    SaveThisCurrSubOper();
                }
            }
            else
            {
                SaveThisCurrSubOper();
            }
        }

        /// <summary>
        /// Runs in stages: checks, a transaction for the currency alone, a t46 check of pairs
        /// removed from the grid, then a second transaction that deletes the start pairs and
        /// inserts the grid rows. A failed check returns before the following stage.
        /// </summary>
        private void SaveThisCurrSubOper()
        {
            bool saveFailed = false;
            // проверка на отсутствие курсовых пар и реитераций кода валюты
            try
            {
                // The service receives the ID and short name just copied from the bound
                // properties.
                getCurrencyReiteration getRe = new getCurrencyReiteration(ItCurrency.ID, ItCurrency.ShortName);
                getRe.Execute();
                decimal CURC = getRe.Result_nCURC;
                decimal CURN = getRe.Result_sCURN;
                // When creating (ModeIsNew false), a taken number or a taken short name blocks
                // saving; when editing, only the short name is checked.
                if (!ModeIsNew) // режим перезаписи
                {
                    if (CURC > 0)
                    {
                        MessageBox.Show("Ошибка: Валюта с таким номером уже существует, сохранение отменено!");
                        return;
                    }
                    else if (CURN > 0)
                    {
                        MessageBox.Show("Ошибка: Валюта с таким коротким именем уже существует, сохранение отменено!");
                        return;
                    }
                }
                else
                {
                    if (CURN > 0)
                    {
                        MessageBox.Show("Ошибка: Валюта с таким коротким именем уже существует, сохранение отменено!");
                        return;
                    }
                }
                // Required fields are checked in this order, and only the first missing one is
                // reported.
                if (CurrencyPrec == null)
                {
                    MessageBox.Show("Ошибка: Не задано количество десятичных знаков, сохранение отменено!");
                    return;
                }
                else if (CurrencyId == null)
                {
                    MessageBox.Show("Ошибка: Не задан числовой код валюты, сохранение отменено!");
                    return;
                }
                else if (CurrencyChar == null || CurrencyChar.Length == 0)
                {
                    MessageBox.Show("Ошибка: Не задан символьный код валюты, сохранение отменено!");
                    return;
                }
                else if (CurrencyName == null || CurrencyName.Length == 0)
                {
                    MessageBox.Show("Ошибка: Не задано имя валюты, сохранение отменено!");
                    return;
                }
                foreach (var item in DisplayListCurrencyPair)
                {
                    // A row whose partner was never chosen keeps the empty string from
                    // AddGridNewRow and stops the save.
                    if (item.SecondCurrency.Length == 0)
                    {
                        MessageBox.Show("Ошибка: Не задана базовая валюта в списке пар валют, сохранение отменено!");
                        return;
                    }
                    else
                    {
                        // Counts the rows with the same partner text, the row itself included, so
                        // two rows both reading "ABC Name" give 2 and stop the save.
                        int occurrences = 0;
                        foreach (var otherPair in DisplayListCurrencyPair)
                        {
                            if (otherPair.SecondCurrency == item.SecondCurrency)
                            {
                                occurrences++;
                            }
                        }
                        if (occurrences > 1)
                        {
                            MessageBox.Show("Ошибка: В списке пар валют есть дублирующиеся базовые валюты, сохранение отменено!");
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception raised in the checks above ends here with this message, and
                // nothing is saved.
                MessageBox.Show("Ошибка: Адаптер getCurrencyPairReiteration не найден, сохранение отменено!");
                return;
            }

            // The first transaction writes and commits only the currency row, so later failures
            // leave the currency saved with its old pairs.
            m_provider.BeginTransaction(ScriptState);
            try
            {
                ItCurrency.Save(m_provider);
                m_provider.Commit();
            }
            catch (Exception)
            {
                saveFailed = true;
                m_provider.Rollback();
                MessageBox.Show("Ошибка: Поля валюты заполнены неверно, сохранение отменено!");
                return;
            }

            // перед сохранением пар валют проверить чтобы новые пары не было в группах курсовых ставок
            // если это не так, то тронуть сохранение
            bool isMissingFromGrid;
            long val;
            // For each start pair, decides whether it is absent from the grid. Matching compares
            // short names with the first three characters of the row text, with the columns
            // crossed for 810 the way the constructor filled them.
            foreach (var item in StartCurrencyPairList)
            {
                // подсос new значения из сетки, сравнить с Start и удалить, если справа нет ни одного 
                // Current (все id) равного
                isMissingFromGrid = true;
                foreach (sRCurrencyPair gridPair in DisplayListCurrencyPair)
                {
                    if (ItCurrency.ID == 810)
                    {
                        if (item.SecondCurrency.ShortName == gridPair.SecondCurrency.Substring(0, 3)
                            && item.BaseCurrency.ShortName == gridPair.BaseCurrency.Substring(0, 3))
                            isMissingFromGrid = false;
                    }
                    else
                    {
                        if (item.SecondCurrency.ShortName == gridPair.BaseCurrency.Substring(0, 3)
                            && item.BaseCurrency.ShortName == gridPair.SecondCurrency.Substring(0, 3))
                            isMissingFromGrid = false;
                    }
                }
                // Counts t46 rows for this exact base and second pair. A pair that is still
                // referenced there and absent from the grid stops the save before any pair is
                // touched.
                val = testSqlOneValLong("select count(*) from t46 where T46BCUR = " + item.BaseCurrency.ID + " and T46CURC = " + item.SecondCurrency.ID);
                if (val > 0)
                {
                    // если если счетчик>0000 и не нашлось пары и нет ни одной пары Current=Start то запрет сохранения
                    if (isMissingFromGrid == true)
                    {
                        MessageBox.Show("Ошибка: Удаленная или измененная вами пара валют существует в группах курсовых ставок," +
                        " ее удаление или переопределение невозможно! Сперва удалите записи о валюте в группах курсовых ставок.");
                        return;
                    }
                }
            }

            // If a delete fails, the rollback restores the start pairs and the method returns
            // without inserting.
            m_provider.BeginTransaction(ScriptState);
            try
            {
                // All start pairs are deleted here and the grid rows are re-inserted below in the
                // same transaction, which is committed only after the inserts.
                foreach (var item in StartCurrencyPairList)
                {
                    item.Deleted = true;
                    item.Save(m_provider);
                }
            }
            catch (Exception exc)
            {
                saveFailed = true;
                m_provider.Rollback();
                this.ShowErrors(exc);
                MessageBox.Show("Ошибка: Пару валют не удалось сохранить!");
                return;
            }

            try
            {
                // Every grid row is inserted as a new pair, including rows loaded unchanged, since
                // all start pairs were deleted above.
                for (int k = 0; k < DisplayListCurrencyPair.Count; k++)
                {
                    RCurrencyPair newPair;
                    // The argument order follows the loading rule: for 810 this currency goes
                    // first, and for any other currency the partner goes first. The partner is
                    // found by the first three characters of the row text; for example, "ABC Name"
                    // gives "ABC".
                    if (ItCurrency.ID == 810)
                    {
                        newPair = new RCurrencyPair(ItCurrency.ID, allCurr.FindByShortName(DisplayListCurrencyPair[k].SecondCurrency.Substring(0, 3)).ID);
                    }
                    else
                    {
                        newPair = new RCurrencyPair(allCurr.FindByShortName(DisplayListCurrencyPair[k].SecondCurrency.Substring(0, 3)).ID, ItCurrency.ID);
                    }
                    newPair.CountOfIdSecondCurrency = DisplayListCurrencyPair[k].CountOfIdSecondCurrency;
                    newPair.New = true;
                    newPair.Save(m_provider);
                }
                m_provider.Commit(); // применение костыля
            }
            catch (Exception exc)
            {
                saveFailed = true;
                m_provider.Rollback();
                this.ShowErrors(exc);
                MessageBox.Show("Ошибка: Пару валют не удалось сохранить!");
            }
            // Only the last catch has no return, so this flag is what keeps OnOkCommand from
            // running after a failed insert.
            if (!saveFailed)
            {
                OnOkCommand();
            }
        }

        /// <summary>
        /// Создает объект Sql-комманды
        /// </summary>
        private static RBaseCommand madeCommand(string select, NamedValue[] par)
        {
            // Builds the command from the SQL text and adds each named value under its upper-cased
            // name.
            RBaseCommand cmd = new RBaseCommand(select);
            foreach (var item in par)
            {
                cmd.Parameters.Add(item.Name.ToUpper(), item.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Вычисляет возвращает первое значение первого ряда SQL-Запроса
        /// </summary>
        public static object testSqlOneVal(string select, params NamedValue[] par)
        {
            // Calls GetProvider again instead of using m_provider, and returns column 0 of the
            // first row; a query with no rows throws.
            RBaseCommand cmd = madeCommand(select, par);

            using (var reader = REnvironment.Current.SaveProviderPool.GetProvider()
                     .ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                if (reader.Read())
                {
                    return reader[0];
                }
            }
            throw new Exception("Запрос должен вернуть как минимум 1 ряд");
        }

        /// <summary>
        /// Трансформирует object в long
        /// </summary>
        public static long testSqlOneValLong(string select, params NamedValue[] par)
        {
            // Turns the first value into a long; the callers use it for count(*) results.
            return Convert.ToInt64(testSqlOneVal(select, par));
        }

        /// <summary>
        /// При нажатии на кнопку удаляет валюту и связанные с ней курсы и курсовые пары
        /// </summary>
        private void DelThisCurr()
        {
            // Отображение диалога "Вы уверены?"
            var res = MessageBox.Show("Вы уверены что хотите продолжить и удалить эту валюту?",
                "Внимание!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No);
            // если да, то вызываем ItCurrency.Deleted = true;
            if (res == MessageBoxResult.Yes)
            {
                // проверка на id в таблице 46 и таблице 45
                long val = testSqlOneValLong("select count(*) from t46 where T46BCUR = " + ItCurrency.ID + " or T46CURC = " + ItCurrency.ID);
                // Any t46 row with this currency on either side blocks deletion before anything is
                // marked.
                if (val > 0)
                {
                    MessageBox.Show("Ошибка: для этой валюты существует запись в группах курсовых ставок, удаление невозможно! Сперва удалите записи о валюте в группах курсовых ставок.");
                    return;
                }
                // This only flags the entity; nothing is written until the transaction below.
                ItCurrency.Deleted = true;

                // выбрать все пары валют, для которых ItCurrency есть в baseCurr
                // secondCurr и присвоить им Remoted
                var AllPair = new List<RCurrencyPair>();
                var ListAllPair = new RAllCurrencyPairsCollection();// список всех курсовых пар id валютной пары и основной, счетчик | не изменяемо
                ListAllPair.Load();
                foreach (var item in ListAllPair)
                {
                    // Pairs are matched by ID on either side, so pairs in both directions are
                    // deleted, whatever the 810 rule.
                    if (item.SecondCurrency.ID == ItCurrency.ID || item.BaseCurrency.ID == ItCurrency.ID)
                    {
                        AllPair.Add(item);
                    }
                }
                m_provider.BeginTransaction(ScriptState);
                // Pairs are saved as deleted before the currency, all in one transaction, and
                // OnOkCommand runs only after the commit.
                try
                {
                    // сохранение
                    foreach (var item in AllPair)
                    {
                        item.Deleted = true;
                        item.Save(m_provider);
                    }
                    // сохранение валюты
                    ItCurrency.Save(m_provider);
                    m_provider.Commit(); // применение костыля
                    // конец
                    OnOkCommand();
                }
                catch (Exception exc)
                {
                    // A failure rolls back both the pair and currency deletions, but ItCurrency
                    // keeps its Deleted flag in memory.
                    m_provider.Rollback();
                    this.ShowErrors(exc);
                    MessageBox.Show("Ошибка: Пару валют не удалось сохранить!");
                }
            }
            return;
        }

        /// <summary>
        /// Добавляет в представление новую строчку в ListView - - список пар валют
        /// </summary>
        private void AddGridNewRow()
        {
            // A new row starts with this currency's "ShortName Name", an empty partner that saving
            // rejects until one is chosen, count 1, and New set.
            DisplayListCurrencyPair.Add(new sRCurrencyPair(ItCurrency.ShortName + " " + ItCurrency.Name, "", 1, CurrencyListName,
                                                            CurrencyFactorList, true));
            return;
        }

        /// <summary>
        /// Удаляет из представления строчку в ListView - - список пар валют
        /// </summary>
        private void DelGridRow()
        {
            // With no selection the argument is null, which matches no row, so nothing is removed.
            DisplayListCurrencyPair.Remove(ListCurrencyPairSelected);
        }

        /// <summary>
        /// Each command getter returns a new RDelegateCommand on every read, wrapping one of the
        /// private handlers.
        /// </summary>
        public ICommand AddGrid
        {
            get
            {
                return new RDelegateCommand(() =>
                    AddGridNewRow());
            }
        }

        public ICommand DelGrid
        {
            get
            {
                return new RDelegateCommand(() =>
                    DelGridRow());
            }
        }

        public ICommand SaveThis
        {
            get
            {
                return new RDelegateCommand(() =>
                    SaveThisCurr());
            }
        }

        public ICommand DelThis
        {
            get
            {
                return new RDelegateCommand(() =>
                    DelThisCurr());
            }
        }
    }
}
