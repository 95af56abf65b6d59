/*
 * Holds XAML building instructions and produces both the XML of their saved settings and their
 * combined XAML. GetXML creates a root element named after the concrete collection type, fills
 * default headers and then has each item append itself. GetXaml writes items in ascending Order,
 * skipping those without a referenced object. Find returns the first item whose referenced object
 * has the given name, or null.
 */
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Report
{
    public abstract class RXamlBildingInstructionCollection<T> : RBaseViewObjCollection<RXamlBildingInstruction<T>> where T : QUARATOR.Business.Core.IObject
    {
        public virtual string GetXML ()
        {
            var xDoc = new XmlDocument();

            xDoc.LoadXml("<" + this.GetType().Name + "/>");

            foreach (var item in this)
            {
                // Headers are filled before saving, so empty headers are stored as the caption or
                // name.
                item.SetHeader();
                item.AppendToXML(xDoc.DocumentElement);
            }

            return xDoc.DocumentElement.OuterXml;
        }
         
         

        public RXamlBildingInstruction<T> Find(string name)
        {
            foreach (var item in this)
            {
                if(item.RefObject!= null)
                {
                    if (item.RefObject.Name == name)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// SetSaveProp
        /// </summary>
        internal void SetSaveProp()
        {
            foreach (var item in this)
            {
                item.SetSaveProp();
            }
        }
        public virtual   void GetXaml(StringBuilder stringBuilder )
        {

            int i = 0;
            // OrderBy is stable, so items with equal Order keep their collection order.
            foreach (var item in this.OrderBy(e=>e.Order))
            {
                if (item.RefObject != null)
                {
                    item.GetXaml(stringBuilder  ); 
                }
                i++;
            }
        }
        
    }
}
