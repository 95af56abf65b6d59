using System.Linq;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.Settings
{
    /// <summary>
    /// Loads the element styles of one setting, keyed by P24SGID; the setting ID is sent as SGID.
    /// </summary>
    [RReadCollection("Setting.Get_Element_Setting_Collection", Method = RReadMethod.DataFill,
        AutoAddErrorParam=false, ColID="P24SGID")]
    public class RStyleCollection: RBaseObjectCollection<RStyle>
    {
        /// <summary>
        /// ID настройки которой принадлежит коллекция
        /// </summary>
        [RServiceProperty("SGID")]
        public decimal SettingID { get; set; }

        public RStyleCollection() { }

        /// <summary>
        /// Load runs here, so SettingID is assigned first.
        /// </summary>
        public RStyleCollection(decimal SettingID) 
        {
            this.SettingID = SettingID;
            Load();
        }

        /// <summary>
        /// Находит стиль по имени
        /// </summary>
        /// <param name="Name">Имя стиля</param>
        /// <returns>найденный стиль или null</returns>
        public RStyle Find(string Name)
        {
            try
            {
                // Returns the first match. Names are not checked for uniqueness in this
                // collection, and every exception becomes null.
                return this.First(x => x.Name == Name);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Полный клон коллекции стилей
        /// Создается новый объект со ссылками на новые объекты RStyle, и так же создаются их копии 
        /// Клонируются атрибуты и все загруженные настройки из базы
        /// </summary>
        /// <returns>Копия объекта</returns>
        public RStyleCollection Clone()
        {
            // Built without loading, so the clone holds exactly the copied styles, including
            // unsaved ones.
            RStyleCollection _New = new RStyleCollection();
            _New.SettingID = SettingID;
            foreach (var item in this)
                _New.Add(item.Clone());

            return _New;
        }
    }
}
