using System;
using System.ComponentModel;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс базового бизнес объекта
    /// </summary>
    public interface IBaseObject :
        IComparableObject,
        ICloneable,
        INotifyPropertyChanged,
        IValidateableObject,
        IXmlSerialaze
    {
        /// <summary>
        /// Загружен из базы
        /// </summary>
        bool IsLoaded { get; }
        /// <summary>
        /// Новый         
        /// </summary>
        bool New { get; set; }
        /// <summary>
        /// Удален      
        /// </summary>
        bool Deleted { get; set; }
        /// <summary>
        /// Изменен     
        /// </summary>
        bool Changed { get; }
        /// <summary>
        /// Требуется ли пользовательская валидация
        /// </summary>
        bool NeedUserValidate { get; set; }
        /// <summary>
        /// Укказывает, что метод Save() для данного объекта уже был вызван
        /// </summary>
        bool IsSaveAlreadyCalled { get; set; }
        /// <summary>
        /// Загрузить  
        /// </summary>
        void Load(IDataRecord rec);
        /// <summary>
        /// Загрузить  
        /// </summary>
        void Load();
        /// <summary>
        /// Загрузить  
        /// </summary>
        void Load(IRSaveProvider provider);
        /// <summary>
        /// Сохранить  
        /// </summary>
        void Save(IRSaveProvider provider);
        /// <summary>
        /// Удалить    
        /// </summary>
        void Delete(IRSaveProvider provider);
        /// <summary>
        /// Обновить
        /// </summary>
        void Refresh();

        /// <summary>
        /// Требует ли данный объект сохранения
        /// </summary>
        bool NeedToSave { get; }
        /// <summary>
        /// Требует ли сохранения именно самого обьекта, т.е. сохранение свойств
        /// </summary>
        bool IsObjectNeedToSave { get; }

        /// <summary>
        /// Свойство для использования в шаблонах 
        /// </summary>
        bool IsEditMode { get; }

        /// <summary>
        /// Вызывает событие, уведомляющее, что 
        /// свойство NeedToSave изменилось
        /// </summary>
        void RaiseNeedToSavePropertyChanged();

        /// <summary>
        /// Merge takes the source object and a MergeMode; Replace overwrites this object with the
        /// source, while KeepUsersMetadata keeps what the user already has. Callers choose the
        /// mode, so the same source can give different results.
        /// </summary>
        void Merge(IBaseObject source, MergeMode mode);
    }

}
