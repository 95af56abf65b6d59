using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using System.Data;
using QUARATOR.Core.RSavedPropertiesSupport;
using QUARATOR.Core.Communication.SaveProvider;
using QUARATOR.Core.Communication.ReadProvider;
using QUARATOR.Core;
using QUARATOR.Core.RSavedPropertiesSupport.SavedPropertyAttributes;
using QUARATOR.Core.Communication.CommunicationProvider;
using QUARATOR.Business.TypeManager.Report;
using System.Collections;


namespace QUARATOR.Common
{
    /// <summary>
    /// Объектно-ориентированная коллекция бизнес объектов
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class RObjectCollection<T> : RBaseObjectCollection<T>
        where T : IObject
    {
        public RObjectCollection()
        {

        }

        

        /// <summary>
        /// Конструктор для использования в отчётах
        /// </summary>
        /// <param name="report"></param>
        public RObjectCollection(IReport report) : base(report) { }

        public RObjectCollection(IEnumerable<T> coll) : base(coll) { }

        public string ColID { get { return ReadDefine.ColID; } }

        /// <summary>
        /// Возвращает индификатор типа объекта
        /// </summary>
        public string ColTypeID {
            get { return ReadDefine.ColTypeID; } 
        }

        /// <summary>
        /// Создание объекта коллекции
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        protected override T CreateObject(IDataRecord reader)
        {
            //фабрика используется неявно - пробрасывает вызов в RObject
            T result;
            // A collection whose read definition has no type column passes typeID 0, so the
            // factory picks the object by typeof(T).
            if (ColTypeID != String.Empty)
            {
                result = (T)RObject.CallFactory(Convert.ToDecimal(reader[ColID]), Convert.ToInt64(reader[ColTypeID]), typeof(T));

            }
            else
            {
                result = (T)RObject.CallFactory(Convert.ToDecimal(reader[ColID]), 0, typeof(T));

            }



            // Each created object is filled from the current row immediately, so the reader must
            // still be on that row.
            result.Load(reader);

            return result;
           
        } 
    }
}
