/*
 * Models a correspondent-relationship agreement whose extra data (account number, currency and a
 * flags word) is kept in table N43 beside the base agreement. Loading runs a direct SELECT on N43
 * by agreement ID, copies the first row into the object, and then lets the base load continue.
 * Saving runs the base save first and then sends the same values through the AGREEND.SET_N43
 * adapter. The flags word is stored as a decimal but exposed as RCorLegalExtSetting. Boolean
 * properties read and write single bits of it, and setting either external-system bit sets the
 * other one to the opposite value.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Agree.Services;
using System.Windows.Controls;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Корреспондентские отношения
    /// </summary>
    public class RCorrespondentRelationshipAgree : RLegalAgreeBase
    {
        /// <summary>
        /// Filled from N43BKAC on load and checked by VirtCheckValue to be exactly 20 parseable
        /// characters.
        /// </summary>
        private string _bankKorrAccount;
        private decimal _currCode;
        /// <summary>
        /// Raw N43FLAG value holding RCorLegalExtSetting bits as a decimal. This raw value is what
        /// both save paths send.
        /// </summary>
        private decimal legalExtSetting;
        private decimal corExternalSystem;

        /// <summary>
        /// Настройки
        /// </summary>
        [FlagsAttribute]
        public enum RCorLegalExtSetting
        {
            /// <summary>
            /// The values combine as bits. For example, 5 means IsDefaultAgree plus UsedSWIFT (1 +
            /// 4).
            /// </summary>
            [NoDisplay]
            NoBits = 0x00,
            [DisplayString("Договор является договором по умолчанию в данной валюте (по расчётному агенту)")]
            IsDefaultAgree = 0x01,
            [DisplayString("УФЭПС")]
            UsedUFABS = 0x02,
            [DisplayString("SWIFT")]
            UsedSWIFT = 0x04
        }

        #region Конструкторы

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RCorrespondentRelationshipAgree(bool isNew = true) : base(isNew)
        { }

        /// <summary>
        /// Конструктор на основе id договора
        /// </summary>
        /// <param name="iD">ID договора</param>
        public RCorrespondentRelationshipAgree(decimal iD) : base(iD)
        { }
        #endregion

        #region Реализация виртуальных полей
        /// <summary>
        /// Номер корреспондентского счета
        /// </summary>
        [RValidateProperty]
        public string BankKorrAccount
        {
            get
            {
                CheckLoad();
                return _bankKorrAccount;
            }
            set
            {
                _bankKorrAccount = value;
                RaisePropertyChanged(() => BankKorrAccount);
            }
        }

        /// <summary>
        /// Код валюты
        /// </summary>
        [RValidateProperty]
        public decimal CurrCode
        {
            // There is no separate backing field: the getter and setter use the base CURC, so this
            // property and the agreement currency are one value.
            get
            {
                CheckLoad();
                return CURC;
            }
            set
            {
                CURC = value;
                RaisePropertyChanged(() => CurrCode);
            }
        }




        /// <summary>
        /// связать договор с Внешними Системами и настройки договора
        /// </summary>
        public RCorLegalExtSetting LegalExtSetting
        {
            // Casts through Int32. For example, a stored 6 reads as UsedUFABS together with
            // UsedSWIFT. This getter does not call CheckLoad itself; the boolean properties call
            // it before reading.
            get
            {               
                return (RCorLegalExtSetting)(Int32)(legalExtSetting);
            }
            set
            {
                // Writes the enum back as a decimal, which is the form later passed to the save
                // adapters.
                legalExtSetting = (decimal)(Int32)value;
                NotifyPropertyChanged(() => LegalExtSetting);
            }
        }


        /// <summary>
        /// Является договором по умолчанию
        /// </summary>
        public bool IsDefaultAgree
        {
            get
            {
                CheckLoad();
                return LegalExtSetting.BitGet(RCorLegalExtSetting.IsDefaultAgree);
            }
            set
            {
                LegalExtSetting = LegalExtSetting.SetFlag(RCorLegalExtSetting.IsDefaultAgree, value);
                NotifyPropertyChanged(() => IsDefaultAgree);
            }
        }


        /// <summary>
        /// Внешняя система УФЭБС
        /// </summary>
        public bool IsExternalSystemUFABS
        {
            get
            {
                CheckLoad();
                return LegalExtSetting.BitGet(RCorLegalExtSetting.UsedUFABS);
            }
            set
            {
                // Passes value for UsedUFABS and !value for UsedSWIFT, so the two external-system
                // bits are set opposite to each other. Both notifications are raised because both
                // properties change.
                LegalExtSetting = LegalExtSetting.SetFlag(RCorLegalExtSetting.UsedUFABS, value);
                LegalExtSetting = LegalExtSetting.SetFlag(RCorLegalExtSetting.UsedSWIFT, !value);
                NotifyPropertyChanged(() => IsExternalSystemUFABS);
                NotifyPropertyChanged(() => IsExternalSystemSWIFT);
            }
        }


        /// <summary>
        /// Внешняя система SWIFT
        /// </summary>
        public bool IsExternalSystemSWIFT
        {
            get
            {
                CheckLoad();
                return LegalExtSetting.BitGet(RCorLegalExtSetting.UsedSWIFT);
            }
            set
            {
                // Mirror of the UFABS setter: true here turns UsedSWIFT on and UsedUFABS off.
                LegalExtSetting = LegalExtSetting.SetFlag(RCorLegalExtSetting.UsedSWIFT, value);
                LegalExtSetting = LegalExtSetting.SetFlag(RCorLegalExtSetting.UsedUFABS, !value);
                NotifyPropertyChanged(() => IsExternalSystemSWIFT);
                NotifyPropertyChanged(() => IsExternalSystemUFABS);
            }
        }
        #endregion

        #region Реализация виртуальных методов
        /// <summary>
        /// Uses its own provider from the pool rather than pConnection and binds ID as :agid. Only
        /// the first row is read. If N43 has no row for the agreement, the fields keep their
        /// current values. The base load runs afterwards.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            const string SELECT_N43_CMD = "SELECT * FROM N43 WHERE N43.n43agid=:agid";

            RBaseCommand cmd = new RBaseCommand(SELECT_N43_CMD);
            cmd.Parameters.Add("agid", ID);

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = provider.ExecuteReader(SELECT_N43_CMD, cmd.Parameters))
            {
                if (reader.Read())
                {
                    n43VirtLoad(reader);
                }
            }
            base.VirtLoad(pConnection);
        }

        /// <summary>
        /// Виртуальная загрузка таблицы n43 - Корреспондентские счета
        /// </summary>
        /// <param name="reader">DataReader</param>
        protected void n43VirtLoad(IRDataReader reader)
        {
            var accNumber = reader["N43BKAC"];
            var currCode = reader["N43CURC"];
            var flags = reader["N43FLAG"];

            //Номер корреспондентского счета
            if (accNumber != null)
            {
                BankKorrAccount = Convert.ToString(accNumber);
            }
            //Код валюты
            if (currCode != null)
            {
                // Goes through CurrCode, so this sets the base CURC and raises a change
                // notification.
                CurrCode = Convert.ToDecimal(currCode);
            }

            if (flags != null)
            {
                // Writes straight into the field and skips the LegalExtSetting setter, so no
                // change notification is raised for the flag properties.
                legalExtSetting = Convert.ToDecimal(flags);
            }
        }


        /// <summary>
        /// The base agreement is saved first. The adapter then reads ID, account, currency, raw
        /// flags, New and Deleted from the agreement at that moment.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            N43ASaveAdapter adapter = new N43ASaveAdapter(this); 
            adapter.Execute(pConnection);
        }


        /// <summary>
        /// After the base tables are saved, the N43 virtual data is cleared and then one entry is
        /// written for this agreement with its account, currency and raw flags, in that order.
        /// </summary>
        public override void SaveVirtualTables(IScriptState scriptState)
        {
            base.SaveVirtualTables(scriptState);
            N43ClearVirtualService clearAdapter = new N43ClearVirtualService();
            clearAdapter.Execute();
            N43SaveVirtualService adapter = new N43SaveVirtualService(ID, BankKorrAccount, CurrCode, legalExtSetting);
            adapter.Execute();

        }
        #endregion
        /// <summary>
        /// Проверка значений свойств (вызывается для вирутальных свойств)
        /// </summary>
        /// <param name="propName">Имя свойства</param>
        /// <param name="propValue">Значение свойства</param>
        /// <returns>Коллекция ошибок проверки</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors from the base check are kept, and the checks below only add to them.
            IErrorCollection tmpErrors = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "BankKorrAccount":
                    {
                        string value = propValue as string;
                        // Rejects null and any length other than exactly 20. For example, 19 or 21
                        // characters both fail.
                        if (value == null || value.Length != 20)
                        {
                            tmpErrors.Add(new RError("TEXT", "Номер корреспондентского счета должен быть не более 20 знаков"));
                            break;
                        }
                        decimal res;
                        // A 20-character value must also parse as a decimal. A string of 20 digits
                        // passes, while one ending in a letter fails.
                        if (!decimal.TryParse(value, out res))
                        {
                            tmpErrors.Add(new RError("TEXT", "В номере корреспондентского счета должен быть только цифры"));
                            break;
                        }
                        break;
                    }
                case "CurrCode":
                    {
                        // The as-cast yields null for a value that is not a decimal. Both null and
                        // 0 are reported as a missing currency.
                        var value = propValue as decimal?;
                        if (value == 0 || !value.HasValue)
                        {
                            tmpErrors.Add(new RError("TEXT", "Не задана валюта корреспондентского счета"));
                        }
                       break;
                    }
            }
            return tmpErrors;
        }

        protected override decimal d_responseOfficerLinkID
        {
            get { return 393; }
        }

        #region Работа с базой данных

        [RServiceName("AGREEND.GET_N43", AutoAddErrorParam = false)]
        internal class N43ALoadAdapter : RExecServiceAdapter
        {
            public N43ALoadAdapter(RCorrespondentRelationshipAgree agree)
            {
                this.AGID = agree.ID;
            }

            [RServiceProperty("AGID")]
            public decimal AGID { get; set; }
        }

        /// <summary>
        /// Each property is bound by name to a parameter of the SET_N43 service. Values are
        /// captured in the constructor, so changes made to the agreement afterwards are not sent.
        /// </summary>
        [RServiceName("AGREEND.SET_N43", AutoAddErrorParam=false)]
        internal class N43ASaveAdapter : RExecServiceAdapter
        {
            public N43ASaveAdapter(RCorrespondentRelationshipAgree agree)
            {
                AGID = agree.ID;
                AccNumber = agree.BankKorrAccount;
                AccCurr = agree.CurrCode;
                Flags = agree.legalExtSetting;
                // The agreement's New and Deleted states are passed to the service alongside the
                // data.
                IsNew = agree.New;
                IsDeleted = agree.Deleted;
            }

            [RServiceProperty("AGID")]
            public decimal AGID { get; set; }

            [RServiceProperty("AccNumber")]
            public string AccNumber { get; set; }

            [RServiceProperty("AccCurr")]
            public decimal AccCurr { get; set; }

            [RServiceProperty("Flags")]
            public decimal Flags { get; set; }

            [RServiceProperty("IsNew")]
            public bool IsNew { get; set; }

            [RServiceProperty("IsDeleted")]
            public bool IsDeleted { get; set; }
        }
        #endregion
    }
}
