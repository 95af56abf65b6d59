using System;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.ABS.Interfaces;

namespace QUARATOR.AnalyticalSign.Models
{
	/// <summary>
	/// Object RReportDescriptionContent
	/// Bridges RReportDescription and RCorrespondence and establishes content therewithin
	/// </summary>
	[RSavedProcedure("ANALYTICAL_SIGN.SaveReportFormContent")]
	[RLoadProcedure("ANALYTICAL_SIGN.GetReportFormContent")]
	[RDeleteProcedure("ANALYTICAL_SIGN.DeleteReportFormContent")]
	[RSavedClassProperty("F04COMM", "p_sCOMM", "Name")]
	[RSavedClassProperty("p_nRCID", "p_nRCID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
	public class RReportDescriptionContent : RObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RReportDescriptionContent"/> class.
		/// </summary>
		public RReportDescriptionContent() : base()
		{
			Initialize();
		}

		public RReportDescriptionContent(RReportDescription p_objReport, IRCorrespondence p_objCorrespondence, RAnalyticalSign p_objAnalyticalSign, string p_sComment = "") : this()
		{
            ReportDescription = p_objReport;
            New = true;
            Correspondence = p_objCorrespondence;
            AnalyticalSign = p_objAnalyticalSign;
            Name = p_sComment;
            DisableAutoLoad = true;
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		protected override void Initialize()
		{
            TypeID = (long)10058M; //For loading at run time
			base.Initialize();
		}

		private decimal m_nReportDescriptionID;
		/// <summary>
		/// Gets or sets the report description ID.
		/// </summary>
		/// <value>The report description ID.</value>
		[RSavedProperty("F04RFID", "p_nRFID")]
		protected decimal ReportDescriptionID
		{
			get
			{
				CheckLoad();
				return m_nReportDescriptionID;
			}
			set
			{
				m_nReportDescriptionID = value;
				NotifyPropertyChanged("ReportDescriptionID");
			}
		}

        public decimal FakeID
        {
            get
            {
                // Composite key, for example sign 7 and correspondence 42 give 7000000042; two
                // records stay distinct only while CorrespondenceID is below 1,000,000,000.
                return AnalyticalSignID * 1000000000M + CorrespondenceID;
            }
        }

	    public bool IsIncomplete
	    {
            get
            {
                // Reading these properties may fetch both linked objects through the factory.
                return Correspondence == null || AnalyticalSign == null;
            }
	    }

		private RReportDescription objReportDescription;
		/// <summary>
		/// Gets or sets the report description.
		/// </summary>
		/// <value>The report description.</value>
		/// <date>10/06/2012 12:20:57</date>
		public RReportDescription ReportDescription
		{
			get
			{
				CheckLoad();
				// An ID of 0 means no link, so nothing is fetched and null is returned. The result
				// is cached until the setter replaces it.
				if (objReportDescription == null && ReportDescriptionID > 0)
				{
					objReportDescription = RBusinessObjectFactory.Current.GetObject(ReportDescriptionID, typeof(RReportDescription)) as RReportDescription;
				}

				return objReportDescription;
			}
			set
			{
				objReportDescription = value;

				// Clearing the link also resets the ID to 0, so the getter cannot fetch the old
				// object back.
				if (value != null)
					ReportDescriptionID = value.ID;
				else
					ReportDescriptionID = 0;

				NotifyPropertyChanged("ReportDescription");
			}
		}

		private decimal m_nAnalyticalSignID;
		/// <summary>
		/// Gets or sets the analytical sign ID.
		/// </summary>
		/// <value>The analytical sign ID.</value>
		[RSavedProperty("F04ASID", "p_nASID")]
		protected decimal AnalyticalSignID
		{
			get
			{
				CheckLoad();
				return m_nAnalyticalSignID;
			}
			set
			{
				m_nAnalyticalSignID = value;
				NotifyPropertyChanged("AnalyticalSignID");
			}
		}

		private RAnalyticalSign objAnalyticalSign;
		/// <summary>
		/// Gets or sets the analytical sign.
		/// </summary>
		/// <value>The analytical sign.</value>
		public RAnalyticalSign AnalyticalSign
		{
			get
			{
				CheckLoad();
				// Fetches only while nothing is cached and the stored ID is positive.
				if (objAnalyticalSign == null && AnalyticalSignID > 0)
				{
					objAnalyticalSign = RBusinessObjectFactory.Current.GetObject(AnalyticalSignID, typeof(RAnalyticalSign)) as RAnalyticalSign;
				}

				return objAnalyticalSign;
			}
			set
			{
				objAnalyticalSign = value;

				if (objAnalyticalSign != null)
					AnalyticalSignID = value.ID;
				else
					AnalyticalSignID = 0;

				NotifyPropertyChanged("AnalyticalSign");
			}
		}

		private decimal m_nCorrespondenceID;
		/// <summary>
		/// Gets or sets the correspondence ID.
		/// </summary>
		/// <value>The correspondence ID.</value>
		/// <date>10/06/2012 12:22:59</date>
		[RSavedProperty("F04LAPI", "p_nLAPI")]
		protected decimal CorrespondenceID
		{
			get
			{
				CheckLoad();
				return m_nCorrespondenceID;
			}
			set
			{
				m_nCorrespondenceID = value;
				NotifyPropertyChanged("CorrespondenceID");
			}
		}

		private IRCorrespondence objCorrespondence;
		/// <summary>
		/// Gets or sets the correspondence.
		/// </summary>
		/// <value>The correspondence.</value>
		/// <date>10/06/2012 12:24:08</date>
		public IRCorrespondence Correspondence
		{
			get
			{
				CheckLoad();
				// Fetches through the interface type; a result that is not an IRCorrespondence
				// comes back as null.
				if (objCorrespondence == null && CorrespondenceID > 0)
				{
					objCorrespondence = RBusinessObjectFactory.Current.GetObject(CorrespondenceID, typeof(IRCorrespondence)) as IRCorrespondence;
				}

				return objCorrespondence;
			}
			set
			{
				objCorrespondence = value;

				if (value != null)
					CorrespondenceID = value.ID;
				else
					CorrespondenceID = 0;

				NotifyPropertyChanged("Correspondence");
			}
		}

		/// <summary>
		/// Performs save data operations.
		/// </summary>
		/// <param name="pConnection">The data connection.</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Records missing either link are skipped without error, so a save call may store
			// nothing.
			if (Correspondence != null && AnalyticalSign != null)
			{
				// Copies the ID again at save time so that an ID the report description received
				// after it was linked is the one stored. ReportDescription must not be null here.
				ReportDescriptionID = ReportDescription.ID;
				base.VirtSave(pConnection);
			}
		}
    }
}
