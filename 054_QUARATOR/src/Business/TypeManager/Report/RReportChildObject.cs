/*
 * Base for objects that belong to a CydaLixReport. Its edit mode follows the owning report while
 * one is attached, and Copy clones an object through an XML round trip.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RReportChildObject : RBaseViewObject
    {
        protected CydaLixReport _report;
        public virtual CydaLixReport Report
        {
            get { return _report; }
            set { _report = value; }
        }

        private bool _forEdit;
        public override bool ForEdit
        {
            get
            {
                // With no report attached, the locally stored flag is returned. The setter always
                // stores locally, so its value only shows while the report is null.
                if (_report == null)
                    return _forEdit;
                else
                    return _report.ForEdit;
            }
            set
            {
                _forEdit = value;
            }
        }

        public RReportChildObject(CydaLixReport report)
        {
            _report = report;
        }
        public RReportChildObject(decimal id)
            : base(id, "")
        {

        }
        public RReportChildObject()
        {

        }

        public virtual RReportChildObject Copy()
        {
            // The object is written to XML and loaded into a new RReportParameter bound to the
            // same report. The copy is therefore an RReportParameter whatever the runtime type of
            // the source.
            var node = AppendToXML(null);
            RReportChildObject copy = new RReportParameter(_report);
            copy.LoadFromXML(node);
            return copy;
        }
    }
}
