using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.XamlControls.SpecialControls.ObjectLinks;

namespace QUARATOR.XamlControls.SpecialControls.ObjectLinks
{
	public class CellTemplateSelector : DataTemplateSelector
	{
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            // Any item that is not an object link makes the cast throw, and a null item returns a
            // null template.
            IObjectLink link = (IObjectLink)item;
            DataTemplate template = null;
            if (link != null)
            {
                if (link.Member.MetadataObject != null)
                {
                    // The member's metadata object builds the template for that member; with no
                    // metadata object, an empty template is used.
                    template = link.Member.MetadataObject.GetLinkDataTemplate(link.Member);
                }
                else
                {
                    template = new DataTemplate();
                }
            }

            return template;
        }

	}

}
