/*
 * Sends a template string as p_sCCTM to RCARD_NET.CardRange_TestHashTemplate, with
 * AutoAddErrorParam set to true and no error outputs declared here.
 */
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("RCARD_NET.CardRange_TestHashTemplate", AutoAddErrorParam = true)]
    internal class RRangeTestCardHashTemplateService : RExecServiceAdapter
    {
        public RRangeTestCardHashTemplateService(string template) : base()
        {
            this.Template = template;
        }

        [RServiceProperty("p_sCCTM")]
        private string Template { get; set; }

    }
}
