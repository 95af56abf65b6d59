using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;
using QUARATOR.Business.Financial;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Исключение означающее отсутствие рабочего места
    /// </summary>
    public class RWorkstationNotFoundException : RGeneralException
    {
        /// <summary>
        /// Исключение означающее отсутствие рабочего места
        /// </summary>
        /// <param name="p_nOFID"></param>
        public RWorkstationNotFoundException(decimal p_nOFID) : base("Рабочее место " + p_nOFID + " не найдено") { }

    }


    /// <summary>
    /// Класс для проверки существования рабочего места с заданным именем или компьютером
    /// </summary>
    [RServiceName("DIVISION.CheckExistWorkstation", AutoAddErrorParam = false)]
    public class CheckExistWorkstation : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор для проверки существования рабочего места
        /// </summary>
        public CheckExistWorkstation(decimal ID, string workstationName, string computerName)
        {
            // The workstation's own ID is passed together with the names, so the check can tell
            // that workstation apart from others using the same name or computer.
            WorkstationId = ID;
            WorkstationName = workstationName;
            ComputerName = computerName;
        }

        /// <summary>
        /// Id проверяемого рабочего места
        /// </summary>
        [RServiceProperty("p_nWorkstationID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.pvc_Decimal)]
        public decimal WorkstationId { get; set; }

        /// <summary>
        /// Название проверяемого Рабочего Места
        /// </summary>
        [RServiceProperty("p_sWSName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.pvc_Varchar2)]
        public string WorkstationName { get; set; }

        /// <summary>
        /// Имя компьютера на котором зарегистриривается Рабочее место
        /// </summary>
        [RServiceProperty("p_sPCName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.pvc_Varchar2)]
        public string ComputerName { get; set; }

        /// <summary>
        /// Признак, существует ли рабочее место с таким именем
        /// </summary>
        [RServiceProperty("p_nExistWSName", Direction = ParameterDirection.Output, OutDbType = DbParameterType.pvc_Number)]
        public short ExistWorkstationName { get; set; }

        /// <summary>
        /// Признак, существует ли рабочее место с таким компьютером
        /// </summary>
        [RServiceProperty("p_nExistPCName", Direction = ParameterDirection.Output, OutDbType = DbParameterType.pvc_Number)]
        public short ExistComputerName { get; set; }
    }

    /// <summary>
    /// Класс, представляющий коллекцию бизнес-объектов "Рабочее место"
    /// </summary>
    [RReadCollection("DIVISION.GetWorkstationByBank", ThisOnly = true, ColID = "T20OFID")]
    public class WorkstationGroupedByBankIdCollection : RObjectCollection<RWorkstation>
    {

        /// <summary>
        /// Конструктор, предотвращающий вызов пустого конструктора
        /// </summary>
        private WorkstationGroupedByBankIdCollection() { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="BankId"></param>
        public WorkstationGroupedByBankIdCollection(decimal BankId)
            : this()
        {
            // The bank ID is the only input to the read service. The private parameterless
            // constructor prevents building this collection without one.
            _bankId = BankId;
        }

        private decimal _bankId;
        /// <summary>
        /// Id банка
        /// </summary>
        [RServiceProperty("nBankId", Direction = ParameterDirection.Input, OutDbType = DbParameterType.pvc_Decimal)]
        public decimal BankId { get { return _bankId; } set { _bankId = value; } }
    }

    /// <summary>
    /// Класс, представляющий коллекцию счетов рабочего места
    /// </summary>
    [RReadCollection("Division.DepartmentAccounts_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Get, ColID = "n67acnc")]
    public class RWorkstationAccountsCollection : RObjectCollection<IAccount>

    {


        /// <summary>
        /// Конструктор
        /// </summary>
        public RWorkstationAccountsCollection()
        {

        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="coll"></param>
        public RWorkstationAccountsCollection(IEnumerable<IAccount> coll)
            : base(coll)
        {
        }


	/// <summary>
	/// Конструктор
	/// </summary>
        public RWorkstationAccountsCollection(IWorkstation p_objOwner)
            : this()
        {
            Owner = p_objOwner;
        }
        private IWorkstation objOwner;

        /// <summary>
        /// Рабочее место, которому принадлежат счета
        /// </summary>
        [RNonServiceProperty]
        public IWorkstation Owner
        {
            get { return objOwner; }
            set { objOwner = value; }
        }

        /// <summary>
        /// Id рабочего места
        /// </summary>
        [RServiceProperty("p_nMBID")]
        decimal MBID
        {
            // Throws if Owner is null. Only the constructor that takes a workstation sets it, so a
            // collection built with the other constructors needs Owner assigned before the service
            // parameters are read.
            get { return this.Owner.ID; }
        }

        /// <summary>
        /// Id типа рабочего места
        /// </summary>
        [RServiceProperty("p_nMBST")]
        decimal MBST
        {
            // Sent as the workstation type parameter, and needs Owner to be set just like the ID.
            get { return this.Owner.TypeID; }
        }

        /// <summary>
        /// Deletes run through the same provider as the save that follows.
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            // Accounts that are both new and deleted are dropped from the collection without a
            // database call, since they were never saved. Removing them first keeps the next pass
            // from calling Delete on rows that do not exist.
            List<IAccount> toRemove = this.Where(itm => itm.New && itm.Deleted).ToList();
            foreach (IAccount obj in toRemove)
            {
                this.Remove(obj);
            }

            // Every account still marked deleted already exists in storage, so it is deleted
            // through the provider and then removed, leaving base.Save to see only live accounts.
            // Both passes copy to a list with ToList because the collection is changed inside the
            // loop.
            List<IAccount> toDelete = this.Where(itm => itm.Deleted).ToList();
            foreach (IAccount account in toDelete)
            {
                account.Delete(provider);
                this.Remove(account);
            }

            // Runs after the removals, so the base save never receives a deleted account.
            base.Save(provider);
        }
    }


}
