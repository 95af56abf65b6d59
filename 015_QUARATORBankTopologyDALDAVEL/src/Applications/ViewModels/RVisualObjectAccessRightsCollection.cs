/*
 * Declares a service adapter whose attribute-mapped properties send an object ID and type ID to
 * the service and receive a name and type name back. It also declares a view model that loads the
 * potential access rights of one object and wraps them for display. The view model's constructor
 * builds the rights collection, attaches a loading adapter filtered by object, type and user
 * status, and calls Load at once. The ObservableCollection getter later builds the visual wrappers
 * lazily, handing each one the shared command, the role and owner dictionaries, and the optional
 * direct-right command. Checkbox classes with change notification for users and user roles follow.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Business.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Данный RExecServiceAdapter() возвращает имена для идентификатора объекта (параметр ID) и типа объекта (параметр TypeID)
    /// </summary>
    [RServiceName("REGSUBJ.GetAccRightObjectName", AutoAddErrorParam = false)]
    public class RGetAccessRightObjectNameAdapter : RExecServiceAdapter
    {
        #region constructor

        /// <summary>
        /// Stores the two input IDs and starts both outputs as empty strings, so Name and TypeName
        /// are never null before the service writes them.
        /// </summary>
        public RGetAccessRightObjectNameAdapter(decimal id, decimal typeId)
            : base()
        {
            m_ID = id;
            m_TypeID = typeId;
            m_Name = string.Empty;
            m_TypeName = string.Empty;
        }

        #endregion

        #region parameters

        private decimal m_ID;
        /// <summary>
        /// Input parameters go to the service under the names given in the attribute; Name and
        /// TypeName below are marked Output, so their values come back from the call.
        /// </summary>
        [RServiceProperty("p_nID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        private decimal m_TypeID;
        [RServiceProperty("p_nTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }

        private string m_Name;
        [RServiceProperty("p_nName", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 5000)]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private string m_TypeName;
        [RServiceProperty("p_nTypeName", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 5000)]
        public string TypeName
        {
            get { return m_TypeName; }
            set { m_TypeName = value; }
        }

        #endregion

    }

    /// <summary>
    /// Класс представления коллекции потенциальных прав с возможностью редактирования
    /// </summary>
    public class RVisualObjectAccessRightsCollection
        : ObservableObject
    {
        private decimal m_ObjectID;
        private decimal m_ObjectTypeID;
        private ICommand m_CheckUncheckCommand;

        private RPotentialUserAccessRightsCollection m_Collection;
        private ObservableCollection<RVisualPotentialAccessRight> m_ObservableCollection;
        /// <summary>
        /// Each wrapper receives this same dictionary instance, not a copy, so a change made
        /// through any wrapper is visible to all of them.
        /// </summary>
        private Dictionary<RUserRole, bool> m_RolesDictionary;
        private decimal m_UserStatusID;
        private Dictionary<decimal, List<decimal>> m_RolesOwnersDictionary;
        private ICommand m_CheckUncheckDirectAccessRightCommand;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objectID">ИД объекта</param>
        /// <param name="objectTypeID">ИД типа объекта</param>
        /// <param name="checkuncheckCommand">команда, выполняемая при установке/снятии отметки</param>
        /// <param name="dict">словарь групп пользователей и признаков отметки</param>
        /// <param name="userStatusID">идентификатор статуса пользователей в программе, которых необходимо отобразить
        /// если не указано(все статусы), то 0</param>
        /// <param name="rolesOwnersDictionary">словарь ИД прав и список ИД групп пользователей, имеющих соответствующее право, включая
        /// ИД групп пользователей, которые наследуют права вышестоящих групп пользователей(если не указано, то не нужно отображать 
        /// информацию пользователей, входящих в состав группы пользователей)</param>
        /// <param name="checkUncheckDirectAccessRightCommand">команда, выполняемая при установке/снятии отметки "Установлено явно"(если не указано, 
        /// то данный элемент не надо отображать)</param>
        public RVisualObjectAccessRightsCollection(decimal objectID, decimal objectTypeID, ICommand checkuncheckCommand, Dictionary<RUserRole, bool> dict, decimal userStatusID, Dictionary<decimal, List<decimal>> rolesOwnersDictionary = null
            , System.Windows.Input.ICommand checkUncheckDirectAccessRightCommand = null)
        {
            m_ObjectID = objectID;
            m_ObjectTypeID = objectTypeID;
            m_UserStatusID = userStatusID;
            m_CheckUncheckCommand = checkuncheckCommand;
            // The type ID comes first and the object ID second here, while the adapter on the next
            // line takes the object ID first; keep this order when changing either call.
            m_Collection = new RPotentialUserAccessRightsCollection(m_ObjectTypeID, m_ObjectID, decimal.Zero);
            var adapter = new RGetUserAccessRightsForObjectAdapter(m_ObjectID, m_ObjectTypeID, m_UserStatusID);
            // The adapter must be attached before Load, because the loaded rows come from it.
            // Loading runs in the constructor, so data is fetched even if ObservableCollection is
            // never read.
            m_Collection.Adapter = adapter;
            m_Collection.Load();
            m_RolesDictionary = dict;
            m_RolesOwnersDictionary = rolesOwnersDictionary;
            m_CheckUncheckDirectAccessRightCommand = checkUncheckDirectAccessRightCommand;
        }

        public ObservableCollection<RVisualPotentialAccessRight> ObservableCollection
        {
            get
            {
                // The wrappers are built only on the first read and the cached collection is
                // returned afterwards, so rows loaded or dictionaries replaced later are not
                // reflected.
                if (m_ObservableCollection == null)
                {
                    m_ObservableCollection = new ObservableCollection<RVisualPotentialAccessRight>();
                    if (m_Collection != null)
                    {
                        foreach (RPotentialUserAccessRight item in m_Collection)
                        {
                            // The item is a class, because assigning a member of a foreach
                            // variable would not compile for a struct, so the New flag also stays
                            // set on the items held by m_Collection.
                            item.New = true;
                            // The command is read through the property when each wrapper is
                            // created; assigning a new CheckUncheckCommand later does not reach
                            // wrappers that already exist.
                            m_ObservableCollection.Add(new RVisualPotentialAccessRight(item, CheckUncheckCommand, m_RolesDictionary
                                , m_RolesOwnersDictionary, m_CheckUncheckDirectAccessRightCommand));
                        }
                    }
                }

                return m_ObservableCollection;
            }
        }

        public ICommand CheckUncheckCommand
        {
            get { return m_CheckUncheckCommand; }
            // The setter raises change notification so that bindings to this property pick up the
            // new command.
            set
            {
                m_CheckUncheckCommand = value;
                NotifyPropertyChanged(() => CheckUncheckCommand);
            }
        }
    }


    /// <summary>
    /// Base class for checkable list items: each setter stores its value and raises change
    /// notification, even when the new value equals the old one.
    /// </summary>
    public class RSimpleBaseWithCheckBox : ObservableObject
    {
        #region Свойства


        private decimal m_nID;
        public decimal ID
        {
            get { return m_nID; }
            set
            {
                m_nID = value;
                NotifyPropertyChanged(() => ID);
            }
        }

        private decimal m_nTypeID;
        public decimal TypeID
        {
            get { return m_nTypeID; }
            set
            {
                m_nTypeID = value;
                NotifyPropertyChanged(() => TypeID);
            }
        }

        private string m_sName;
        public string Name
        {
            get { return m_sName; }
            set
            {
                m_sName = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; NotifyPropertyChanged(() => IsChecked); }
        }
        #endregion Свойства

    }

    /// <summary>
    /// Adds no members and differs from the base class only in type, like the role class below.
    /// </summary>
    public class RSimpleUserWithCheckBox : RSimpleBaseWithCheckBox
    {
    }

    public class RSimpleUserRoleWithCheckBox : RSimpleBaseWithCheckBox
    {
    }

}
