/*
 * Test view model that loads the "TypicalOperation" report into a collection and exposes it with
 * optional grouping and a window height. Initialize fills the collection synchronously before base
 * initialisation runs. Each read of SQLCollection creates a fresh view, and IsGrouping raises a
 * change for SQLCollection so bindings fetch a new view with or without the groups.
 */
using System.ComponentModel;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.PresentationCore;
using QUARATOR.TypeManager.REPORT;
using QUARATORReports.РТиповаяХозяйственнаяОперация;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.View.Core
{
    public class SizeToContentTestViewModel : RBaseEditablePhaseViewModel
    {
        bool m_bProtocol;
        CYDALIXCollection m_SQLCollection;
        bool m_IsGrouping;
        public SizeToContentTestViewModel(IActivity activity) : base(activity) { }


        protected override void Initialize()
        {
            // Заполняем коллекцию SQL запросов 
            CydaLixReport m_Report;
            m_Report = CydaLixReport.GetReport("TypicalOperation");

            m_SQLCollection = new CYDALIXCollection(m_Report);

            m_SQLCollection.Fill();
            base.Initialize();
        }

        /// <summary>
        /// When IsGrouping is on, rows are grouped by T11OGRD, then by T11OPAU within each group. A
        /// new view per read means groups added here never pile up on an earlier view.
        /// </summary>
        public ICollectionView SQLCollection
        {
            get 
            {
                ICollectionView collectionView = m_SQLCollection.CreateView();
                if (IsGrouping)
                {
                    collectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("T11OGRD"));
                    collectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("T11OPAU"));
                }
                return collectionView; 
            }
        }

        public bool IsGrouping
        {
            get
            {
                return m_IsGrouping;
            }
            set
            {
                m_IsGrouping = value;
                this.RaisePropertyChanged(() => IsGrouping);
                this.RaisePropertyChanged(() => SQLCollection);
                
            }
        }

        public bool IsProtocolShow
        {
            get
            {
                return m_bProtocol;
            }
            set
            {
                m_bProtocol = value;
                // Raised by name so bindings re-read Height along with IsProtocolShow.
                RaisePropertyChanged("Height");
                this.RaisePropertyChanged(() => IsProtocolShow);
            }
        }

        /// <summary>
        /// 400 when the protocol is shown, 150 otherwise. Assignments are ignored, so the value
        /// depends only on IsProtocolShow.
        /// </summary>
        public double Height
        {
            get
            {
                return IsProtocolShow ? 400 : 150;
            }
            set
            { }
        }
    }
}
