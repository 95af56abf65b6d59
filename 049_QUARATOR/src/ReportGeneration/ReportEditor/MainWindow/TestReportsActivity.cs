/*
 * Runs each report named in a list one at a time under a progress window and writes every outcome
 * into the ERROR column of a summary collection. The activity passes its list and summary
 * collection into the model, and the model's onStarting begins a chain. TestNextReport takes the
 * first name, loads that report and asks it to fill a new collection. The CollectionFilled handler
 * records the result and calls TestNextReport again. When the list is empty, a totals message is
 * shown and the activity terminates. Skip and closing the window both act on the collection
 * currently being filled and on the shared list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Windows;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ReportGeneration.ReportEditor.MainWindow
  {
  /// <summary>
  /// Класс тестирования всех о тчетов
  /// </summary>
  public class RTestReportsActivity : RProgressBarActivity
    {
    private List<String> _testList;
    /// <summary>
    /// Summary collection whose rows receive the ERROR text; it is handed unchanged to the model.
    /// </summary>
    private CYDALIXCollection _sqlCollection;
    /// <summary>
    /// Конструктор
    /// </summary>
    public RTestReportsActivity(
                                    IScriptState ss,
                                        List<String> testList,
                                        CYDALIXCollection baseReportCollection
                                      ) : base(ss)
      {
      _testList = testList;
      _sqlCollection = baseReportCollection;
      }
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
      {
      // The model gets the same list instance, so the names the model removes also disappear from
      // the caller's list.
      return new RTestReportsModel(this, _testList, _sqlCollection);
      }

    protected override QUARATOR.View.Core.IView OnGetView()
      {
      return new TestTeportsWindow();
      }
    }



  /// <summary>
  /// Модель тестирования всех о тчетов
  /// </summary>
  public class RTestReportsModel : RProgressBarModel
    {
    /// <summary>
    /// Queue of short names still to test; it shrinks by one each time TestNextReport runs.
    /// </summary>
    private readonly List<string> _testList;
    int _errorCount;
    /// <summary>
    /// Increments only in the fill handler, so a report that throws while loading counts as an
    /// error but not as tested.
    /// </summary>
    int _testedCount;
    int _skippedCount;
    private readonly CYDALIXCollection _reportCollection;
    /// <summary>
    /// Collection for the report under test; it is replaced for every report and stopped by Skip
    /// and OnClose.
    /// </summary>
    private CYDALIXCollection _testedReportCollection;
    private ICommand _skipCommand;

    public ICommand SkipCommand
      {
      get { return _skipCommand ?? (_skipCommand = new RDelegateCommand(X => Skip(X), X => CanSkip(X))); }
      }

    private bool CanSkip(object X)
      {
      return true;
      }
    /// <summary>
    /// Set by Skip and cleared by the next fill handler, which then records the report as skipped
    /// instead of reading its exception.
    /// </summary>
    bool _skip;
    private void Skip(object X)
      {
      // The flag is set before stopping, so the fill handler treats the interrupted report as
      // skipped rather than failed.
      _skip = true;
      _testedReportCollection.AsyncStop();
      }
    private string _text3;
    public string Text3
      {
      get { return _text3; }
      set
        {
        _text3 = value;
        RaisePropertyChanged(()=>Text3);
        }
      }
    public RTestReportsModel(IActivity activity, List<string> testList, CYDALIXCollection baseReportCollection)
        :base(activity)
      {
      _testList = testList;
      // MaxValue is the size of the list at construction, so the final message reports the number
      // queued, not _testedCount.
      MaxValue = _testList.Count;
      _reportCollection = baseReportCollection;

      }
    public override void onStarting()
      {
      TestNextReport();
      }
    private void TestNextReport()
      {
      if (_testList.Count > 0)
        {
        string shortName = _testList.First();
        try
          {
          Text1 = "Проверяется отчет " + shortName;
          // These counts are from before the current report, because they only change in the fill
          // handler or on load failure.
          Text2 = String.Format("Проверенно {0} из них с ошибками {1}",_testedCount,_errorCount);
          Text3 = String.Format("Пропущенно {0}", _skippedCount);
          // Progress advances before loading, so a report that fails to load still moves the bar.
          Progress++;
          lock (_testList)
            {
            _testList.Remove(shortName);
            }
          CydaLixReport report = CydaLixReport.GetReport(shortName);
          _testedReportCollection = new CYDALIXCollection(report);
          _testedReportCollection.CollectionFilled += TestedReportCollectionCollectionFilled;
          // When this returns false, no fill runs. The collection gets an empty-query message and
          // the handler is called directly to keep the chain going.
          if(!report.UpdateSqlColumnCollection(true, true, _testedReportCollection, true))
            {
            _testedReportCollection.setExp("Пустой SQL запрос");
            TestedReportCollectionCollectionFilled(_testedReportCollection, EventArgs.Empty);
            }
          }
        catch(Exception ex)
          {
          // A load failure is counted and written to the summary, and the next report is tried by
          // a direct recursive call.
          _errorCount++;
          setError("Ошибка получения  отчета "+ex.Message, shortName);
          TestNextReport();
          }
        }
      else
        {
        // The placeholders are in the order 1, 0, 2. With MaxValue 10 and 2 errors this shows
        // "Всего проверено отчетов 10", a line break, then "Из них с ошибками 2".
        ShowMessageWindow(String.Format("Всего проверено отчетов {1} {0} Из них с ошибками {2}",Environment.NewLine, MaxValue,_errorCount),"Результат");
        Activity.Terminate();
        }

      }
    /// <summary>
    /// Обработчик результата тестирования очередного отчета
    /// </summary>
    private void TestedReportCollectionCollectionFilled(object sender, EventArgs e)
      {
      _testedCount++;
      // Detaching here, before TestNextReport attaches to a new collection, stops the finished
      // collection from calling back again.
      _testedReportCollection.CollectionFilled -= TestedReportCollectionCollectionFilled;
      // Stays empty on success, so the ERROR cell of a passing report is overwritten with an empty
      // string.
      string test = string.Empty;  
      if (_skip)
        {
        test = "пропущен";
        _skippedCount++;
        _skip = false;
        }
      else if (_testedReportCollection.FillException != null)
        {
        // Truncates to at most 1999 characters: a 2500-character message keeps its first 1999, and
        // a 300-character one is kept whole.
        test = _testedReportCollection.FillException.Message.Substring(0,
                                                        Math.Min(_testedReportCollection.FillException.Message.Length,
                                                                 1999));
        _errorCount++;
        }
      setError(test, ((IReportReference)_testedReportCollection.Report).ShortName);
      TestNextReport();
      }
    /// <summary>
    /// Занесение информации об ошибке в сводную таблицу
    /// </summary>
    /// <param name="message">Сообщение с ошибкой</param>
    /// <param name="shortName">Имя отчета</param>
    private void setError(string message, string shortName)
      {
      try
        {
        // Linear scan matching R04RNSM by string. Only the first matching row is updated, and
        // nothing is written when no row matches.
        foreach (CYDALIXDataRowWrapper row in _reportCollection)
          {
          var id = row.GetSubItem("R04RNSM");
          if (id != null && id.ToString() == shortName)
            {
            row.SetSubItem("ERROR", message);
            break;
            }
          }
        }
      catch(Exception ex)
        {
        // The error is shown rather than rethrown, so the caller's chain of tests goes on.
        ShowMessageWindow( ex);
        }
      }
    /// <summary>
    /// Обработчик закрытия окна
    /// </summary>
    protected override void OnClose()
      {
      // With the list emptied, the next TestNextReport call takes the ending branch.
      _testList.Clear();
      if(_testedReportCollection != null)
        _testedReportCollection.Stop();
      base.OnClose();
      }
    }
  }
