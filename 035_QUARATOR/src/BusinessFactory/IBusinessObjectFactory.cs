using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BusinessFactory
{
    /// <summary>
    /// Интерфейс провайдера бизнес-объектов
    /// </summary>
    public interface IBusinessObjectFactory
    {
        /// <summary>
        /// Возвращает бизнес-объект по ID и типу с параметрами загрузки, задаваемыми по умолчанию
        /// </summary>
        IObject GetObject(decimal objectID, RObjectStandardTypes typeID);

        /// <summary>
        /// Возвращает бизнес-объект по ID и типу с параметрами загрузки, задаваемыми по умолчанию
        /// </summary>
        IObject GetObject(decimal objectID, long typeID);

        /// <summary>
        /// Возвращает бизнес-объект по ID и типу с заданным режимом работы
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="typeID">Тип объекта</param>
        /// <param name="usingMode">Режим работы (влияет на загрузку r-коллекций объекта)</param>
        IObject GetObject(decimal objectID, long typeID, ObjectUsingMode usingMode);

        /// <summary>
        /// Возвращает бизнес-объект по ID и типу с параметрами загрузки, задаваемыми по умолчанию
        /// </summary>
        IObject GetObject(Decimal? objectID, Type type);

        /// <summary>
        /// Возвращает бизнес-объект по ID и типу с параметрами загрузки, задаваемыми по умолчанию
        /// </summary>
        IObject GetObject(decimal objectID, Type type);

        /// <summary>
        /// Метод возвращает объект по образцу (возвращает его или null)
        /// </summary>
        IObject GetObject(IObject searchObject);

        /// <summary>
        /// Возвращает бизнес-объект по ID с параметрами загрузки, задаваемыми по умолчанию
        /// </summary>
        T GetObject<T>(decimal objectID) where T : IObject;

        /// <summary>
        /// Возвращает бизнес-объект по ID с заданным режимом работы
        /// </summary>
        /// <param name="objectID">ID объекта</param>
        /// <param name="usingMode">Режим работы (влияет на загрузку r-коллекций объекта)</param>
        T GetObject<T>(decimal objectID, ObjectUsingMode usingMode) where T : IObject;

        /// <summary>
        /// Создает объект заданного типа
        /// </summary>
        IObject CreateObject(RObjectStandardTypes typeID);

        /// <summary>
        /// Создает объект заданного типа
        /// </summary>
        IObject CreateObject(long typeID);

        /// <summary>
        /// Creates an object of the given type that carries the given id, using the default mode.
        /// </summary>
        IObject CreateObject(decimal id, long typeID);

        /// <summary>
        /// Создает объект заданного типа
        /// </summary>
        IObject CreateObject(decimal id, long typeID, QUARATOR.Common.ObjectUsingMode usingMode);

        /// <summary>
        /// Создает бизнес-объект по заданному типу
        /// </summary>
        object CreateObject(Type objectCreateType);

        /// <summary>
        /// Создает объект указаннного типа
        /// </summary>
        T CreateObject<T>();

        /// <summary>
        /// Создает объект на основе загруженного
        /// </summary>
        T CreateObject<T>(decimal objectID, ObjectUsingMode usingMode) where T : IObject;

        /// <summary>
        /// Создает объек на основе загруженного
        /// </summary>
        T CreateObject<T>(decimal objectID) where T : IObject;
        
        /// <summary>
        /// Создает и загружает пустой объект
        /// </summary>
        IObject GetEmptyObject(System.Type objectType);

        /// <summary>
        /// Создает и загружает пустой объект указанного типа
        /// </summary>
        IObject GetEmptyObject(long typeID);

        /// <summary>
        /// Создает и загружает пустой объект указанного типа
        /// </summary>
        IObject GetEmptyObject(RObjectStandardTypes typeID);

        /// <summary>
        /// Сбрасывает внутренний кэш объектов сохраняя загруженные типовые;
        /// </summary>
        void Reset();

        /// <summary>
        /// Returns every object of type T.
        /// </summary>
        ICollection<T> GetAllObjects<T>() where T : IObject;
    }
}
