using System.ComponentModel;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс Ссылка на объект БОД
    /// </summary>
    public interface IBDObjectReference
    {

        #region Свойстка класса

        /// <summary>
        /// ID - уникальный идентификатор объекта 
        /// </summary>
        [Browsable(true)]
        decimal ID { get; set; }

        /// <summary>
        /// TypeID - уникальный идентификатор типа объекта     
        /// </summary>
        [Browsable(true)]
        long TypeID { get; set; }

        #endregion
    }
}
