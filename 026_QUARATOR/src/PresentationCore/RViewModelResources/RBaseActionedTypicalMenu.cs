/*
 * Lazily supplies the typical menu object behind the editable menu tree, and exposes its MNMD
 * value and its membership in four systems as properties that are all read and written through
 * Menu. Menu builds the RTypicalMenu from m_MenuID and m_MenuTypeID on first access unless m_Menu
 * was already assigned, as RActionedSimpleTransitionMenu's constructor does. Both identifiers must
 * therefore be set before anything reads Menu. Each system flag is one letter kept in the
 * SystemsCodes string.
 */
using System;
using System.Windows.Input;
using QUARATOR.AbstractInterfaces;
using QUARATOR.BusinessFacade;
using QUARATOR.BusinessFacade.Resultant;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Core;
using RCommon = QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.DataAccess.ORM;

namespace QUARATOR.PresentationCore.RViewModelResources
{
    /// <summary>
    /// Базовый класс дерева меню с интегрированной возможностью редактирования контрола с заранее определенным типом меню.
    /// </summary>
    public class RBaseActionedTypicalMenu : RObjectEditableVisualViewModelTree<RTypicalMenuItem, RTypicalMenu, RActionedMenuItem>
    {
        #region Properties
        /// <summary>
        /// Menu type identifier that is passed to the RTypicalMenu constructor when Menu builds the
        /// object lazily; only the three-argument constructor sets it, otherwise it stays 0.
        /// </summary>
        protected long m_MenuTypeID;
        /// <summary>
        /// Объект меню(основной класс).
        /// </summary>
          public override RTypicalMenu Menu
        {
            get
            {
                if (m_Menu == null)
                {
                    m_Menu = new RTypicalMenu(m_MenuID,m_MenuTypeID);
                    // Only an ID of exactly -1 marks the object as new here, unlike the base
                    // getter, which does so for any ID of 0 or less; an ID of 0 builds a menu that
                    // is not flagged New.
                    if (m_MenuID == -1)
                    {
                        m_Menu.New = true;
                    }
                    // The Items getter is evaluated and its result discarded, so only what that
                    // getter does on first access has any effect here.
                    var coll = m_Menu.Items;
                }
                return m_Menu;
            }
            set
            {
                m_Menu = value;
            }
        }

        /// <summary>
        /// Меню системного назначения.
        /// </summary>
        public decimal MNMD
        {
            get
            {
                // Reading or writing MNMD goes through Menu, so it builds the menu object if it
                // does not exist yet.
                return Menu.MNMD;
            }
            set
            {
                Menu.MNMD = value;
            }
        }
        /// <summary>
        /// Меню в системе ритейла
        /// </summary>
        public Boolean IsRetailSystemMenu
        {
            get
            {
                // Membership is a letter test on SystemsCodes; for example, with "RS" this
                // property and IsSCSSystemMenu are true and the other two are false.
                return Menu.SystemsCodes.Contains("R");
            }
            set
            {
                if (value)
                {
                    // The letter is appended only when it is absent, so setting true twice leaves
                    // a single R, and "S" becomes "SR".
                    if (!(Menu.SystemsCodes.Contains("R")))
                    { Menu.SystemsCodes += "R"; }
                }
                else
                {
                    // Clearing removes every R in the string, so "RSR" becomes "S".
                    Menu.SystemsCodes = Menu.SystemsCodes.Replace("R", "");
                }
            }
        }
        /// <summary>
        /// Меню в системе ССС
        /// </summary>
        public Boolean IsSCSSystemMenu
        {
            get
            {
                return Menu.SystemsCodes.Contains("S");
            }
            set
            {
                if (value)
                {
                    if (!(Menu.SystemsCodes.Contains("S")))
                    { Menu.SystemsCodes += "S"; }
                }
                else
                {
                    Menu.SystemsCodes = Menu.SystemsCodes.Replace("S", "");
                }
            }
        }

        /// <summary>
        /// Меню в системе ACБС
        /// </summary>
        public Boolean IsABSSystemMenu
        {
            get
            {
                return Menu.SystemsCodes.Contains("A");
            }
            set
            {
                if (value)
                {
                    if (!(Menu.SystemsCodes.Contains("A")))
                    { Menu.SystemsCodes += "A"; }
                }
                else
                {
                    Menu.SystemsCodes = Menu.SystemsCodes.Replace("A", "");
                }
            }
        }
        /// <summary>
        /// Меню в системе ПС
        /// </summary>
        public Boolean IsPaymentSystemsSystemMenu
        {
            get
            {
                // The same rules as the other three flags apply to M: append it only if it is
                // missing, and remove every occurrence when cleared.
                return Menu.SystemsCodes.Contains("M");
            }
            set
            {
                if (value)
                {
                    if (!(Menu.SystemsCodes.Contains("M")))
                    { Menu.SystemsCodes += "M"; }
                }
                else
                {
                    Menu.SystemsCodes = Menu.SystemsCodes.Replace("M", "");
                }
            }
        }
        #endregion Properties
        #region Fields
        #endregion Fields
        #region Constructors
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RBaseActionedTypicalMenu()
            : base()
        {
        }
        /// <summary>
        /// Конструктор контрола с определенным идентификатором меню и командой интерфейса.
        /// </summary>
        public RBaseActionedTypicalMenu(decimal MenuID, ICommand command)
            : this()
        {
            m_MenuID = MenuID;
            m_ActionCommand = command;
            // At this point m_MenuType still holds what the base constructors left, so a zero type
            // becomes 1; RActionedSimpleTransitionMenu overwrites it afterwards when it is given
            // an explicit value.
            m_MenuType = m_MenuType != 0 ? m_MenuType : 1;
        }
        /// <summary>
        /// Конструктор контрола с определенным выбранной темой, идентификатором меню и командой интерфейса.
        /// </summary>
        public RBaseActionedTypicalMenu(decimal MenuID, ICommand command, long menuTypeID)
            : this(MenuID, command)
        {
            // This is set after the chained constructor but before Menu is first read, so the
            // lazily built menu receives this type identifier.
            m_MenuTypeID = menuTypeID;
        }

        #endregion Constructors
        #region Methods

        #endregion Method
    }
}
