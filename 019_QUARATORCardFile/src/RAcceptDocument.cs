/*
 * Holds an accept (surety) record that is saved, loaded and deleted through the stored procedures
 * named in the attributes, with each saved field mapped to a procedure parameter. Field getters
 * call CheckLoad before reading, and setters raise a change notification. Code fields are stored
 * as numbers but also exposed as items of user collections, looked up by ID on every read. The
 * owner is kept as an ID and type pair and resolved through the object factory. A static finder
 * gets the accept for a payment, first from the payment's object links and then through a lookup
 * command.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Payment;
using QUARATOR.Interfaces;

namespace QUARATOR.CardFile
{
	/// <summary>Surety document</summary>
	[RSavedProcedure("ACCEPT.Accept_Save")]
	[RLoadProcedure("ACCEPT.Accept_Get")]
	[RDeleteProcedure("ACCEPT.Accept_Delete")]
	[RSavedClassProperty("p_N79ACID", "p_N79ACID", "ID", LoadOraType = DbParameterType.adInteger, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.adInteger, SavedDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("N79COMM", "p_N79COMM", "Name")]
	[RSavedClassProperty("", "p_New", "New")]
	[RSavedClassProperty("N79OBTP", "p_N79OBTP", "TypeID", DeleteName = "")]
	[RContextParameter(RContextParameter.OPID, "p_N79COPI")]
	[RContextParameter(RContextParameter.OPID, "p_N79OPID")]
	[RContextParameter(RContextParameter.PHID, "p_N79PHID")]
	[RContextParameter(RContextParameter.EMID, "p_N79EMID")]
	public class RAcceptDocument : RObject
	{
		public RAcceptDocument() : base()
		{
			Initialization();
		}

		public RAcceptDocument(bool bNew) : base()
		{
			Initialization();
		}

		public RAcceptDocument(decimal id) : base(id)
		{}

		/// <summary>
		/// Sets defaults: TypeID becomes 894 only while it is still 0, the flag string starts as
		/// "0" so IsPartialPayEnabled has a first character to read, and Number starts empty. The
		/// decimal id constructor does not call this.
		/// </summary>
		protected virtual void Initialization()
		{
			if (TypeID == 0)
				TypeID = 894;
			Properties = "0";
            Number = string.Empty;
		}

		#region	Properties

		private decimal m_nAcceptType;
		[RSavedProperty("N79TYPE", "p_N79TYPE")]
		private decimal AcceptType
		{
			// Getters call CheckLoad before returning the field; setters write the field directly
			// and only raise the notification.
			get { CheckLoad(); return m_nAcceptType; }
			set { m_nAcceptType = value; NotifyPropertyChanged("AcceptType"); }
		}

		private decimal m_nState;
		[RSavedProperty("N79STAT", "p_N79STAT")]
		private decimal IntStatus
		{
			get {CheckLoad();  return m_nState; }
			set { m_nState = value; NotifyPropertyChanged("IntStatus"); }
		}

		private decimal m_nPriority;
		[RSavedProperty("N79PRIO", "p_N79PRIO")]
		public decimal Priority
		{
			get { CheckLoad(); return m_nPriority; }
			set { m_nPriority = value; NotifyPropertyChanged("Priority"); }
		}

		private long m_nMBST;
		[RSavedProperty("N79MBST", "p_N79MBST")]
		private long MBST
		{
			get { CheckLoad(); return m_nMBST; }
			set { m_nMBST = value; NotifyPropertyChanged("MBST"); }
		}

		private decimal m_nMBID;
		[RSavedProperty("N79MBID", "p_N79MBID")]
		private decimal MBID
		{
			get { CheckLoad(); return m_nMBID; }
			set { m_nMBID = value; NotifyPropertyChanged("MBID"); }
		}

		/// <summary>
		/// Cached owner object; it is not saved itself, only through MBID and MBST.
		/// </summary>
		private IObject objOwner;
		public IObject Owner
		{
			get
			{
				CheckLoad();
				// Resolved from the stored MBID and MBST pair on first read and then cached, so
				// later changes to MBID or MBST do not refresh it.
				if(objOwner == null)
					objOwner = RBusinessObjectFactory.Current.GetObject(MBID, MBST);
				return objOwner;
			}
			set
			{
				// Copies the owner's ID and TypeID into MBID and MBST so the pair is saved; the
				// value must be non-null because its members are read.
				objOwner = value;
				MBID = objOwner.ID;
				MBST = objOwner.TypeID;
				NotifyPropertyChanged("Owner");
			}
		}

		private decimal m_nRejectCode;
		[RSavedProperty("N79REJC", "p_N79REJC")]
		private decimal RejectCode
		{
			get {CheckLoad();  return m_nRejectCode; }
			set { m_nRejectCode = value; NotifyPropertyChanged("RejectCode"); }
		}

		private decimal m_nDecisionCode;
		[RSavedProperty("N79DCSN", "p_N79DCSN")]
		private decimal DecisionCode
		{
			get {CheckLoad();  return m_nDecisionCode; }
			set { m_nDecisionCode = value; NotifyPropertyChanged("DecisionCode"); }
		}


		public AcceptState Status	// Состояние поручительства
		{
			// Status and StateID both read and write IntStatus, so setting one changes the other.
			get { return (AcceptState)IntStatus;}
			set { IntStatus = (int)value; NotifyPropertyChanged("Status");}
		}

		public IStandardCollectionItem DecisionCodeItem		// Решение представителя по опротестованному поручительству
		{
			// Each read fetches the AcceptDecisionCode user collection and finds the item whose ID
			// equals DecisionCode converted to int; nothing is cached.
			get { return ((IStandardCollection)
					RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AcceptDecisionCode)).
					FindByID(System.Convert.ToInt32(DecisionCode));
				}
			set
			{
				// A null item stores code 0.
				if (value != null)
					DecisionCode = value.ID;
				else
					DecisionCode = 0;
				NotifyPropertyChanged("DecisionCodeItem");
			}
		}

		public IStandardCollectionItem AcceptTypeItem		// Тип акцепта
		{
			// Same lookup pattern against the AcceptType collection.
			get { return ((IStandardCollection)
					RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AcceptType)).
					FindByID(System.Convert.ToInt32(AcceptType));
				}
			set
			{
				if (value != null)
					AcceptType = value.ID;
				else
					AcceptType = 0;
				NotifyPropertyChanged("AcceptTypeItem");
			}
		}

		public IStandardCollectionItem RejectCodeItem		// Причина отказа от платежа
		{
			// Same lookup pattern against the AcceptRejectCode collection.
			get { return ((IStandardCollection)
					RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AcceptRejectCode)).
					FindByID(System.Convert.ToInt32(RejectCode));
				}
			set
			{
				if (value != null)
					RejectCode = value.ID;
				else
					RejectCode = 0;
				NotifyPropertyChanged("RejectCodeItem");
			}
		}
		private DateTime? m_dtDate;
		[RSavedProperty("N79ACDT", "p_N79ACDT")]
		public DateTime? Date //Дата поручительства
		{
			get { CheckLoad(); return m_dtDate; }
			set { m_dtDate = value; NotifyPropertyChanged("Date");}
		}

		public decimal StateID
		{
			// Raw decimal form of the status, the same value Status casts to AcceptState.
			get { return IntStatus; }
			set { IntStatus = value; NotifyPropertyChanged(() => StateID); }
		}

		private DateTime? m_CreateDate;
		[RSavedProperty("N79CRDT", "p_N79CRDT")]
		public DateTime? CreateDate
		{
			get { CheckLoad(); return m_CreateDate; }
			set { m_CreateDate = value; NotifyPropertyChanged(() => CreateDate); }
		}

		private DateTime? m_BeginDate;
		[RSavedProperty("N79BGDT", "p_N79BGDT")]
		public DateTime? BeginDate
		{
			get { CheckLoad(); return m_BeginDate; }
			set { m_BeginDate = value; NotifyPropertyChanged(() => BeginDate); }
		}

		private DateTime? m_EndDate;
		[RSavedProperty("N79ENDT", "p_N79ENDT")]
		public DateTime? EndDate
		{
			get { CheckLoad(); return m_EndDate; }
			set { m_EndDate = value; NotifyPropertyChanged(() => EndDate); }
		}

		private string m_Number;
		[RSavedProperty("N79NUMB", "p_N79NUMB", SavedSize = 3000)]
		public string Number
		{
			get { CheckLoad(); return m_Number; }
			set { m_Number = value; NotifyPropertyChanged(() => Number); }
		}

		private string m_Properties;
		/// <summary>
		/// Flag string in which each position is one flag; position 0 holds the partial-pay flag.
		/// </summary>
		[RSavedProperty("N79FLAG", "p_N79FLAG", SavedSize = 3000)]
		public string Properties
		{
			get { CheckLoad(); return m_Properties; }
			set { m_Properties = value; NotifyPropertyChanged(() => Properties); }
		}

		public RPartialPayInAcceptInAdvanceGivenOut IsPartialPayEnabled
		{
			get
			{ 
				// Only the first character counts: '1' gives Yes, any other character gives No.
				if (this.Properties[0] == '1')	////#0
					return RPartialPayInAcceptInAdvanceGivenOut.Yes;
				else
					return RPartialPayInAcceptInAdvanceGivenOut.No;
			}
			set
			{
				// Replaces only the first character and keeps the rest: with Properties "10" and
				// value No, the result is "00".
				string valuetToSet = (value == RPartialPayInAcceptInAdvanceGivenOut.Yes ? "1" : "0"); //#0
				this.Properties = valuetToSet + this.Properties.Substring(1); //#0
			}
		}

		#endregion

		//Method return the accept-object by the transfer document
		public static RAcceptDocument GetAcceptByObject(IObject owner)
		{
			// Stays null when owner is null or no accept is found either way.
			RAcceptDocument result = null;
			if (owner != null)
			{
				// The owner is fetched again by its ID and TypeID as an RBaseExternalPayment, and
				// its links are searched for the first one whose typical-link ID is 196.
				RBaseExternalPayment payment = RBusinessObjectFactory.Current.GetObject(owner.ID, owner.TypeID) as RBaseExternalPayment;
				IObjectLink linkToAccept = payment.ObjectLinkCollection.FirstOrDefault(cur => 
					cur.TypicalLink.ID == 196M);

				// The linked Member becomes the result; the cast gives null if it is not an
				// RAcceptDocument.
				if(linkToAccept != null)
					result = linkToAccept.Member as RAcceptDocument;
				else
				{

					// With no link, a command looks up the accept ID for the owner; only a
					// positive ID leads to fetching the RAcceptDocument and loading it explicitly.
					RGetAcceptIDByObject acceptIDCommand = new RGetAcceptIDByObject(owner);
					acceptIDCommand.Execute();
					if (acceptIDCommand.AcceptID > 0)
					{
						result = RBusinessObjectFactory.Current.GetObject(acceptIDCommand.AcceptID, typeof(RAcceptDocument)) as RAcceptDocument;
						result.Load();
					}
				}
			}

			return result;
		}

	}
}
