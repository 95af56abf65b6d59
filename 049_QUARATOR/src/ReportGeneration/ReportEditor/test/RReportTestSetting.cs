/*
 * Holds report test options as one integer of RRunReportTestFlag bits, saved through the Flag
 * property. Each boolean property reads or writes a single bit through BitUtility and raises
 * change notification only for itself. CheskOnlyDefaultForm is stored inverted, as the
 * CheskAllForm bit.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ReportGeneration.ReportEditor.TestReport;

namespace QUARATOR.ReportGeneration.ReportEditor.test
  {
  /// <summary>
  /// Настройки параметров теста отчетов
  /// </summary>
  public class RReportTestSetting : ObservableObject
    {
    /// <summary>
    /// The only stored state; every boolean below is derived from it.
    /// </summary>
    private int _flag;
        [RSavedProperty("", "Flag")]
    public RRunReportTestFlag Flag
      {
      get { return (RRunReportTestFlag)_flag; }
      // Raises no notification, so assigning Flag as a whole does not notify the boolean
      // properties that depend on it.
      set { _flag = (int)value;}
      }

    public bool CheskMainSql
      {
      get { return BitUtility.BitGet(Flag, RRunReportTestFlag.CheskMainSql); }
      set
        {
        // SetFlag returns the flag with this bit set when value is true and cleared when it is
        // false; the rest of the bits are unchanged.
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
      // Inverted: when the CheskAllForm bit is clear this returns true, and setting it to true
      // clears that bit.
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
    }
  }
