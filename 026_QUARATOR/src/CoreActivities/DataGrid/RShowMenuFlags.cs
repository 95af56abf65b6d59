/*
 * Combinable bit flags choosing which menus to show, each with a display string; None, zero, means
 * no menu is shown.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CoreActivities.DataGrid
{
  [Flags]
  public enum RShowMenuFlags
  {
    [DisplayString("Не показывать меню")]
    None = 0,
    [DisplayString("Показывать меню конструктора")]
    ShowConstructor = 0x01,
    [DisplayString("Показывать меню выделенных объектов")]
    ShowSelectedObjectsMenu = 0x02,
    [DisplayString("Показывать меню отчтета")]
    ShowReportMenu = 0x04
  }
}
