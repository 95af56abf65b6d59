/*
 * Supplies a WPF multi-binding with the storing places to choose from: users, workstations or
 * sub-departments, picked by the recipient type in the first bound value. Each kind of list is
 * loaded once per converter instance through an adapter built from the department, branch,
 * treasure ids and treasure state, then kept in a field. Later calls reuse that list even if those
 * filter values change, and only narrow it by the current department. User and workstation lists
 * get a placeholder with ID -1 at the front, built from the NotSet subclasses below so it can sit
 * in the same typed collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using System.Windows.Data;
using QUARATOR.Common;
using QUARATOR.Business.Financial.Services;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    /// <summary>
    /// Пользователь не задан
    /// </summary>
    internal class RUserNotSet : RUser
    {
        public RUserNotSet(decimal Id, string name, RUserType userType, string sBankCode)
            : base(Id, name, userType, sBankCode)
        {
        }
        /// <summary>
        /// Overridden with an empty body, so a VirtLoad call on the placeholder reads nothing
        /// through the provider.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

        }
    }
    /// <summary>
    /// Рабочее место не задано
    /// </summary>
    internal class RWorkstationNotSet : RWorkstation
    {
        public RWorkstationNotSet(decimal pId, string pName)
            : base(pId)
        {
            // The base constructor takes only the id, so the name is set here;
            // RStoringPlacesMemberConverter shows just this name for the placeholder.
            WorkPlaceName = pName;
        }
        protected override void VirtLoad(IRSaveProvider pConnection)
        {

        }
    }
    /// <summary>
    /// Класс получения кэшированных данных о местах хранения.
    /// </summary>
    internal class RStoringPlacesConverter : IMultiValueConverter
    {
        /// <summary>
        /// Cache fields stay null until the first request for their kind of place, and are then
        /// never rebuilt for the life of the converter.
        /// </summary>
        private RUsers p_users;
        private WorkstationGroupedByBankIdCollection p_Workstations;
        private RSubDepartmentsRegister p_SubDepartment;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? fixedId;
            decimal? branchDirect;
            decimal? departmentId;
            List<decimal> treasureIds;
            decimal? treasureStateId;
            // The count makes values 5 and 6 optional, but indexing values[4] below means the
            // binding must supply at least five values.
            int valueCount = values.Count();
            // Only values 0, 3 and 4 are checked for UnsetValue; for values 1 and 2 an unset value
            // simply becomes null through the as-casts.
            if (((values[0] != System.Windows.DependencyProperty.UnsetValue)) && (((values[3] != System.Windows.DependencyProperty.UnsetValue)) && ((values[4] != System.Windows.DependencyProperty.UnsetValue))))
            {
                // The recipient arrives as a boxed int and is compared with the enum cast to int,
                // so a value of another numeric type becomes null and matches no branch.
                int? CurrentRecipient = values[0] as int?;
                decimal? CurrentDepartment = values[1] as decimal?;
                fixedId = values[2] as decimal?;
                branchDirect = values[3] as decimal?;
                departmentId = values[4] as decimal?;
                treasureIds = (valueCount > 5 ? values[5] : null) as List<decimal>;
                treasureStateId = (valueCount > 6 ? values[6] : null) as decimal?;
                // The loaded user list is cached in the field and reused on later calls; the
                // fixed-id branch builds its own single-user list and leaves the cache untouched.
                if (CurrentRecipient.Equals((int)RTreasuresStoringPlaceType.User)) //Пользователь
                {
                    if (fixedId.HasValue)
                    {
                        RUsers fixedUsers = new RUsers();
                        fixedUsers.Add(RUser.GetUser(fixedId.Value));
                        return fixedUsers;
                    }
                    else if (p_users == null)
                    {
                        //Формируем пользователей кассового подразделения
                        p_users = new RUsers();
                        p_users.Adapter = new RUsersCollectionAdater(departmentId, branchDirect, treasureIds, treasureStateId);
                        p_users.Load();
                        //Добавляем пользователя <Не задано>
                        IUser unsetUser = new RUserNotSet(-1, "<Не задано>", RUserType.Unassigned, null);
                        p_users.Insert(0, unsetUser);
                    }
                    // Example: CurrentDepartment 12 returns users registered in department 12 plus
                    // the -1 placeholder, while null or 0 returns the whole cached list.
                    if ((CurrentDepartment ?? 0) != 0) //выбрано кассовое место
                        return p_users.Where(i => i.RegistrationDepartment.ID == (CurrentDepartment ?? 0) || i.ID == -1).ToList();
                    else //выбрано место хранения сброс
                        return p_users;
                }
                else if (CurrentRecipient.Equals((int)RTreasuresStoringPlaceType.WorkPlace)) //Рабочее место
                {
                    if (fixedId.HasValue)
                    {
                        return new List<RWorkstation>() { RWorkstation.GetWorkstation(fixedId.Value) };
                    }
                    else if (p_Workstations == null)
                    {
                        // departmentId is dereferenced here and for sub-units with .Value, so a null
                        // departmentId throws InvalidOperationException.
                        p_Workstations = new WorkstationGroupedByBankIdCollection(departmentId.Value);
                        p_Workstations.Adapter = new RWorkstationRegisterCollection(departmentId.Value, branchDirect, treasureIds, treasureStateId);
                        p_Workstations.Load();
                        //Добавляем рабочее место <Не задано>
                        RWorkstation unsetWorkstation = new RWorkstationNotSet(-1, "<Не задано>");
                        p_Workstations.Insert(0, unsetWorkstation);
                    }
                    if ((CurrentDepartment ?? 0) != 0)
                        return p_Workstations.Where(i => i.OwnerDepartment.ID == (CurrentDepartment ?? 0) || i.ID == -1).ToList();
                    else
                        return p_Workstations;
                }
                else
                {
                    // Every recipient type other than user or workstation lands here, and
                    // departmentId must have a value.
                    if (p_SubDepartment == null)
                    {
                        p_SubDepartment = new RSubDepartmentsRegister(departmentId.Value, branchDirect, treasureIds, treasureStateId);
                        p_SubDepartment.Load();
                    }

                    if ((CurrentDepartment ?? 0) != 0)
                        return p_SubDepartment.Where(i => i.ID == (CurrentDepartment ?? 0)).ToList();
                    else
                        return p_SubDepartment.Where(i => i.TypeID == CurrentRecipient);
                }
            }
            // Returned when value 0, 3 or 4 is unset.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; writing back through it throws.
            throw new NotSupportedException("Not implemented");
        }
    }
}
