using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Определяет процедуру сохранения для класса бизнес-объекта
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class RSavedProcedureAttribute: RProcedureAttribute
    {

        /// <summary>
        /// Defaults to false in both constructors, so by default the save procedure itself is
        /// called.
        /// </summary>
        private bool _CallLoad;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="procname">Наименование процедуры сохранения (без префикса LOV_)</param>
        public RSavedProcedureAttribute(string procname)
            : base(procname)
        {
            CallLoad = false;
        }
        /// <summary>
        /// Конструктор для создания процедуры без параметров
        /// </summary>
        /// <param name="t">Тип бизнес-объекта</param>
        public RSavedProcedureAttribute(Type t)
            : base(t)
        {
            CallLoad = false;
        }
        /// <summary>
        /// При сохранении бизнес-объекта выполняется загрузка бизнес-объекта (загрузка свойств), без вызова процедуры сохранения
        /// </summary>
        public bool CallLoad
        {
            get { return _CallLoad; }
            set { _CallLoad = value; }
        }

    }

    /// <summary>
    /// Определяет процедуру сохранения для класса бизнес-объекта
    /// </summary>
    public class RXmlSavedProcedureAttribute : RSavedProcedureAttribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="procname">Наименование процедуры сохранения (без префикса LOV_)</param>
        public RXmlSavedProcedureAttribute(string procname)
            : base(procname)
        {
            // ThisOnly is set for every XML save procedure; its meaning is defined in
            // RProcedureAttribute.
            ThisOnly = true;
        }

        /// <summary>
        /// Использовать для хранения XML данных объекты типа BLOB/CLOB
        /// </summary>
        public bool UseCLOB { get; set; }
    }

    /// <summary>
    /// Определяет процедуру удаления для класса бизнес-объекта
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class RDeleteProcedureAttribute: RProcedureAttribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="procname">Наименование процедуры удаления (без префикса LOV_)</param>
        public RDeleteProcedureAttribute(string procname)
            : base(procname)
        {
        }
        /// <summary>
        /// Конструктор для создания процедуры без параметров
        /// </summary>
        /// <param name="t">Тип бизнес-объекта</param>
        public RDeleteProcedureAttribute(Type t)
            : base(t)
        {
        }
    }

    /// <summary>
    /// Определяет процедуру удаления для класса бизнес-объекта
    /// </summary>
    public class RXmlDeleteProcedureAttribute : RDeleteProcedureAttribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="procname">Наименование процедуры удаления (без префикса LOV_)</param>
        public RXmlDeleteProcedureAttribute(string procname)
            : base(procname)
        {
            // As with the XML save procedure, ThisOnly is always set for XML delete procedures.
            ThisOnly = true;
        }

        /// <summary>
        /// Использовать для хранения XML данных объекты типа BLOB/CLOB
        /// </summary>
        public bool UseCLOB { get; set; }
    }

    /// <summary>
    /// Определяет процедуру сохранения нового 
    /// для класса бизнес-объекта
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class RSavedNewObjectProcedureAttribute : RSavedProcedureAttribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="procname">Наименование процедуры сохранения нового бизнес-объекта (без префикса LOV_)</param>
        public RSavedNewObjectProcedureAttribute(string procname)
            : base(procname)
        {
        }
        /// <summary>
        /// Конструктор для создания процедуры без параметров
        /// </summary>
        /// <param name="t">Тип бизнес-объекта</param>
        public RSavedNewObjectProcedureAttribute(Type t)
            : base(t)
        {
        }
    }

    /// <summary>
    /// Определяет процедуру загрузки
    /// для класса бизнес-объекта
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class RLoadProcedureAttribute : RProcedureAttribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="funcname">Наименование процедуры загрузки бизнес-объекта (без префикса LOV_)</param>
        public RLoadProcedureAttribute(string funcname)
            : base(funcname)
        {
        }
        /// <summary>
        /// Конструктор для создания процедуры без параметров
        /// </summary>
        /// <param name="t">Тип бизнес-объекта</param>
        public RLoadProcedureAttribute(Type t)
            : base(t)
        {
        }
    }
}
