/*
 * Converts a single operation-phase value, with the converter parameter choosing the output.
 * "STATE_NAME", compared case-insensitively, casts an integer to BankPhaseState and returns a
 * Russian label. "PHASE_NAME", compared case-sensitively, looks up the typical phase by ID and
 * returns its name. A null value or any other parameter returns null, and ConvertBack returns
 * null.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
namespace QUARATOR.View.Converter
{
    public class OperationPhaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = string.Empty;
            }
            if (value == null)
            {
                type = string.Empty;
            }
            if (String.Compare(type, "STATE_NAME", true) == 0)
            {
                if (value != null && value != DBNull.Value)
                {
                    try
                    {
                        // The integer is cast straight to the enum. A number with no matching
                        // member converts without error and falls through the switch, leaving the
                        // result null.
                        BankPhaseState state = (BankPhaseState)System.Convert.ToInt32(value);
                        switch (state)
                        {
                            case BankPhaseState.Deleted:
                                result = "Удален";
                                break;
                            case BankPhaseState.InRollback:
                                result = "Откат";
                                break;
                            case BankPhaseState.Ready:
                                result = "Подготовлен";
                                break;
                            case BankPhaseState.Executes:
                                result = "Работает";
                                break;
                            case BankPhaseState.Error:
                                result = "Ошибка";
                                break;
                            case BankPhaseState.Finished:
                                result = "Завершен";
                                break;
                            case BankPhaseState.Break:
                                result = "Прерван";
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                }
            }
            else if (type == "PHASE_NAME")
            {
                // An ID of 0, from DBNull or a zero value, skips the lookup and leaves the result
                // null.
                long phaseID = 0;
                if (value != null && value != DBNull.Value)
                {
                    phaseID = System.Convert.ToInt64(value);
                }
                if (phaseID != 0)
                {
                    RTypicalPhase phase = RTypicalPhase.GetTypicalPhase(phaseID);
                    // The try covers reading Name from the returned phase, so an exception there
                    // shows its message as the name.
                    try
                    {
                        result = phase.Name;
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                }

            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }
    }
}
