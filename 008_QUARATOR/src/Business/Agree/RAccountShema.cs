/*
 * Represents one dated charging scheme of a tariff type on an agreement account. Its persisted
 * fields load lazily through CheckLoad and VirtLoad and raise change notifications when set. Each
 * instance copies its account code, account pointer and graph id from the owning RTarif at
 * construction, and can pull its row at once through T40Load. Before saving, the start and end
 * dates are checked, and this scheme's range is compared with every other non-deleted scheme of
 * the same tariff through ShemasInSequence. Persistence runs either through VirtSave's adapter or
 * through Save and Delete, which RTarif calls per scheme to invoke database functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Agree.Agree;
using QUARATOR.Business.Agree.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Localization;

namespace QUARATOR.Business.Agree
{
    // Схема начислений для конкретного типа тарифа 
    public class RAccountShema : RShema
    {
        /// <summary>
        /// Shared counter for all instances; each constructor increments it and copies the new
        /// value into _id, so every construction gets the next number.
        /// </summary>
        private static decimal s_id = 0;

        /// <summary>
        /// Per-instance sequence number taken from s_id, separate from the persisted ID; Equals
        /// compares it, so only objects built by the same construction can be equal.
        /// </summary>
        protected decimal _id;

        /// <summary>
        /// Set once from the tariff's base account number code in the constructors and compared in
        /// Equals.
        /// </summary>
        public decimal AccountID { get; private set; }

        private RTarif _tarifN38;

        /// <summary>
        /// Cache for User, filled on first read.
        /// </summary>
        private BankTopology.IUser _user;

        private decimal agreementCode;
        private DateTime? tariffShemaStartDate;
        private DateTime? tariffShemaEndDate;
        private decimal employerID;
        private DateTime? alterationDate;
        private string comment;
        private decimal arch;
        private decimal? _flags;
        /// <summary>
        /// Starts as the base account's ID and is replaced by column N38APTR when a row is loaded.
        /// </summary>
        private decimal _accontPointer;
        /// <summary>
        /// Starts as the tariff's GraphID and is replaced by column N38OBID when a row is loaded.
        /// </summary>
        private decimal? _graphID;

        /// <summary>
        /// Both constructors dereference the tariff, so _tarifN38 is non-null once construction
        /// succeeds.
        /// </summary>
        public decimal? TarifID => _tarifN38.ID;

        public RTarif TarifN38 => _tarifN38;

        public BankTopology.IUser User
        {
            get
            {
                // Resolved through the object factory only when EmployerID is nonzero; with
                // EmployerID 0 the result is null, and a value once fetched stays cached even if
                // EmployerID changes later.
                if (_user == null && EmployerID != 0)
                {
                    _user = RBusinessObjectFactory.Current.GetObject<BankTopology.IUser>(EmployerID);
                }

                return _user;
            }
        }
    
        #region Поля

        // схема
        [RSavedProperty("", "AgreementCode")]
        public decimal AgreementCode
        {
            // Reading triggers CheckLoad first, so the backing field is filled from storage before
            // it is returned; the other persisted getters follow the same pattern.
            get
            {
                CheckLoad();
                return agreementCode;
            }
            // Besides the property itself, a "Changed" notification is raised on every set,
            // including sets made by VirtLoad while loading.
            set
            {
                agreementCode = value;
                NotifyPropertyChanged(() => AgreementCode);
                NotifyPropertyChanged("Changed");
            }
        }

        // Индивидуальная схема тарифа
        public bool IsIndividualSchemes => this.ID == -1;
            
        // Дата начала действия схемы
        [RSavedProperty("", "TariffShemaStartDate")]
        [RValidateProperty]
        public DateTime? StartDate
        {
            get
            {
                CheckLoad();
                return tariffShemaStartDate;
            }
            set
            {
                tariffShemaStartDate = value;
                NotifyPropertyChanged(() => StartDate);
                NotifyPropertyChanged("Changed");
            }
        }

        // дата окончания действия счета
        [RSavedProperty("", "TariffShemaEndDate")]
        [RValidateProperty]
        public DateTime? EndDate
        {
            get
            {
                CheckLoad();
                return tariffShemaEndDate;
            }
            set
            {
                tariffShemaEndDate = value;
                NotifyPropertyChanged(() => EndDate);
                NotifyPropertyChanged("Changed");
            }
        }

        // сотрудник
        [RSavedProperty("", "EmployerID")]
        public decimal EmployerID
        {
            get
            {
                CheckLoad();
                return employerID;
            }
            set
            {
                employerID = value;
                NotifyPropertyChanged(() => EmployerID);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// doLast время модификации
        /// </summary>
        [RSavedProperty("", "AlterationDate")]
        public DateTime? AlterationDate
        {
            get
            {
                CheckLoad();
                return alterationDate;
            }
            set
            {
                alterationDate = value;
                NotifyPropertyChanged(() => AlterationDate);
                NotifyPropertyChanged("Changed");
            }
        }

        // комментарии
        [RSavedProperty("", "Comment")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return comment;
            }
            set
            {
                comment = value;
                NotifyPropertyChanged(() => Comment);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Архив
        /// </summary>
        [RSavedProperty("", "Arch")]
        public decimal Arch
        {
            get
            {
                CheckLoad();
                return arch;
            }
            set
            {
                arch = value;
                NotifyPropertyChanged(() => Arch);
                NotifyPropertyChanged("Changed");
            }
        }

        // флаги
        [RSavedProperty("", "Flags")]
        public decimal? _Flags
        {
            // Raw stored value; null means no bits are set, as Flags shows.
            get
            {
                CheckLoad();
                return _flags;
            }
            // Unlike the other persisted setters, this raises notifications for _Flags and Flags
            // but not "Changed".
            set
            {
                _flags = value;
                NotifyPropertyChanged(() => _Flags);
                NotifyPropertyChanged(() => Flags);
            }
        }

        // флаги
        public RTarrigFlag Flags
        {
            get
            {
                // A missing stored value reads as NoBits rather than failing the cast.
                if(_Flags == null)
                    return RTarrigFlag.NoBits;

                return (RTarrigFlag)_Flags.Value;
            }

            // Goes through _Flags, so both flag notifications fire.
            set
            {
                _Flags = (decimal) value;
            }
        }

        /// <summary>
        /// Фиксированная ставка
        /// </summary>
        public bool Fix
        {
            get
            {
                CheckLoad();
                return Flags.BitGet(RTarrigFlag.Fix);
            }
            set
            {
                // SetFlag yields the updated set, which is written back through Flags and _Flags
                // before the "Fix" notification.
                Flags = Flags.SetFlag(RTarrigFlag.Fix, value);
                NotifyPropertyChanged("Fix");
            }
        }

        /// <summary>
        /// Режим процентной ставки
        /// </summary>
        public bool ProcentMode
        {
            get
            {
                CheckLoad();
                return Flags.BitGet(RTarrigFlag.ProcentMode);
            }
            set
            {
                // Same write path as Fix, acting on the ProcentMode bit only.
                Flags = Flags.SetFlag(RTarrigFlag.ProcentMode, value);
                NotifyPropertyChanged("ProcentMode");
            }
        }

        // указатель
        public decimal AccontPointer
        {
            get
            {
                CheckLoad();
                return _accontPointer;
            }
            set
            {
                // Not a saved property, and it raises no "Changed" notification.
                _accontPointer = value;
                RaisePropertyChanged(() => AccontPointer);
            }
        }

        public decimal? GraphID
        {
            get
            {
                CheckLoad();
                return _graphID;
            }
            set
            {
                _graphID = value;
                RaisePropertyChanged(() => GraphID);
            }
        }

        #endregion

        /// <summary>
        /// Инициализирующий конструктор
        /// </summary>
        public RAccountShema(RTarif tarif, decimal id)
            : base(id)
        {
            // The counter advances before the tariff is read, so a construction that fails on a
            // null tariff still consumes a number.
            s_id++;
            _id = s_id;

            _tarifN38 = tarif;
            // Requires a non-null tariff with a non-null BaseAccount, otherwise construction
            // throws.
            AccountID = tarif.BaseAccount.AccountNumberCode;
            _accontPointer = tarif.BaseAccount.ID;
            _graphID = tarif.GraphID;
        }

        /// <summary>
        /// Инициализирующий конструктор
        /// </summary>
        public RAccountShema(RTarif tarif, decimal id, bool bNew)
            : base(id, bNew)
        {
            s_id++;
            _id = s_id;

            _tarifN38 = tarif;

            AccountID = tarif.BaseAccount.AccountNumberCode;
            _accontPointer = tarif.BaseAccount.ID;
            _graphID = tarif.GraphID;
            // Set after the base constructor so that T40Load below sees the requested state.
            New = bNew;
            // A new scheme with a positive id pulls its stored row at once; T40Load keeps New and
            // _IsLoad as they were.
            if(bNew && id > 0)
            {
                T40Load();
            }
        }

        /// <summary>
        /// Загрузка объекта
        /// </summary>
        protected override void VirtLoad(System.Data.IDataRecord row)
        {
            // Columns are copied only for existing objects; each DBNull column is skipped, leaving
            // the constructor's or a previous value in place.
            if (New == false)
            {
                // схема
                object val = row["N38AGID"];
                if (val != DBNull.Value)
                    AgreementCode = Convert.ToDecimal(val);

                // идентификатор 
                val = row["N38INSC"];
                if (val != DBNull.Value)
                    this.ID = Convert.ToDecimal(val);

                // дата начала действия счета
                val = row["N38TSSD"];
                if (val != DBNull.Value)
                    StartDate = Convert.ToDateTime(val);

                // дата окончания действия счета
                val = row["N38TSED"];
                if (val != DBNull.Value)
                    EndDate = Convert.ToDateTime(val);

                val = row["N38EMID"];
                if (val != DBNull.Value)
                    EmployerID = Convert.ToDecimal(val);

                // doLast время модификации
                val = row["N38ALDT"];
                if (val != DBNull.Value)
                    AlterationDate = Convert.ToDateTime(val);

                // комментарии
                val = row["N38COMM"];
                if (val != DBNull.Value)
                    Comment = val.ToString();

                // архив
                val = row["N38_ARH"];
                if (val != DBNull.Value)
                    Arch = Convert.ToDecimal(val);

                // флаги
                val = row["N38FLAG"];
                if (val != DBNull.Value)
                    Flags = (RTarrigFlag)Convert.ToDecimal(val);

                // указатель
                val = row["N38APTR"];
                if (val != DBNull.Value)
                    _accontPointer = Convert.ToDecimal(val);

                // обращение 
                val = row["N38OBID"];
                if (val != DBNull.Value)
                    GraphID = Convert.ToDecimal(val);
            }

            // Runs after this class's columns; the object is then marked as loaded and no longer
            // new.
            base.VirtLoad(row);
            this.SavedPropColl.SetDinProp(this);
            New = false;
            _IsLoad = true;
        }

        /// <summary>
        /// Возвращает показатель, определяющий равенство двух схем
        /// </summary>
        /// <returns>Возвращает true, если указанные объекты равны, в противном случае - false</returns>
        public override bool Equals(object obj)
        {
            RAccountShema o = obj as RAccountShema;
            if (ReferenceEquals(o, null))
                return false;

            // All five must match; TarifN38.ID is nullable, so two null tariff ids count as equal.
            if (_id == o._id && this.ID == o.ID && StartDate == o.StartDate && TarifN38.ID == o.TarifN38.ID && AccountID == o.AccountID)
                return true;

            return false;
        }
        
        public void T40Load()
        {
            // Load runs with a pooled provider that is disposed afterwards; New and _IsLoad are
            // saved first and restored after, because VirtLoad sets them to false and true.
            using (REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var SawNew = this.New;
                bool SawIsLoad = this._IsLoad;
                Load();
                this.New = SawNew;
                this._IsLoad = SawIsLoad;
            }
        }

        

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            try
            {
                // The adapter receives this scheme and the agreement id reached through
                // TarifN38.BaseAccount.Agree, so that whole chain must be non-null.
                SaveN38ShemaAdapter serviceAdapter = new SaveN38ShemaAdapter(this, TarifN38.BaseAccount.Agree.ID);
                serviceAdapter.Execute(pConnection);
                var errors = serviceAdapter.P_ERROR;
                // A non-empty P_ERROR text from the adapter is turned into an RGeneralException
                // carrying P_ERROR_PARAM.
                if (!string.IsNullOrEmpty(errors))
                {
                    throw new RGeneralException(new RErrorCollection(errors, serviceAdapter.P_ERROR_PARAM));
                }
            }

            catch (RDBSavedException exc)
            {
                throw exc;
            }
            catch (RGeneralException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Сохранение элемента графика
        /// </summary>
        internal void Save(IRSaveProvider pConnection)
        {
            // IGNORE_INTERVALS is always passed as 1; the raw _Flags value is sent, so a null flag
            // field goes as a null parameter.
            string sqlStr = "Select  TARIFF.ADD_INSC_EL(:INSC,:TSSD,:FLAG,:COMM,:TSED,:IGNORE_INTERVALS) from dual";

            RBaseCommand cmd = new RBaseCommand(sqlStr);
            cmd.Parameters.Add("INSC", ID);
            cmd.Parameters.Add("TSSD", StartDate);
            cmd.Parameters.Add("FLAG", _Flags);
            cmd.Parameters.Add("COMM", Comment);
            cmd.Parameters.Add("TSED", EndDate);
            cmd.Parameters.Add("IGNORE_INTERVALS", 1);

            // Runs on a provider taken from the pool and reads the function's single scalar
            // result.
            using (var obj = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                obj.Read();
                int retVal = Convert.ToInt32(obj[0]);
                // A result of 0 is treated as failure and raises an exception listing the
                // parameter values; any other value is accepted.
                if (retVal == 0)
                {
                    decimal id = Convert.ToDecimal(obj[0]);
                    throw new Exception(string.Format("Oшибка записи элемента графика function TARIFF.ADD_INSC_EL({0},{1},{2},{3},{4}) ", ID, StartDate, _Flags, Comment, EndDate));
                }
            }
        }

        /// <summary>
        /// Удаление элемента графика
        /// </summary>
        internal void Delete(IRSaveProvider pConnection)
        {
            // The row is identified by account number code, tariff id and start date, not by the
            // scheme's ID; the function's result is not read.
            string sqlStr = "select TARIFF.FARH_DELETE_N38(:P_ACNC,:P_TSPC,:P_TSSD) from dual";
            RBaseCommand cmd = new RBaseCommand(sqlStr);
            cmd.Parameters.Add("P_ACNC", TarifN38.BaseAccount.AccountNumberCode);
            cmd.Parameters.Add("P_TSPC", TarifN38.ID);
            cmd.Parameters.Add("P_TSSD", StartDate);

            using (REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
            }
        }

        public override string ToString()
        {
            // ID -1 marks an individual scheme, which gets a fixed label; otherwise ID is
            // truncated to int, e.g. ID 12 with Name "A" gives "[12] A".
            if (IsIndividualSchemes)
            {
                return "<Индивидуальная>";
            }
            else
            {
                return "[" + ((int)ID).ToString() + "] " + Name;
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var Errors = new RErrorCollection();
            // Deleted schemes yield no errors; propValue is ignored and the current property
            // values are checked instead.
            if (!Deleted)
                switch (propName)
                {
                    case "StartDate":
                        // A start date is required only when the base account is not a reference
                        // account.
                        if (StartDate == null && TarifN38.BaseAccount.IsRefferenceAccount == false)
                        {
                            RError err = new RError("TEXT",
                                                    string.Format("Не задана дата начала действия схемы '{2}'\n" +
                                                                 "по счету '{0}' для типа тарифа '{1}'",
                                                                 TarifN38.BaseAccount.AccountName, TarifN38.Name, this.Name));
                            Errors.Add(err);
                        }
                        break;
                    case "EndDate":
                        // The lifted comparison is false when either date is null, so a missing
                        // start or end never triggers this error.
                        if (EndDate < StartDate && TarifN38.BaseAccount.IsRefferenceAccount == false)
                        {
                            RError err = new RError("TEXT",
                                                    string.Format("Дата окончания действия меньше даты начала схемы '{2}'\n" +
                                                                "по счёту '{0}' для типа тарифа '{1}'",
                                                                TarifN38.BaseAccount.AccountName, TarifN38.Name, this.Name));
                            Errors.Add(err);
                        }
                        break;
                }

        	return Errors;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
        	var errors = new RErrorCollection();

        	// Runs both field checks even if neither property was edited.
        	errors.AddRange(VirtCheckValue("StartDate", StartDate));
        	errors.AddRange(VirtCheckValue("EndDate", EndDate));

        	if (Deleted == false)
        	{
        		var Tarif = TarifN38;
        		// Reading Shemas may load the collection on first access.
        		for (int i = 0; i < Tarif.Shemas.Count; i++)
        		{
        			// Equals skips only this very instance, since _id differs between
        			// constructions.
        			if (!Tarif.Shemas[i].Deleted && !Tarif.Shemas[i].Equals(this))
        			{
        				if (!ShemasInSequence(Tarif.Shemas[i], this))
        				{
							// One error per conflicting pair; because every scheme is validated,
							// the same pair can be reported from both sides.
							errors.Add(new RError("TEXT",
													string.Format("По счету '{0}' для типа тарифа '{1}'\n" +
																	"некорректно указаны диапазоны дат схем:'{2}' и '{3}'",
																	Tarif.BaseAccount.AccountName, Tarif.Shemas[i].TarifN38.Name, Tarif.Shemas[i].Name, this.Name)));
        				}
        			}
				}
			}
        	return errors;
        }

        /// <summary>
        /// Проверяет расположены ли диапазоны дат этих схем последовательно
        /// </summary>
        /// <returns>false если диапазоны дат схем дат схем пересекаются, иначе true</returns>
        private bool ShemasInSequence(RAccountShema shema1, RAccountShema shema2)
        {
			// Returns true only when the ranges are strictly ordered. Example: days 1 to 5 and
			// days 10 with no end: first is earlier, 5 < 10, 5 > 1, second end null, so true. Days
			// 1 to 10 and days 5 to 15: 10 < 5 fails, so false. An end equal to the next start
			// also fails.
			DateTime? sh1StartDate = shema1.StartDate;
			DateTime? sh1EndDate = shema1.EndDate;
			DateTime? sh2StartDate = shema2.StartDate;
			DateTime? sh2EndDate = shema2.EndDate;

			//если хотя бы год начала не указан, то ничего не можем сказать про их расположение
			if (sh1StartDate == null || sh2StartDate == null)
				return false;

			//если года начала совпадают, то они пересекаются
			if (sh1StartDate == sh2StartDate)
			{
				return false;
			}

			//если год окончания первой = год окончания второй и не null, то они пересекаются
			if (sh1EndDate == sh2EndDate && sh1EndDate != null)
			{
				return false;
			}

			//см. figure1
			if (sh1StartDate < sh2StartDate)
			{
				//см. figure2
				if (sh1EndDate == null)
				{
					// An earlier scheme without an end passes whatever the later one's dates; two
					// open-ended schemes with different starts are therefore accepted.
					return true;
				}
				//см. figure3
				if (sh1EndDate < sh2StartDate)
				{
					//проверим является ли последовательность неправильной
					//см. figure4
					if (sh1EndDate > sh1StartDate && 
						(sh2EndDate > sh2StartDate || sh2EndDate == null))
					{//правильно
						return true;
					}
				}
				// Reached when the earlier scheme ends on or after the later start, or when either
				// range's end does not lie strictly after its start.
				return false;
			}
			else
			{
				//см. figure5
				if (sh2EndDate == null)
				{
					// Mirror of the branch above with the roles swapped: the earlier second scheme
					// without an end is accepted.
					return true;
				}
				//см. figure6
				if (sh2EndDate < sh1StartDate && sh2EndDate > sh2StartDate)
				{

					//проверим является ли последовательность неправильной
					//см. figure7
					if (sh1EndDate > sh1StartDate || sh1EndDate == null)
					{//правильно
						return true;
					}
				}
				// Reached when the second scheme's end touches or passes the first start, or when
				// either range is empty or reversed.
				return false;
			}
        }

	}
}
