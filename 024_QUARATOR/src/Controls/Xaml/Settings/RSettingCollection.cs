using System;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.Settings
{
    /// <summary>
    /// Loads the settings of one root unit and optionally one employee; the service is queried with
    /// FOID and EMID, and items are keyed by P23SGID.
    /// </summary>
    [RReadCollection("Setting.GetSettingCollection", Method = RReadMethod.DataFill, ColID="P23SGID")]
    public class RSettingCollection : RObjectCollection<RSetting>
    {
        [RServiceProperty("FOID")]
        public string FOID { get; set; } // код подразделения (root), к которому относятся настройки 

        [RServiceProperty("EMID")]
        public decimal? EMID { get; set; } // код сотрудника

        public RSettingCollection() { }

        /// <summary>
        /// Loads at once, so the service parameters must be set before Load runs.
        /// </summary>
        public RSettingCollection(string FOID, decimal? EMID)
        {
            this.FOID = FOID;
            this.EMID = EMID;
            Load();
        }

        public RSetting FindByID(decimal ID)
        {
            try
            {
                // First throws when nothing matches, and the catch turns that into null; any other
                // exception is swallowed as well.
                return this.First(x => x.ID == ID);
            }
            catch
            {
                return null;
            }
        }

        public RSetting Find(string Name)
        {
            try
            {
                // Relies on names being unique, as enforced by Add, so at most one setting can
                // match.
                return this.First(x => x.Name == Name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Выбор настройки подходящей для параметров. 
        /// Подходящей считается настройка, все определенные параметры которой полностью соотдетствуют одному из параметров set.
        /// Если set[i] строго определен, то SettingParams должен иметь значение set[i] в i-м параметре
        /// У не опредленных параметров set[i] значение in-SettingParams[i] может быть любым 
        /// </summary>
        /// <returns>найденный элемент</returns>
        public RSetting FindDefaultSetting(decimal? PHTP, decimal? OPTP, int? PHID)
        {
            // Only settings with bit 0 of FLAG set are candidates. A null parameter on a setting
            // acts as a wildcard, and the EMID compared is this collection's own EMID.
            var setting = this.Where(Setting =>
                    Helper.GetBit( Setting.FLAG, 0) == 1 &&
                    (Setting.PHTP == PHTP || Setting.PHTP == null) &&
                    (Setting.OPTP == OPTP || Setting.OPTP == null) &&
                    (Setting.PHID == PHID || Setting.PHID == null) &&
                    (Setting.EMID == EMID || Setting.EMID == null)
                )
                .OrderByDescending(Setting => Setting.PHTP)
                .ThenByDescending(Setting => Setting.OPTP)
                .ThenByDescending(Setting => Setting.PHID)
                .ThenByDescending(Setting => Setting.EMID);

            // Count enumerates the query once and First runs it again, so the filter and sort are
            // evaluated twice.
            if (setting.Count() == 0)
                return null;

            else
                return setting.First();
        }

        /// <summary>
        /// Удалить из базы все настройки коллекции
        /// </summary>
        /// <param name="Conn">Объект с открытым подключением сервиса IRSaveProvider</param>
        public void Delete(IRSaveProvider Conn)
        {
            // Items are only marked as deleted here; nothing is removed from the database until
            // Save runs.
            foreach (var item in this)
                item.Deleted = true;

            Save(Conn);
        }

        /// <summary>
        /// Полный клон коллекции настроек
        /// Создается новый объект со всеми атрибутами, и клонируются все загруженные настройки из базы
        /// </summary>
        /// <returns></returns>
        public RSettingCollection Clone()
        {
            // The parameterless constructor is used so the clone does not call Load and reload
            // from the service.
            RSettingCollection _New = new RSettingCollection();
            _New.FOID = this.FOID;
            _New.EMID = this.EMID;
            foreach (var item in this)
                _New.Add(item.Clone());

            return _New;
        }

        /// <summary>
        /// Добавляет в коллекцию настройку, при условии что настройки с таким именем
        /// еще нет. Уникальность имен необходима для работы метода Find
        /// </summary>
        public new void Add(RSetting Setting)
        {
            // A duplicate name throws instead of being ignored, because a second entry would be
            // unreachable through Find.
            if (Find(Setting.Name) != null)
                throw new Exception("Имя настройки должно быть уникальным Настройка с именем \"" + Setting.Name + "\" уже есть");

            base.Add(Setting);
        }
    }
}
