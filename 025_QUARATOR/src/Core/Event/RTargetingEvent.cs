/*
 * Control event for operation close and checking requests, and the base for user messages. It
 * reads colon-separated login and computer lists from the first object's extra XML into two
 * case-insensitive sets. When the XML or an element is missing, the corresponding set stays empty.
 * Subclasses add their own parsing after this constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.Event
{
    internal class RTargetingEvent : RControlEvent, ITargetingEvent
    {
        //внутренняя инфорация для целевого распространения
        private ICollection<string> m_DestinationLogins; //tag = Login
        private ICollection<string> m_DestinationComputers; //tag = Comp

        public RTargetingEvent(REventType eventType
                        , long sourceWorkstationID
                         , IList<IEventObject> objects)
            : base(eventType, sourceWorkstationID
                 , objects)
        {
            // Case-insensitive sets merge entries such as "Admin" and "admin". Both sets are
            // always created, so callers get empty collections rather than null.
            m_DestinationLogins = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            m_DestinationComputers = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            REventObject oRObject = (REventObject)objects[0];
            if (oRObject.AddInfo != null)
            {
                // The '//' path searches from the root of AddInfo's node tree, so a Login element
                // at any depth matches; only the first one found is used.
                XmlNode addInfo = oRObject.AddInfo.SelectSingleNode("//Login");
                if (addInfo != null)
                {
                    string DestLogins = addInfo.InnerText;
                    // A blank value or exactly "ALL" leaves the set empty. Otherwise the value is
                    // split on ':', so "ann:bob" gives {ann, bob}, and empty pieces from "::" are
                    // stored as empty strings.
                    if (!string.IsNullOrWhiteSpace(DestLogins) && DestLogins != "ALL")
                    {
                        string[] strsDestLogins = DestLogins.Split(':');
                        foreach (string Login in strsDestLogins)
                        {
                            m_DestinationLogins.Add(Login);
                        }
                    }
                }

                XmlNode addInfo1 = oRObject.AddInfo.SelectSingleNode("//Comp");
                if (addInfo1 != null)
                {
                    string DestComp = addInfo1.InnerText;
                    // Unlike logins, "ALL" has no special meaning here and would be stored as a
                    // computer name.
                    if (!string.IsNullOrWhiteSpace(DestComp))
                    {
                        string[] strsDestComp = DestComp.Split(':');
                        foreach (string Comp in strsDestComp)
                        {
                            m_DestinationComputers.Add(Comp);

                        }
                    }
                }
            }
        }

        public ICollection<string> DestinationLogins
        {
            get { return m_DestinationLogins; }
        }

        public ICollection<string> DestinationComputers
        {
            get { return m_DestinationComputers; }
        }
    }
}
