/*
 * Defines a schedule type that is loaded, saved and deleted through the stored procedures named in
 * its attributes, which map ID, TypeID and Name to procedure parameters. GetXML and SaveFromXML
 * hand the object to RScheduleTypeXML. The hidden COEX code and the public SystemName item are
 * kept in step, because each setter updates the other. Static lookups for system names and
 * calendars are built on first access and shared by all instances. Validation reports a missing
 * name.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Address;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Тип расписания
    /// </summary>
    [RLoadProcedure("OBJECT_SCHEDULE.ScheduleType_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("OBJECT_SCHEDULE.ScheduleType_Save", CallLoad = false)]
    [RDeleteProcedure("OBJECT_SCHEDULE.ScheduleType_Delete")]

    //Свойства, описывающие Id в объекте и его аргументах для вызова функций Load, Save
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", DeleteName = "p_nOBID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]

    //Свойства, описывающие поля объекта и их соответствие аргументам для вызова функций Load, Save, Delete
    [RSavedClassProperty("C15OBTP", "p_nOBTP", "TypeID", DeleteName = "")]
    [RSavedClassProperty("C15NAME", "p_sNAME", "Name")]
    public class RScheduleType : ROverloadedOnServerObject, IScheduleType
    {
        public RScheduleType(decimal id)
            : base(id)
        {

        }
        public RScheduleType(bool isNew)
            : base(isNew)
        {

        }
        public RScheduleType()
        {
        }
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.ScheduleType);
        }

        string cOEX;

        /// <summary>
        /// Raw code column C15COEX behind SystemName. The getter turns null into an empty string,
        /// and the setter resolves the matching item so that both stay in step.
        /// </summary>
        [RSavedProperty("C15COEX", "p_sCOEX")]
        string COEX
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(cOEX))
                    cOEX = string.Empty;
                return cOEX;
            }
            set
            {
                cOEX = value;
                // A null or empty code maps to the shared EmptySystemName instance instead of a
                // lookup. Any other code is looked up by ID in SystemNameCollection, and the
                // notification is raised for SystemName, the public side.
                if (String.IsNullOrEmpty(cOEX))
                    systemName = EmptySystemName;
                else
                    systemName = SystemNameCollection.FindByID(cOEX);
                RaisePropertyChanged(() => SystemName);
            }
        }
       
        IStandardCollectionItem systemName;
        /// <summary>
        /// Назначение справочника или измерения
        /// </summary>
        public IStandardCollectionItem SystemName
        {
            get
            {
                CheckLoad();
                return systemName;
            }
            set
            {
                systemName = value;
                RaisePropertyChanged(() => SystemName);
                // Both null and the EmptySystemName instance clear the code, so either one leaves
                // COEX empty; any other item contributes its StringID.
                if (systemName == null || systemName == EmptySystemName)
                    cOEX = String.Empty;
                else
                    cOEX = systemName.StringID;
            }
        }

        static IStandardCollection systemNameCollection = null;
        /// <summary>
        /// Справочник СС.СИСТЕМА - Назанчения расписания
        /// </summary>
        public static IStandardCollection SystemNameCollection
        {
            get
            {
                // Built once, on first access. EmptySystemName is inserted at index 0 of the
                // pooled collection and the result is then sorted by StringID, so the sort, not
                // the insert, decides where the empty item ends up.
                if (systemNameCollection == null)
                {
                    var col = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ScheduleTypeSystemNames);
                    col.Insert(0, EmptySystemName);
                    systemNameCollection = new RStandardCollection(col.OrderBy(p => p.StringID));
                }
                return systemNameCollection;
            }
        }

        static IStandardCollectionItem emptySystemName;
        /// <summary>
        /// Пустое значение для назанчения расписания
        /// </summary>
        public static IStandardCollectionItem EmptySystemName
        {
            get
            {
                // Created once and reused, because the SystemName setter recognises the empty
                // choice by reference comparison. A separately built item with the same values
                // would be saved under its own StringID.
                if (emptySystemName == null)
                {
                    emptySystemName = new RStandardCollectionItem(0, "<Не задано>", "", "");
                }
                return emptySystemName;
            }
        }

        static RCalendarsCollection calendars;
        /// <summary>
        /// Коллекция календарей
        /// </summary>
        public static RCalendarsCollection Calendars
        {
            get
            {
                // Loaded from the database on first access, after which RCalendar.Empty is put at
                // index 0. Unlike SystemNameCollection there is no sort afterwards, so the empty
                // calendar stays first.
                if (calendars == null)
                {
                    calendars = new RCalendarsCollection();
                    calendars.Load();
                    calendars.Insert(0, RCalendar.Empty);
                }
                return calendars;
            }
        }
        #region Переопределение методов сохранения в XML, то-есть объект сохраняется в CLOB
        protected override string GetXML()
        {
            RScheduleTypeXML objXMLManager = new RScheduleTypeXML(this);
            return objXMLManager.GetXMLClobContent();
        }

        protected override decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument)
        {
            RScheduleTypeXML objXMLManager = new RScheduleTypeXML(this);
            return objXMLManager.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
        #endregion
        protected override void VirtCheckValueBase(string propName, object propValue, IErrorCollection result)
        {
            // Checks the current Name property, not propValue; any other property name adds no
            // error here.
            if (propName == "Name" && String.IsNullOrEmpty(this.Name))
                result.Add(new RError(RError.TEXT, "Не задано наименование типа расписания"));
        }
    }
    /// <summary>
    /// Коллекция типо расписаний
    /// </summary>
    [RReadCollection("OBJECT_SCHEDULE.ScheduleType_GetListCRS", ColID="C15OBID", AutoAddErrorParam=false, Method=RReadMethod.External)]
    public class RScheduleTypeCollection : RObjectCollection<RScheduleType>
    {
        public RScheduleTypeCollection()
            : base()
        {
        }
        public RScheduleTypeCollection(IEnumerable<RScheduleType> col)
            : base(col)
        {
        }
    }
}
