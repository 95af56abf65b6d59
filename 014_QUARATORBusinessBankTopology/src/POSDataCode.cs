using System;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    public class POSDataCode : RObject
    {
        private string _poscode;
        private string _rules;
        /// <summary>
        /// Starts with ID 0 until a record is loaded or an ID is assigned.
        /// </summary>
        public POSDataCode() // конструктор объекта
        {
            SetID(0);
        }
        public POSDataCode(decimal posi)
        {
            ID = posi;
        }
        /// <summary>
        /// Код POS-данных
        /// </summary>
        public string PosDataCode
        {
            get { return _poscode; }
            set 
            {   
                _poscode = value;
                NotifyPropertyChanged(() => PosDataCode);
            }
        }
        /// <summary>
        /// Правила
        /// </summary>
        public string Rules
        {
            get { return _rules; }
            set
            {
                _rules = value;
                NotifyPropertyChanged(() => Rules);
            }
        }
        /// <summary>
        /// Загрузка информации о коде pos данных
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // получить ID объекта
            decimal posi = ID;

            // определить SQL-запрос
            string cmdText = "select K06.* from K06 WHERE K06POSI = :nPOSI";
            // The ID is bound as a parameter, never spliced into the SQL text.
            RBaseCommand rCommand = new RBaseCommand(cmdText);
            rCommand.Parameters.Add("nPOSI", posi);
            // сформировать DataReader, который содержит запрошенные данные
            using (IRDataReader rec = pConnection.ExecuteReader(rCommand.SQL, rCommand.Parameters))
            {
                // Only the first matching row is used. No row raises POSDataCodeNotFoundException
                // carrying the requested ID.
                if (rec.Read())
                    Load(rec);
                else
                    throw new POSDataCodeNotFoundException(posi);
            }
        }
        /// <summary>
        /// загрузка информации об объекте из объекта типа System.Data.IDataRecord
        /// </summary>
        /// <param name="rec"></param>
        protected override void VirtLoad(System.Data.IDataRecord rec)
        {
            // The ID, name, code and rules come from the K06 columns K06POSI, K06POSD, K06P022 and
            // K06POSC. DBNull becomes an empty string through Convert.ToString.
            SetID(Convert.ToDecimal(rec["K06POSI"]));
            Name = Convert.ToString(rec["K06POSD"]);
            PosDataCode = Convert.ToString(rec["K06P022"]);
            Rules = Convert.ToString(rec["K06POSC"]);

            // Records the loaded values as the saved state, so the property setters above do not
            // count as unsaved changes.
            SavedPropColl.SetDinProp(this);
        }
        /// <summary>
        /// перегрузка программного метода equals(сравнение объектов)
        /// возвращает true,если  объекты равны
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equal only for the exact same runtime type and the same ID. A derived type never
            // equals a base instance.
            bool eqval = false;

            if (obj != null)
                if (this.GetType() == obj.GetType())
                {
                    POSDataCode posDataCode = obj as POSDataCode;
                    if (this.ID.Equals(posDataCode.ID))
                        eqval = true;
                    else
                        eqval = false;
                }
            return eqval;
        }
    }
    /// <summary>
    /// Код POS-данных не найден
    /// </summary>
    public class POSDataCodeNotFoundException : RGeneralException
    {
        /// <summary>
        /// Инициализация экземпляра класса
        /// </summary>
        /// <param name="PosCodId">Идентификатор POS кода</param>
        public POSDataCodeNotFoundException(decimal PosCodId)
            : base("TRM003", string.Format("{0}", PosCodId))
        {
        }
    }
}
