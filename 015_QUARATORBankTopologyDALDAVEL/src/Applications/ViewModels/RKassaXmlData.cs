/*
 * Describes an XML ROWSET of ROW elements, each deserialized into an RKassa with ID, NAME and a
 * numeric MOD. The Day and Night flags are excluded from XML and are mutually exclusive when set
 * through their properties. SetMOD and GetMOD convert between MOD and these flags in each
 * direction.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Common;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс для хранения служебных данных "касс"
    /// </summary>
    [Serializable]
    [XmlRoot("ROWSET")]
    public class DepRowSet
    {
        /// <summary>
        /// Repeated ROW elements sit directly under ROWSET and are collected into this array
        /// without any wrapping element.
        /// </summary>
        [XmlElement(ElementName = "ROW")]
        public RKassa[] Rows { get; set; }
    }

    [Serializable]
    public class RKassa : RObject
    {
        [XmlElement(ElementName = "ID")]
        public decimal ID { get; set; }

        [XmlElement(ElementName = "NAME")]
        public string NAME { get; set; }

        [XmlElement("MOD")]
        public decimal MOD { get; set; }

        /// <summary>
        /// Writing this public field directly skips both the mutual exclusion and the change
        /// notifications that the Day property provides.
        /// </summary>
        [XmlIgnore]
        public bool day;
        [XmlIgnore]
        public bool Day
        {
            get { return day; }
            // Setting true clears Night through its setter, which raises its own notifications.
            // The cascade only ever passes false, so it stops after one step. Setting false leaves
            // Night as it is.
            set { day = value; if (value) Night = false; NotifyPropertyChanged(() => Night); NotifyPropertyChanged(() => Day); }
        }
        [XmlIgnore]
        public bool night;
        [XmlIgnore]
        public bool Night
        {
            get { return night; }
            set { night = value; if (value) Day = false; NotifyPropertyChanged(() => Night); NotifyPropertyChanged(() => Day); }
        }

        /// <summary>
        /// Writes the fields, not the properties, so no change notifications are raised. MOD 2
        /// gives night only, 1 gives day only, and 0 clears both. Any other value leaves the flags
        /// untouched. Convert.ToInt32 rounds a fractional MOD to the nearest even integer.
        /// </summary>
        public void SetMOD()
        {
            switch (Convert.ToInt32(MOD))
            {
                case 2: night = true; day = false; break;
                case 1: night = false; day = true; break;
                case 0: night = false; day = false; break;
            }
        }
        /// <summary>
        /// Reverse of SetMOD: night alone gives 2, day alone gives 1, and neither or both give 0.
        /// The code is only returned; MOD itself is not updated.
        /// </summary>
        public int GetMOD()
        {
            if (night && !day) 
                return 2;
            else 
                if (!night && day)
                    return 1;
                else
                    return 0;
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
        }
    }
}
