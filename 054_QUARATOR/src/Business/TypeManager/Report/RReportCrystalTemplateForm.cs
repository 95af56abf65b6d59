/*
 * Template form for Crystal .rpt files. The constructor sets IsCrystalTemplate, and that base
 * setter also sets the file-template bit and clears the Excel, Word and Gupta bits. It adds a
 * saved preferred Crystal version, which is read from the R05INFO column during loading. It offers
 * a fixed list of seven export formats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Reports;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RReportCrystalTemplateForm : RReportTemplateForm
    {
        private ReadOnlyCollection<RAvailableExportFormats> _availableExportFormats;

        [RSavedProperty("", "PreferredCrystalVersion")]
        public string PreferredCrystalVersion
        {
            get { return m_sPreferredCrystalVersion; }
            // Raises the generic Changed notification rather than one named after this property.
            set
            {
                m_sPreferredCrystalVersion = value; 
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Возвращает доступные формы экспорта данных.
        /// </summary>
        public override ReadOnlyCollection<RAvailableExportFormats> AvailableExportFormats
        {
            get
            {
                // Built once on the first read and cached, so every later call returns the same
                // read-only instance.
                if (_availableExportFormats == null)
                {
                    List<RAvailableExportFormats> result = new List<RAvailableExportFormats>();
                    result.Add(RAvailableExportFormats.PackageCompleteEditable);
                    result.Add(RAvailableExportFormats.TxtWindows);
                    result.Add(RAvailableExportFormats.Pdf);
                    result.Add(RAvailableExportFormats.Xls);
                    result.Add(RAvailableExportFormats.XlsData);
                    result.Add(RAvailableExportFormats.Rtf);
                    result.Add(RAvailableExportFormats.Doc);
                    _availableExportFormats = new ReadOnlyCollection<RAvailableExportFormats>(result);
                }
                return _availableExportFormats;
            }
        }
        public RReportCrystalTemplateForm(CydaLixReport report) : base(report)
        {
            this.IsCrystalTemplate = true;
            templateFileFilter = "Crystal  rpt |*.rpt";
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // Base loading runs first, so ID, name, template file and sort are filled before the
            // version. After that, SetDinProp runs without the ForEdit check the base applies, and
            // New is cleared again.
            base.VirtLoad(row);
            object value;
            value = row["R05INFO"];
            if (value != DBNull.Value)
                PreferredCrystalVersion = (string) value;
          
            this.SavedPropColl.SetDinProp(this);
            this.New = false;
        }
    }
}
