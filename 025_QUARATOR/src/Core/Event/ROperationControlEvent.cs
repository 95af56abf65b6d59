/*
 * Event for an operation being opened or rolled back. It accepts only those two types and reads an
 * optional ComputerName element from the first object's extra XML into DestComputerName. The first
 * object's ID serves as the operation ID.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace QUARATOR.Core.Event
{
    internal class ROperationControlEvent : RControlEvent, IOperationControlEvent
    {
        //внутренний атрибут (остаток - пережиток прошлого)
        private string m_sDestCompName;

        //конструктор

        public ROperationControlEvent(REventType eventType
                       , long sourceWorkstationID
                        , IList<IEventObject> objects)
            : base(eventType, sourceWorkstationID, objects)
        {
            // Runs after the base constructor, so an empty object list has already failed there
            // before this type check.
            if (eventType != REventType.OperationOpened && eventType != REventType.OperationRollbacked)
                throw new ArgumentException();

            // Requires objects[0] to be an REventObject, and dereferences its AddInfo without a
            // null check, so the XML must be present.
            REventObject oRObject = (REventObject)objects[0];
            // ComputerName is looked up as a direct child of AddInfo; when absent,
            // DestComputerName stays null.
            XmlNode addInfo = oRObject.AddInfo.SelectSingleNode("ComputerName");
            if (addInfo != null)
                this.DestComputerName = addInfo.InnerText;
        }

        public string DestComputerName
        {
            get
            {
                return m_sDestCompName;
            }
            private set
            {
                m_sDestCompName = value;
            }
        }

        public bool IsRollback
        {
            get
            {
                return this.EventType == REventType.OperationRollbacked;
            }
        }

        #region IOperationControlEvent Members

        /// <summary>
        /// The operation is identified by the first object's ID.
        /// </summary>
        long IOperationControlEvent.OperationID
        {
            get { return this.ObjectID; }
        }

        #endregion        
    }
}
