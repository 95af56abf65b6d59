/*
 * Serializes a list of special restrictions into one XML string and sends it to the
 * TYPE_MANAGER.saveSpecialRestrictions service through the nested adapter class.
 * SaveAllSpecialRestrictions builds a root element holding one restriction element per item, with
 * the MBST, INCD, RECV, RECT and REFL values as text children. It then executes the adapter
 * against the caller's provider, together with the separate mbst and incd arguments.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using QUARATOR.Common;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Core.Metadata.AccessRestriction
{
    internal class SpecialRestrictions
    {

        #region Сохранение значений операции

        /// <summary>
        /// Сохранение ограничений на операции
        /// </summary>
        /// <param name="TabsItem_bottom">Ограничения</param>
        public static void SaveAllSpecialRestrictions(long mbst, int incd, IList<ISpecialRestrictionsItem> TabsItem_bottom, IRSaveProvider provider)
        {
            // The document is built in memory and never written anywhere else. An empty list still
            // produces a root element with no children, and that is still sent.
            XmlDocument doc = new XmlDocument();
            XmlElement Arg = doc.CreateElement("root");

            //копирование описаний действий в свои классы для последующего сохранения
            for (int i = 0; i < TabsItem_bottom.Count; i++)
            {
                // Each item maps to exactly one restriction element. The five child elements are
                // appended in a fixed order.
                XmlElement el = doc.CreateElement("restriction");

                XmlElement Mbst = doc.CreateElement("MBST");
                Mbst.InnerText = Convert.ToString(TabsItem_bottom[i].MBST);
                el.AppendChild(Mbst);

                XmlElement Incd = doc.CreateElement("INCD");
                Incd.InnerText = Convert.ToString(TabsItem_bottom[i].INCD);
                el.AppendChild(Incd);

                XmlElement Recv = doc.CreateElement("RECV");
                Recv.InnerText = Convert.ToString(TabsItem_bottom[i].RECV);
                el.AppendChild(Recv);

                XmlElement Rect = doc.CreateElement("RECT");
                Rect.InnerText = Convert.ToString(TabsItem_bottom[i].RECT);
                el.AppendChild(Rect);

                XmlElement Refl = doc.CreateElement("REFL");
                Refl.InnerText = Convert.ToString(TabsItem_bottom[i].REFL);
                el.AppendChild(Refl);

                Arg.AppendChild(el);
            }

            // The root is attached only after all children are built. Without this call the root
            // stays detached and doc.OuterXml would be an empty string.
            doc.AppendChild(Arg);
            // The long and int arguments widen to decimal exactly, so no precision is lost before
            // the service call.
            saveSpecialRestrictions s = new saveSpecialRestrictions(doc.OuterXml, (decimal)mbst, (decimal)incd);
            s.Execute(provider);
        }

        [RServiceName("TYPE_MANAGER.saveSpecialRestrictions", AutoAddErrorParam = false)]
        private class saveSpecialRestrictions : RExecServiceAdapter
        {
            public saveSpecialRestrictions(string nXMLSTR, decimal nMBST, decimal nINCD)
            {
                XMLSTR = nXMLSTR;
                MBST = nMBST;
                INCD = nINCD;
            }

            /// <summary>
            /// Declared with the Clob database type, so the whole XML text is passed as one CLOB
            /// value.
            /// </summary>
            [RServiceProperty("XMLSTR", OutDbType = DbParameterType.Clob)]
            public string XMLSTR
            {
                get;
                set;
            }

            [RServiceProperty("MBST")]
            private decimal MBST
            {
                get;
                set;
            }

            [RServiceProperty("INCD")]
            private decimal INCD
            {
                get;
                set;
            }
        }
        #endregion
    }
}
