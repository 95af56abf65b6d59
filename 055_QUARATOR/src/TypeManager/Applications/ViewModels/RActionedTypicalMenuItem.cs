/*
 * Pairs a typical menu with the command that runs its transition, and exposes four boolean flags
 * for binding, such as check boxes. Each flag mirrors whether one letter ("R", "S", "A" or "M")
 * occurs in the menu's SystemsCodes string. All four read and write that one shared string, so the
 * letters appear in the order the flags were switched on.
 */
using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Описывает элемент перехода  шаблонного меню с обработчиком события выполнения перехода
    /// </summary>
    public class RActionedTypicalMenuItem : ObservableObject
    {
        /// <summary>
        /// ItemCommandParameter is not set here and stays null until assigned.
        /// </summary>
        public RActionedTypicalMenuItem(RTypicalMenu tmu, ICommand command)
        {
            ItemCommand = command;
            Menu = tmu;
        }

        /// <summary>
        /// Обработчик команды выполнения перехода
        /// </summary>
        public ICommand ItemCommand { get; set; }

        /// <summary>
        /// Параметр обработчика команды выполнения перехода
        /// </summary>
        public object ItemCommandParameter { get; set; }

        /// <summary>
        /// Меню выбираемое при выполнении перехода
        /// </summary>
        public RTypicalMenu Menu { get; set; }


        /// <summary>
        /// Example: with SystemsCodes "SA", setting this to true gives "SAR". Setting it to true
        /// again leaves "SAR", and setting it to false gives "SA" again.
        /// </summary>
        public bool IsRetailSystemMenu
        {
            get { return Menu.SystemsCodes.Contains("R");  }
            set
            {
                if (value)
                {
                    if (!Menu.SystemsCodes.Contains("R"))
                        Menu.SystemsCodes += "R";
                    // The early return keeps the removal below from running when the flag is
                    // switched on.
                    return;
                }
                // Replace removes every occurrence of the letter, so a string holding it twice is
                // cleared in one step.
                Menu.SystemsCodes = Menu.SystemsCodes.Replace("R", "");
            }

        }

        public bool IsSCSSystemMenu
        {
            get { return Menu.SystemsCodes.Contains("S"); }

            set
            {
                if (value)
                {
                    if (!Menu.SystemsCodes.Contains("S"))
                        Menu.SystemsCodes += "S";
                    return;
                }
                Menu.SystemsCodes = Menu.SystemsCodes.Replace("S", "");
            }
        }

        public bool IsABSSystemMenu
        {
            get { return Menu.SystemsCodes.Contains("A"); }

            set 
            {
                if(value)
                {
                    if(!Menu.SystemsCodes.Contains("A"))
                        Menu.SystemsCodes += "A";
                    return;
                }
                Menu.SystemsCodes = Menu.SystemsCodes.Replace("A", "");
            }
        }

        public bool IsPaymentSystemsSystemMenu
        {
            get { return Menu.SystemsCodes.Contains("M"); }

            set 
            {
                if (value)
                {
                    if (!Menu.SystemsCodes.Contains("M"))
                        Menu.SystemsCodes += "M";
                    return;
                }
                Menu.SystemsCodes = Menu.SystemsCodes.Replace("M", "");
            }
        }
    }
}
