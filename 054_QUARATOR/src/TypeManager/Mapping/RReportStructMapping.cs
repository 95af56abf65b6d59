/*
 * Specialises the mapping header to link a report with a structure type. The report's short name
 * is stored in SecondObjectId and the structure's id in FirstObjectID, as text. Report and Struct
 * are looked up lazily from those values and cached, and a failed lookup is recorded as an error
 * on the property instead of being thrown. Setting the short name or the id clears the matching
 * cache, and AddMapping adds items that pair structure attributes with report parameters.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Mapping
{
    public class RReportStructMapping : RMappingBase
    {
        /// <summary>
        /// When lookup fails, the error is recorded under "Report" and null is returned. _report
        /// stays null, so each later read tries the lookup again, and a success removes the error.
        /// </summary>
        public IReport Report
        {
            get
            {
                CheckLoad();
                if (_report == null)
                {
                    try
                    {
                        _report = CydaLixReport.GetReport(SecondObjectId);
                        RemoveError("Report");
                    }
                    catch (Exception ex)
                    {
                        AddError("Report", "", true, ex.Message);
                    }
                }
                return _report;
            }
            // This setter only passes the short name on. The ReportShortName setter then clears
            // _report, so the object assigned here is not kept, and the next read looks the report
            // up again by its short name.
            set
            {
                _report = value;
                if (_report != null)
                {
                    ReportShortName = _report.ShortName;
                }
                else
                {
                    ReportShortName = null;
                }
            }
        }

        public string ReportShortName 
        { 
            get
            {
                return SecondObjectId;
            }
            set
            {
                SecondObjectId = value;
                _report = null;
                RaisePropertyChanged(() => Report);
            }
        }

        private IReport _report;
        private IType _struct;
        public IType Struct
        {
            get
            {
                CheckLoad();
                // An id of 0 means no structure, so no lookup is made and null is returned. Only
                // RTypeDeclarationNotFoundException is turned into an error on "Struct". Any other
                // exception still propagates.
                if (_struct == null && StructId!=0)
                {
                    try
                    {
                        _struct = RTypePull.GetTypeDeclaration(StructId);
                        RemoveError("Struct");
                    }
                    catch (RTypeDeclarationNotFoundException ex)
                    {
                        AddError("Struct", "", true, ex.Message);
                    }
                }
                return _struct;
            }
            set
            {
                _struct = value;
                if (_struct == null)
                {
                    StructId = 0;
                }
                else
                {
                    StructId = (long)_struct.ID;
                }
            }
        }

        /// <summary>
        /// Stored as text in FirstObjectID. For example, FirstObjectID "42" gives 42, and a null
        /// string gives 0, which Struct treats as no structure.
        /// </summary>
        public long StructId
        {
            get
            {
                return Convert.ToInt64(FirstObjectID);
            }
            set
            {
                FirstObjectID = value.ToString();
                _struct = null;
                RaisePropertyChanged(() => Struct);
            }
        }
        /// <summary>
        /// Every constructor goes through this one, so each instance gets TypeID 1016. That value
        /// is sent as MappingType when the mapping is saved.
        /// </summary>
        private RReportStructMapping()
            : base()
        {
            TypeID = 1016;
        }

        public RReportStructMapping(decimal id)
            : this()
        {
            ID = id;
        }

        public RReportStructMapping(string reportShortName, long structId)
            : this()
        {
            ReportShortName = reportShortName;
            StructId = structId;
        }

        /// <summary>
        /// The new item has no owner yet. It gets this mapping as owner when the collection-changed
        /// handler runs on Add. The attribute's ShortName goes on the first, structure side and the
        /// report parameter's Name on the second, report side.
        /// </summary>
        public void AddMapping(IReportParameter repParam, IAttribute attribute)
        {
            RMappingItem mapItem = new RMappingItem();
            mapItem.FirstObjectParamName = attribute.ShortName;
            mapItem.SecondObjectParamName = repParam.Name;
            MappingItems.Add(mapItem);
        }


    }
}
