/*
 * Holds a card-file (parking) record for an external payment, saved and loaded through the
 * procedures named in the attributes and sharing its ID with that payment. The payment, its accept
 * and the remittances paid against it are resolved lazily from that ID and from object links.
 * PayedDocuments orders the linked remittances and writes the running remaining amount into each
 * one's Name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Payment;
using QUARATOR.Interfaces;

namespace QUARATOR.CardFile
{
	/// <summary>Parking document</summary>
	[RSavedProcedure("CARTOTEKA.SaveCartotekaDocument")]
	[RLoadProcedure("CARTOTEKA.GetCartotekaDocument")]
	[RSavedClassProperty("", "p_nNew", "New")]
	[RSavedClassProperty("p_nSEID", "p_nSEID", "ID", LoadOraType = DbParameterType.adInteger, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.Input)]
	public class RCardFileDocument : RObject		// Document <-> RCartotekaDocument -  1 : 1
	{
		public RCardFileDocument() : base()
		{
			Initialization();
		}

		public RCardFileDocument(decimal id) : base(id)
		{
			Initialization();
		}
		/// <summary>
		/// Uses the payment's ID and caches the payment itself, so Document does not fetch it
		/// again.
		/// </summary>
		public RCardFileDocument(RBaseExternalPayment doc): this(doc.ID)
		{
			this.objDocument = doc;
		}

		protected virtual void Initialization()
		{
			// TypeID defaults to 790 only while it is still 0.
			if (TypeID == 0)
				TypeID = 790;
		}

		#region	Properties
		private string m_sFlag;
		[RSavedProperty("U01FLAG", "p_sFLAG")]
		public string Flag
		{
			get { CheckLoad(); return m_sFlag; }
			set { m_sFlag = value; NotifyPropertyChanged("Flag"); }
		}

		// Sum
		private RSum objSum;
		[RSavedProperty("U01SUMM", "p_nSUMM", "AmountInMinimalUnit")]
		public RSum Sum
		{
			// Fetched through StdGet on first read and cached; saved as its AmountInMinimalUnit.
			get { CheckLoad(); if (objSum == null) objSum = (RSum)StdGet(objSum, "Sum"); return objSum; }
			set { objSum = value; NotifyPropertyChanged("Sum"); }
		}
		// Order
		private int m_nOrder;
		[RSavedProperty("U01ORDR", "p_nORDR")]
		public int Order
		{
			get { CheckLoad(); return m_nOrder; }
			set { m_nOrder = value; NotifyPropertyChanged("Order"); }
		}
		private int m_nGroup;

		// State
		private RCardDocumentState m_State;
		[RSavedProperty("U01STAT", "p_nSTAT")]
		private int IntState
		{
			// Saved integer form of State; both properties share m_State.
			get { CheckLoad(); return (int)State; }
			set { State = (RCardDocumentState)value; NotifyPropertyChanged("IntState"); }
		}


		public RCardDocumentState State
		{
			get { CheckLoad(); return m_State; }
			set { m_State = value; NotifyPropertyChanged("State"); }
		}

		public List<RBaseRemittance> PayedDocuments
		{
			get
			{
				// Gathers members of this record's links with typical-link ID 179 as remittances;
				// gives null, not an empty list, when there are none.
				IList<IObjectLink> lnkPayed = ObjectLinkCollection.Where(p => p.TypicalLink.ID == 179).ToList();
				if (lnkPayed.Count > 0)
				{
					List<RBaseRemittance> payed = new List<RBaseRemittance>();
					for (int i = 0; i < lnkPayed.Count; i++)
						payed.Add((RBaseRemittance)lnkPayed[i].Member);

					// Sorted by Date, then CreateDate, so the running balance follows payment
					// order.
					payed = payed.OrderBy(p => p.Date).ThenBy(p => p.CreateDate).ToList<RBaseRemittance>();

					IList<IObjectLink> lnkAccept = Document.ObjectLinkCollection.Where(p => p.TypicalLink.ID == 196).ToList();
					RAcceptDocument accept = null;
					if (lnkAccept.Count > 0)
						accept = lnkAccept[0].Member as RAcceptDocument;


					// Starting amount is the payment's Sum when there is no accept or the accept's
					// TypeID is 804; otherwise the accept's Name parsed and divided by 100, so
					// "150000" gives 1500.
					decimal? amountPay = accept == null || accept.TypeID == 804 ?
						Document.Sum.Amount :
						decimal.Parse(accept.Name) / 100;

					
					for (int i = 0; i < payed.Count; i++)
					{
						// Overwrites each remittance's Name with the balance left after it: from
						// 1500 with payments 500 and 300, the names become "1000" and "700".
						payed[i].Name = (amountPay - payed[i].Sum.Amount).ToString();
						amountPay = amountPay - payed[i].Sum.Amount;
					}

					return payed;
				}
				else return null;
			}
		}
		
		/// <summary>
		/// Neither saved nor loaded; holds only what a caller assigns.
		/// </summary>
		private RBaseExternalPayment objCurrentPayDocument;
		public RBaseExternalPayment CurrentPayDocument
		{
			get { return objCurrentPayDocument; }
			set { objCurrentPayDocument = value; NotifyPropertyChanged("CurrentPayDocument"); }
		}
		
		private RBaseExternalPayment objDocument;
		public RBaseExternalPayment Document
		{
			get 
			{
				// Fetched by this record's own ID as an RBaseExternalPayment, loaded once and then
				// cached.
				if (objDocument == null)
				{
					objDocument = RBusinessObjectFactory.Current.GetObject(this.ID, typeof(RBaseExternalPayment)) as RBaseExternalPayment;
					objDocument.Load();
				}
				return objDocument;
			}
		}

		private RAcceptDocument objAccept;
		public RAcceptDocument Accept
		{
			get
			{
				// Found through GetAcceptByObject on first read; a null result is not cached, so
				// the search runs again on the next read.
				if (objAccept == null)
				{
					objAccept = RAcceptDocument.GetAcceptByObject(Document);
				}
				return objAccept;
			}
			set { objAccept = value; NotifyPropertyChanged("Accept"); }
		}

		#endregion

	}
}
