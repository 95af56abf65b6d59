/*
 * Represents a business event stored through attribute-driven mapping: the class attributes bind
 * columns c54obid and c54name to the inherited ID and Name, and the property attributes bind
 * c54evty and c54ctid to the private EVTY and CTID properties. Each getter calls CheckLoad before
 * returning its field, and each setter stores the value and raises a change notification.
 * EventType turns the stored numeric code into an item of a standard collection and writes that
 * item's ID back.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Core.Communication.CommunicationProvider;
using QUARATOR.Core.Communication.SaveProvider;
using QUARATOR.Core.RSavedPropertiesSupport;

namespace QUARATOR.Common
{
    /// <summary>
    /// Объект "Бизнес-событие" предназначен для определения подробной информации о бизнес-событии, которое может возникнуть по окончании операционного дня
    /// </summary>
    [RSavedClassPropertyAttribute("c54obid", "", "ID")]
    [RSavedClassPropertyAttribute("c54name", "", "Name")]
    [RLoadProcedureAttribute("DUMMY", AutoAddErrorParam = false)]
    public class RBusinessEvent : RObject
    {
        /// <summary>
        /// Holds the raw event type code. It stays 0 until it is loaded or set.
        /// </summary>
        private Decimal eVTY;
        private Decimal? cTID;

        #region конструкторы

        public RBusinessEvent() : base()
        {
        }

        #endregion

        #region свойства

        [RSavedPropertyAttribute("c54evty")]
        private Decimal EVTY
        {
            get
            {
                CheckLoad();
                return eVTY;
            }
            set
            {
                eVTY = value;
                NotifyPropertyChanged("EVTY");
            }
        }

        [RSavedPropertyAttribute("c54ctid")]
        private Decimal? CTID
        {
            get
            {
                CheckLoad();
                return cTID;
            }
            set
            { 
                cTID = value; 
                NotifyPropertyChanged("CTID");
            }
        }

        public RStandardCollectionItem EventType
        {
            get
            {
                CheckLoad();
                // Looks the item up by EVTY converted to Int32, so a code of 5 becomes
                // FindByID(5). Convert.ToInt32 rounds a fractional decimal and throws
                // OverflowException outside the Int32 range.
                return RStandardCollectionPull.
                    GetStandardCollection(RStandardCollectionTypes.C217_RUL_EventType).FindByID(Convert.ToInt32(EVTY));
            }
            set
            {
                // Assigning null leaves EVTY unchanged, but the EventType notification is still
                // raised.
                if (value != null)
                    EVTY = value.ID;
                NotifyPropertyChanged("EventType");
            }
        }

        #endregion

    }
}
