/*
 * Editable view model that repeats the flag-backed test options and also runs an RReportTest for
 * each selected report in turn. The constructor turns the R04RTCD code of each selected row into a
 * short name and queues it in _selectedReports, which is exposed as ReportsList. The OK command
 * starts RunNextTest on a new thread. RunNextTest counts the result of the previous test, starts
 * the next one and relies on its TestEnded event to be called again. When the queue is empty,
 * Text1 shows the total.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ReportGeneration.ReportEditor.TestReport;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration.ReportEditor.test
  {
  /// <summary>
  /// Класс настроек параметров теста отчетов
  /// </summary>
  public class RReportTestsSettingModel : RBaseEditableViewModel
    {
    /// <summary>
    /// Same bit layout as RReportTestSetting: one integer, with each boolean mapped to one
    /// RRunReportTestFlag bit.
    /// </summary>
    private int _flag;
        [RSavedProperty("", "Flag")]
    public RRunReportTestFlag Flag
      {
      get { return (RRunReportTestFlag)_flag; }
      set { _flag = (int)value;}
      }

    public bool CheskMainSql
      {
      get { return BitUtility.BitGet(Flag,RRunReportTestFlag.CheskMainSql); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskMainSql, value);
        RaisePropertyChanged(() => CheskMainSql);
        }
      }
    public bool CheskParamSql
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskParamSql); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskParamSql, value);
        RaisePropertyChanged(() => CheskParamSql);
        }
      }

    public bool CheskOnlyDefaultForm
      {
      // Inverted: true when the CheskAllForm bit is clear.
      get { return !BitUtility.BitGet(Flag, RRunReportTestFlag.CheskAllForm); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskAllForm, !value);
        RaisePropertyChanged(() => CheskOnlyDefaultForm);
        }
      }
    public bool CheskFormExist
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskFormExist); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskFormExist, value);
        RaisePropertyChanged(() => CheskFormExist);
        }
      }
    public bool CheskXamlForm
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskXamlForm); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskXamlForm, value);
        RaisePropertyChanged(() => CheskXamlForm);
        }
      }

    public bool CheskCrystalForm
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskCrystalForm); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskCrystalForm, value);
        RaisePropertyChanged(() => CheskCrystalForm);
        }
      }

    public bool CheskGuptaForm
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskGuptaForm); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskGuptaForm, value);
        RaisePropertyChanged(() => CheskGuptaForm);
        }
      }

    public bool CheskTransitions
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskTransitions); }
      set
        {
        Flag = BitUtility.SetFlag(Flag, RRunReportTestFlag.CheskTransitions, value);
        RaisePropertyChanged(() => CheskTransitions);
        }
      }
    /// <summary>
    /// Null until the first RunNextTest call, which is how that first call knows there is no
    /// earlier result to count.
    /// </summary>
    private RReportTest _currentReportTest;
    int _errorCount;
    int _testedCount;
    int _skippedCount;
    public RReportTest CurrentReportTest
      {
      get
        {
        return _currentReportTest;
        }
      set
        {
        _currentReportTest = value;
        RaisePropertyChanged(()=>CurrentReportTest);
        }
      }
    /// <summary>
    /// Set once to the number of selected rows, duplicates included.
    /// </summary>
    public int TestCount
      {
      get; set;
      }


    private ICommand _skipCommand;

    public ICommand SkipCommand
      {
      get { return _skipCommand?? (_skipCommand = new RDelegateCommand(X => Skip(X), X => CanSkip(X))); }
      }

    private bool CanSkip(object X)
      {
      return true;
      }
    bool _skip;
    private void Skip(object X)
      {
      _skip = true;
      }
    private string _text1;
    public string Text1
      {
      get { return _text1; }
      set { _text1 = value;
        RaisePropertyChanged(()=>Text1);
      }
      }
    private string _text2;
    public string Text2
      {
      get { return _text2; }
      set
        {
        _text2 = value;
        RaisePropertyChanged(()=>Text2);
        }
      }

    /// <summary>
    /// Counts tests started; it rises only after run() has returned.
    /// </summary>
    private int _testExec;
    public int TestExec
      {
      get
        {
        return _testExec;
        }
      set { _testExec = value;
        RaisePropertyChanged(()=>TestExec);
      }
      }
    /// <summary>
    /// Конструктор для задания списка отчетов, входящих в тест
    /// </summary>
    /// <param name="a">Активность класса</param>
    /// <param name="selectedReports">Список отчетов</param>
    public RReportTestsSettingModel(IActivity a, IList selectedReports) : base(a)
      {
      TestCount = selectedReports.Count;
      foreach (object item in selectedReports)
        {
        // Convert.ToDecimal gives 0 for null and throws on a non-numeric value, which aborts
        // construction.
        Decimal rtcod = Convert.ToDecimal(item.GetSubItem("R04RTCD"));
        string shortName = RReportsList.GetShortName(rtcod);
        // Duplicate short names are kept, so the same report is tested once for each time it
        // appears.
        _selectedReports.Add(shortName);
        }
      }
    /// <summary>
    /// Метод запускает следующий тест отчета в очереди
    /// </summary>
    public void RunNextTest()
      {
      if(CurrentReportTest != null)
        {
        _testedCount++;
        // A finished test whose Ok is false counts as both tested and failed.
        if(!CurrentReportTest.Ok)
          {
          _errorCount++;
          }
        }
      if(_selectedReports.Count > 0)
        {
        string shortName = _selectedReports[0];
        
        CurrentReportTest = new RReportTest(shortName, Flag);
        // The handler is attached before run(), so a test that ends synchronously still reaches
        // it.
        CurrentReportTest.TestEnded += CurrentReportTest_TestEnded;
        // Remove drops the first equal entry, which is the one just read at index 0.
        _selectedReports.Remove(shortName);
        // If run raises TestEnded before it returns, RunNextTest recurses from here, and the
        // counter and text updates below run only after the nested calls unwind.
        CurrentReportTest.run();
        
        TestExec++;
        Text1 = "Проверяется отчет " + shortName;
        System.Threading.Thread.Sleep(5);
        // Shows the counts from before the current test, because they are updated only when the
        // next call begins.
        Text2 = String.Format("Проверенно {0} из них с ошибками {1}", _testedCount, _errorCount);
        }
      else
        {
        // The count is appended directly with no separator: after 3 tests this reads "Проверено
        // отчетов3".
        Text1 = "Проверено отчетов"+TestExec;
        }
      }
    /// <summary>
    /// Отправка данных по окончанию тестирования отчета
    /// </summary>
    /// <param name="sender">Отправитель</param>
    /// <param name="e">Параметры события</param>
    private void CurrentReportTest_TestEnded(object sender, EventArgs e)
      {
        // Detached first, so this finished test cannot start another RunNextTest if the event
        // fires again.
        CurrentReportTest.TestEnded -= CurrentReportTest_TestEnded;
        RunNextTest();
      }

    private ObservableCollection<String> _selectedReports = new ObservableCollection<string>();

    public ObservableCollection<String> ReportsList { get { return _selectedReports; } }
    protected override void OnOkCommand ()
      {
      base.OnOkCommand ();
      // Only the first test starts on this thread; later ones run on whatever thread raises
      // TestEnded.
      th = new System.Threading.Thread(RunNextTest);
      th.Start();
      }
    System.Threading.Thread th;
    }
  }
