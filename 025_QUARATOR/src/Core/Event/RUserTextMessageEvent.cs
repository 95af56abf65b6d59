/*
 * User text message event, built on the targeting lists that the base class parses. It reads the
 * TextMessage element of the first object's extra XML for the modal flag, the sending user and the
 * message text. The user and the workstation are loaded through the environment's business object
 * factory, where -1 stands for the current user or workstation.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Core.Event
{
    internal class RUserTextMessageEvent : RTargetingEvent, IUserTextMessageEvent
    {
        #region Закрытые поля

        private bool m_IsModal;
        private string m_sMessage;
        private IUser m_SourceUser;

        #endregion

        public RUserTextMessageEvent(REventType eventType
           , long sourceWorkstationID
            , IList<IEventObject> objects)
            : base(eventType, sourceWorkstationID, objects)
        {
            // Runs only after the base constructor has already parsed the targeting XML.
            if (eventType != REventType.UserMessage)
                throw new ArgumentException();

            REventObject oRObject = (REventObject)objects[0];
            // TextMessage must be a direct child of AddInfo; if it is missing, rootNode is null
            // and reading its attributes throws.
            XmlNode rootNode = oRObject.AddInfo.SelectSingleNode("TextMessage");
            foreach (XmlAttribute attr in rootNode.Attributes)
            {
                string attrName = attr.Name;
                // The attribute name is matched ignoring case. Convert.ToBoolean accepts
                // "true"/"false" in any case and throws on other text. IsModal stays false when
                // the attribute is absent.
                if (string.Compare(attrName, "IsModal", true) == 0)
                {
                    m_IsModal = Convert.ToBoolean(attr.Value);
                }
            }
            {
                // SourceUserID is optional, but when present it must parse as a long. A value of
                // -1 is replaced by the current user's ID before loading. If the factory does not
                // return an IUser, SourceUser stays null.
                XmlNode node = rootNode.SelectSingleNode("SourceUserID");
                if (node != null)
                {
                    long userID = long.Parse(node.InnerText);
                    if (userID == -1)
                        userID = (long)QUARATOR.Common.REnvironment.Current.User.ID;
                    m_SourceUser = QUARATOR.Common.REnvironment.Current.BusinessObjectFactory.GetObject((Decimal)userID, typeof(IUser)) as IUser;
                }
            }
            // The first CDATA child becomes the message, and plain text children are ignored, so
            // Message is null without a CDATA section.
            foreach (XmlNode childNode in rootNode.ChildNodes)
            {
                XmlCDataSection cdataPurpose = childNode as XmlCDataSection;
                if (cdataPurpose != null)
                {
                    m_sMessage = cdataPurpose.Value;
                    break;
                }
            }
        }

        #region IUserTextMessageEvent members

        public bool IsModal
        {
            get
            {
                return m_IsModal;
            }
        }

        public IUser SourceUser
        {
            get
            {
                return m_SourceUser;
            }
        }

        public IWorkstation SourceWorkstation
        {
            get
            {
                // Resolved on every read rather than cached, with -1 standing for the current
                // workstation.
                decimal wsID = (decimal)this.SourceWorkstationID;
                if (wsID == -1)
                    wsID = (decimal)QUARATOR.Common.REnvironment.Current.Workstation.ID;
                return QUARATOR.Common.REnvironment.Current.BusinessObjectFactory.GetObject<IWorkstation>(wsID);
            }
        }

        public string Caption
        {
            get
            {
                return "Сообщение";
            }
        }

        public string Message
        {
            get
            {
                return m_sMessage;
            }
        }

        #endregion        
    }
}
