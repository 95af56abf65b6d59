/*
 * Holds one row of the export object list and links the rows into a tree by parent ID and parent
 * type. Every row keeps a reference to the shared list of all rows and finds its children there on
 * demand. Clearing Export on a row sets Enabled to false on that row and on all its descendants;
 * setting Export again sets Enabled back to true. The export code checks both flags, so a marked
 * object under an unmarked ancestor is left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.OperationInXML.Save
{
    /// <summary>
    /// Класс простой загрузки объекта (имя, id, тип, записать, доступен)
    /// </summary>
    public class SimpleLoadedObject:ObservableObject
    {
        List<SimpleLoadedObject> _allLoadedObject;
        /// <summary>
        /// Список всех объектов
        /// </summary>
        public List<SimpleLoadedObject> AllLoadedObject { get => _allLoadedObject; set => _allLoadedObject = value; }
        /// <summary>
        /// Every object starts marked for export and enabled.
        /// </summary>
        bool _export = true;
        /// <summary>
        /// Признак, записывать ли в файл.
        /// </summary>
        public bool Export
        {
            get => _export;
            set
            {
                // Assigning the same value does nothing, so no cascade or change notification
                // follows.
                if (_export != value)
                {
                    _export = value;
                    DisableChaild(value, new List<SimpleLoadedObject>());
                    RaisePropertyChanged(() => Export);
                }
            }
        }

        /// <summary>
        /// Sets Enabled, not Export, so each descendant keeps its own mark and regains its effect
        /// when the ancestor is marked again. The list of objects already on the current path stops
        /// cycles: if A is the parent of B and B the parent of A, unmarking A disables A, then B,
        /// and the walk stops at A.
        /// </summary>
        private void DisableChaild(bool value, List<SimpleLoadedObject> prevDisabled)
        {
            Enabled = value;
            // A fresh copy is made for each call, so siblings do not share visited entries; only
            // the path from the starting object is tracked.
            List<SimpleLoadedObject> allDisabled = new List<SimpleLoadedObject>();

            allDisabled.AddRange(prevDisabled);
            allDisabled.Add(this);
            foreach (var item in ChaildObjects)
            {
                if (!allDisabled.Contains(item))
                    item.DisableChaild(value, allDisabled);
            }
        }

        List<SimpleLoadedObject> _chaildObjects;
        /// <summary>
        /// Список дочерних объектов
        /// </summary>
        public List<SimpleLoadedObject> ChaildObjects
        {
            get
            {
                // Children are collected once and cached; before AllLoadedObject is set, this
                // returns null.
                if (_chaildObjects == null && AllLoadedObject != null)
                {
                    _chaildObjects = new List<SimpleLoadedObject>();
                    foreach (SimpleLoadedObject row in AllLoadedObject)
                    {
                        if (row.ParentID == ID && row.ParentTypeID == TypeID)
                        {
                            _chaildObjects.Add(row);
                        }
                    }
                }
                return _chaildObjects;
            }
        }

        bool _enabled=true;
        /// <summary>
        /// Доступен ли элемент.
        /// </summary>
        public bool Enabled
        {
            get => _enabled;
            // Only the cascade in this class changes Enabled.
            private set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(() => Enabled);
                }
            }
        }

        RObjectStandardTypes _objectType;
        /// <summary>
        /// Тип объекта
        /// </summary>
        public RObjectStandardTypes ObjectType
        {
            get
            {
                // The numeric TypeID is parsed as the enum. While the result equals the default
                // value, the parse is repeated on every read.
                if (_objectType == default(RObjectStandardTypes))
                   System.Enum.TryParse<RObjectStandardTypes>(TypeID.ToString(), out _objectType);
                return _objectType;
            }
        }
        /// <summary>
        /// Тип объекта
        /// </summary>
        public decimal TypeID { get; private set; }

        /// <summary>
        /// Имя объекта
        /// </summary>
        public string Name { get; private set; }
        

        /// <summary>
        /// ID объекта (из базы)
        /// </summary>
        public decimal ID { get; private set; }

        /// <summary>
        /// Парентский объект.
        /// </summary>
        public decimal ParentID { get; private set; }

        /// <summary>
        /// Парент тайп id
        /// </summary>
        public decimal ParentTypeID { get; private set; }

        /// <summary>
        /// Ссылочный объект
        /// </summary>
        public RefObjectType RefType { get; private set; }

        internal void Load(IDataReader reader)
        {
            // Each column is applied only when it is not DBNull; a null column leaves the property
            // at its default, such as 0 for IDs and null for Name.
            object val = reader["ID"];
            if (val != DBNull.Value)
                ID = Convert.ToDecimal(val);
            val = reader["TYPEID"];
            if (val != DBNull.Value)
                TypeID = Convert.ToDecimal(val);

            val = reader["NAME"];
            if (val != DBNull.Value)
                Name = (Convert.ToString(val));

            val = reader["PARENT_ID"];
            if (val != DBNull.Value)
                ParentID = Convert.ToDecimal(val);

            val = reader["PARENT_TYPE_ID"];
            if (val != DBNull.Value)
                ParentTypeID = Convert.ToDecimal(val);

            // REF_TYPE is cast directly to RefObjectType from the boxed column value.
            val = reader["REF_TYPE"];
            if (val != DBNull.Value)
                RefType = (RefObjectType)(val);
        }
    }
}
