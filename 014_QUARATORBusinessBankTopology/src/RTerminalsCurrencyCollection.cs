using System.Data;
using QUARATOR.Business.Core;
using QUARATOR;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Коллекция кодов валют, которые обслуживает терминал
    /// </summary>
    public class RTerminalsCurrencyCollection : RBaseObjectCollection<RTerminalCurrency>
    {
        /// <summary>
        /// All loads are for this terminal ID and are fixed at construction.
        /// </summary>
        private string _terminalID;

        public RTerminalsCurrencyCollection(string TerminalID)
        {
            _terminalID = TerminalID;
        }

        /// <summary>
        /// Throws if terminal is null.
        /// </summary>
        public RTerminalsCurrencyCollection(RTerminal terminal)
            : this(terminal.TerminalId)
        {
        }

        #region Web

        /// <summary>
        /// Загрузка через WEB
        /// </summary>
        /// <param name="provider"></param>
        public override void Load(IRSaveProvider provider)
        {
            // Cleared before reading, so a reload replaces the contents.
            this.Clear();
            RTerminalsCurrencyLoadService command = new RTerminalsCurrencyLoadService(_terminalID);
            using (IRDataReader rec = command.GetDataReader(provider))
            {
                while (rec.Read())
                {
                    // Each row is added through the IDataReader overload below.
                    Load(rec);
                }
            }
        }


        #endregion

        /// <summary>
        /// Признак, который показывает что необходимо сохранить цепочку
        /// </summary>
        public bool NeedToSave
        {
            get { return IsChanged; }
        }

        #region загрузка-сохранение

        /// <summary>
        /// Загрузка цепочки из коллекции данных, открытой на чтение
        /// </summary>
        /// <param name="reader"></param>
        public override void Load(IDataReader reader)
        {
            // Builds one item from the reader's current row. The caller moves the reader forward.
            RTerminalCurrency terminalCurrency = new RTerminalCurrency();
            terminalCurrency.Load(reader);
            this.Add(terminalCurrency);
        }

        /// <summary>
        /// Сохранение цепочки
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            //Сохраняем, только если есть необходимость
            if (NeedToSave)
            {
                // Only changed items are written. Deleted items go to the delete procedure and the
                // rest to the save procedure.
                foreach (RTerminalCurrency exponent in this)
                {
                    if (exponent.NeedToSave)
                    {
                        if (exponent.Deleted)
                            exponent.Delete(provider);
                        else
                            exponent.Save(provider);
                    }
                }
            }
        }
        #endregion
    }
}
