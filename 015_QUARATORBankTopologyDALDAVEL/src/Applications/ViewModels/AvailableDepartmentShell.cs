/*
 * Pairs a department with an ownership flag, and supplies a collection type for these pairs. The
 * constructors chain, so each one applies the defaults first (not owned, no department) and then
 * overrides only what it is given.
 */
using QUARATOR.BankTopology;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class AvailableDepartmentShell : RBaseObject
    {
        public AvailableDepartmentShell()
            : base()
        {
            this.IsOwned = false;
            this.AvailableDepartment = null;
        }
        public AvailableDepartmentShell(IDepartment dep)
            : this()
        {
            this.AvailableDepartment = dep;
        }
        /// <summary>
        /// Because this chains through the one-argument constructor, the department is set before
        /// the flag; passing false gives the same result as the one-argument form.
        /// </summary>
        public AvailableDepartmentShell(IDepartment dep, bool isOwn)
            : this(dep)
        {
            this.IsOwned = isOwn;
        }

        public bool IsOwned { get; set; }
        public IDepartment AvailableDepartment { get; set; }
    }

    public class AvailableDepartmentShellCollection : RBaseObjectCollection<AvailableDepartmentShell>
    {
    }
    
}
