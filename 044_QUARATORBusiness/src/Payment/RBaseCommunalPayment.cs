/*
 * Holds one communal payment record of type 697 that is loaded, saved and deleted through the
 * stored procedures named in the class attributes. Each property is tied to a column read on load
 * and a parameter written on save. Every getter calls CheckLoad first, so any read can trigger the
 * load, and setters store the value and raise change notifications. A payment is loaded either by
 * its own ID or, when built from an operation document, by that document's ID, chosen through
 * LoadMode and LoadSEID. The beneficiary is either a client or a legal entity, and both share one
 * code field, nCCOD. VirtSave saves the current kind of beneficiary, deletes the other kind and
 * writes the surviving ID back into nCCOD before the base save runs.
 */
using System;

using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.CommunalPayment;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Client;



namespace QUARATOR.Business.Payment
{
	/// <summary>
	/// The ID travels as an input on load and as an input-output parameter on save, so a save can
	/// return a new ID to the object.
	/// </summary>
	[RLoadProcedure("LEGAL_PAYMENT.Get_N59_CRS", AutoAddErrorParam = false)]
	[RSavedProcedure("LEGAL_PAYMENT.Save_N59", CallLoad = false)]
	[RDeleteProcedure("LEGAL_PAYMENT.Delete_N59")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Numeric, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Numeric, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("n59obid", "", "ID")]
	[RSavedClassProperty("n59stat", "p_nSTAT", "ApplicationStateID")]
	[RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Numeric, SavedDirection = System.Data.ParameterDirection.Input)]
	public class RBaseCommunalPayment : RBusinessObject, IBaseCommunalPayment
	{
		/// <summary>
		/// Cached related objects stay null until their getters first build them or load them from
		/// the stored IDs.
		/// </summary>
		private RLegalAgree objRecipientAgree;
		private RSum objPaymentSumm;
		private RSum objPayerFee;
		private RSum objRecipientFee;
		private RSum objPeniSumm;
		private AppearanceSourceType objSourceType;
		private RHistoricalClient objBeneficiaryClient;
		/// <summary>
		/// Null means the beneficiary kind has not been worked out yet, and BeneficiaryType
		/// resolves it on first read.
		/// </summary>
		private BeneficiaryTypes? objBeneficiaryType = null;
		private RHistoricalLegal objBeneficiaryLegal;
		private decimal? nAGID;
		private decimal? nSTRF;
		private decimal? nTPRF;
		private decimal? nRTRF;
		private decimal? nSEID;
		private string sPTYP;
		private string sSORT;
		private DateTime? dtDTCR;
		private decimal? nFRID;
		private decimal? nFSID;
		private decimal? nBOPI;
		private string sADPR;
		/// <summary>
		/// Shared code of the current beneficiary, which is a client or a legal entity depending on
		/// BeneficiaryType.
		/// </summary>
		protected decimal? nCCOD;

		public RBaseCommunalPayment(decimal id) : base(id)
		{
			Initialization();
		}

		public RBaseCommunalPayment() : base(false)
		{
			Initialization();
		}

		public RBaseCommunalPayment(bool bNew) : base(bNew)
		{
			Initialization();
		}

		/// <summary>
		/// Initialization runs first because it resets LoadMode and LoadSEID, and the lines after
		/// it overwrite those values. With ID 0 and LoadMode 2, the load looks up the payment by
		/// the document's ID. For example, document ID 5000 gives LoadSEID = 5000.
		/// </summary>
		public RBaseCommunalPayment(IOperationDocument document)
		{
			Initialization();
			LoadMode = 2;
			SetID(0);
			LoadSEID = document.ID;
		}

		/// <summary>
		/// Defaults to loading by the payment's own ID: LoadMode 1, with no source document.
		/// </summary>
		private void Initialization()
		{
			TypeID = GetTypeID;
			LoadMode = 1;
			LoadSEID = 0;
		}

		public static int GetTypeID
		{
			get { return 697; }	
		}

		[RSavedProperty("p_nLoadMode", "", LoadOraType = DbParameterType.Numeric, LoadDirection = System.Data.ParameterDirection.Input)]
		protected decimal LoadMode { get; set; }

		[RSavedProperty("p_nSEID", "", LoadOraType = DbParameterType.Numeric, LoadDirection = System.Data.ParameterDirection.Input)]
		protected decimal LoadSEID { get; set; }

		[RSavedProperty("n59strf", "p_nSTRF")]
		internal virtual decimal? STRF
		{
			get
			{
				CheckLoad();
				return nSTRF;
			}
			set
			{
				nSTRF = value;
				NotifyPropertyChanged(() => STRF);
			}
		}
		
		[RSavedProperty("n59tprf", "p_nTPRF")]
		internal virtual decimal? TPRF
		{
			get
			{
				CheckLoad();
				return nTPRF;
			}
			set
			{
				nTPRF = value;
				NotifyPropertyChanged(() => TPRF);
			}
		}

		[RSavedProperty("n59rtrf", "p_nRTRF")]
		internal virtual decimal? RTRF
		{
			get
			{
				CheckLoad();
				return nRTRF;
			}
			set
			{
				nRTRF = value;
				NotifyPropertyChanged(() => RTRF);
			}
		}

		[RSavedProperty("n59seid", "p_nSEID")]
		public virtual decimal? SEID
		{
			get
			{
				CheckLoad();
				return nSEID;
			}
			set
			{
				nSEID = value;
				NotifyPropertyChanged(() => SEID);
			}
		}

		[RSavedProperty("n59ptyp", "p_sPTYP")]
		internal virtual string PTYP
		{
			// A null or empty value is stored back as string.Empty, so callers never receive null
			// after a read.
			get
			{
				CheckLoad();
				if (string.IsNullOrEmpty(sPTYP))
					sPTYP = string.Empty;
				return sPTYP;
			}
			set
			{
				sPTYP = value;
				NotifyPropertyChanged(() => PTYP);
			}
		}

		[RSavedProperty("n59sort", "p_sSORT")]
		internal virtual string SORT
		{
			get
			{
				CheckLoad();
				if (string.IsNullOrEmpty(sSORT))
					sSORT = string.Empty;
				return sSORT;
			}
			set
			{
				sSORT = value;
				NotifyPropertyChanged(() => SORT);
			}
		}

		[RSavedProperty("n59dtcr", "p_dtDTCR", SavedOraType = DbParameterType.Date, SavedDirection = System.Data.ParameterDirection.InputOutput)]
		public DateTime? CreationDate
		{
			get 
			{
				CheckLoad();
				return dtDTCR; 
			}
			set
			{
				dtDTCR = value;
				NotifyPropertyChanged(() => CreationDate);
			}
		}

		[RSavedProperty("n59soid", "p_nSOID")]
		int SOID
		{
			get
			{
				return (int)SourceType;
			}
			set
			{
				SourceType = (AppearanceSourceType)value;
			}
		}

		public AppearanceSourceType SourceType
		{
			// Like the other getters, this one calls CheckLoad, so reading it before a load
			// triggers the load first.
			get
			{
				CheckLoad();
				return objSourceType;
			}
			set
			{
				objSourceType = value;
				NotifyPropertyChanged(() => SourceType);
			}
		}

		[RSavedProperty("n59frid", "p_nFRID")]
		public decimal? FRID
		{
			get
			{
				CheckLoad();
				return nFRID;
			}
			set
			{
				nFRID = value;
				NotifyPropertyChanged(() => FRID);
			}
		}

		[RSavedProperty("n59fsid", "p_nFSID")]
		public decimal? FSID
		{
			get
			{
				CheckLoad();
				return nFSID;
			}
			set
			{
				nFSID = value;
				NotifyPropertyChanged(() => FSID);
			}
		}

		[RSavedProperty("n59bopi", "p_nBOPI")]
		public decimal? BOPI
		{
			get
			{
				CheckLoad();
				return nBOPI;
			}
			set
			{
				nBOPI = value;
				NotifyPropertyChanged(() => BOPI);
			}
		}

		[RSavedProperty("n59adpr", "p_sADPR")]
		internal virtual string ADPR
		{
			get
			{
				CheckLoad();
				if (string.IsNullOrEmpty(sADPR))
					sADPR = string.Empty;
				return sADPR;
			}
			set
			{
				sADPR = value;
				NotifyPropertyChanged(() => ADPR);
			}
		}

		[RSavedProperty("n59ccod", "p_nCCOD")]
		internal virtual decimal? CCOD
		{
			get
			{
				CheckLoad();
				return nCCOD;
			}
			// Clears the cached client so that the next BeneficiaryClient read rebuilds it from
			// the new code.
			set
			{
				nCCOD = value;
				objBeneficiaryClient = null;
				NotifyPropertyChanged(() => CCOD);
				NotifyPropertyChanged(() => BeneficiaryClient); 
			}
		}

		public BeneficiaryTypes BeneficiaryType
		{
			// The result is computed once and then cached. A code of null or of 0 or less gives
			// Client without calling the service. For example, with nCCOD = 15 the service runs, a
			// result of 900 gives Legal, and a null or any other result leaves Client.
			get
			{
				CheckLoad();
				if (objBeneficiaryType == null)
				{
					objBeneficiaryType = BeneficiaryTypes.Client;
					if (nCCOD != null && nCCOD > 0)
					{
						RGetThirdPartyClientTypeService execAdapter = new RGetThirdPartyClientTypeService(nCCOD.Value);
						execAdapter.Execute();

						if(execAdapter.Result != null && execAdapter.Result == 900)
						{
							objBeneficiaryType = BeneficiaryTypes.Legal;
						}
					}
				}

				return objBeneficiaryType.Value;
			}

			set
			{
				objBeneficiaryType = value;
				RaisePropertyChanged(() => BeneficiaryType);
			}
		}

		public RHistoricalClient BeneficiaryClient
		{
			// When the code is positive and the type is Client, the client is fetched through the
			// factory. Otherwise a new blank client is created, which means this getter never
			// returns null on its own path. Reading it may call the BeneficiaryType service.
			get
			{
				CheckLoad();

				if (objBeneficiaryClient == null)
				{
					if (nCCOD != null && nCCOD > 0 && BeneficiaryType == BeneficiaryTypes.Client)
					{
						objBeneficiaryClient = RBusinessObjectFactory.Current.GetObject(nCCOD.Value, typeof(RHistoricalClient)) as RHistoricalClient;
					}
					else
					{
						objBeneficiaryClient = new RHistoricalClient(true);
						objBeneficiaryClient.Create();
					}
				}

				return objBeneficiaryClient;
			}
			// Keeps nCCOD in step with the assigned object, and assigning null clears the code.
			set
			{
				objBeneficiaryClient = value;
				if (objBeneficiaryClient != null)
					nCCOD = objBeneficiaryClient.ID;
				else
					nCCOD = null;

              
                NotifyPropertyChanged(() => BeneficiaryClient); 
				NotifyPropertyChanged(() => CCOD); 
			}
		}

		/// <summary>
		/// Reads the field instead of the property, so the check never creates a client. The
		/// beneficiary counts as empty when none is cached or when all three name fields are empty.
		/// </summary>
		protected bool IsEmptyBeneficiaryClient()
		{
			return objBeneficiaryClient == null || (string.IsNullOrEmpty(objBeneficiaryClient.NAMF) &&
													string.IsNullOrEmpty(objBeneficiaryClient.NAMI) &&
													string.IsNullOrEmpty(objBeneficiaryClient.NAMO));
		}

		/// <summary>
		/// Mirrors BeneficiaryClient: a positive code of Legal type is loaded through the factory,
		/// and anything else gets a new blank legal object.
		/// </summary>
		public RHistoricalLegal BeneficiaryLegal
		{
			get
			{
				CheckLoad();

				if (objBeneficiaryLegal == null)
				{
					if (nCCOD != null && nCCOD > 0 && BeneficiaryType == BeneficiaryTypes.Legal)
					{
						objBeneficiaryLegal = RBusinessObjectFactory.Current.GetObject(nCCOD.Value, typeof(RHistoricalLegal)) as RHistoricalLegal;
					}
					else
					{
						objBeneficiaryLegal = new RHistoricalLegal(true);
						objBeneficiaryLegal.Create();
					}
				}

				return objBeneficiaryLegal;
			}
			set
			{
				objBeneficiaryLegal = value;

				if (objBeneficiaryLegal != null)
					nCCOD = objBeneficiaryLegal.ID;
				else
					nCCOD = null;

				NotifyPropertyChanged(() => BeneficiaryLegal);
				NotifyPropertyChanged(() => CCOD); 
			}
		}

		/// <summary>
		/// Empty means none is cached, or the name, short name and INN are all empty.
		/// </summary>
		protected bool IsEmptyBeneficiaryLegal()
		{
			return objBeneficiaryLegal == null || (string.IsNullOrEmpty(objBeneficiaryLegal.Name)
				&& string.IsNullOrEmpty(objBeneficiaryLegal.ShortName)
				&& string.IsNullOrEmpty(objBeneficiaryLegal.INN));
		}

		[RSavedProperty("n59agid", "p_nAGID")]
		private decimal? RecipientAgreeID
		{
			get
			{
				CheckLoad();
				return nAGID;
			}
			set
			{
				nAGID = value;
				NotifyPropertyChanged("RecipientAgree");
			}
		}

		public virtual RLegalAgree RecipientAgree
		{
			get
			{
				CheckLoad();

				// The agreement is fetched only once, when an ID exists, and later reads return
				// the cached object.
				if (objRecipientAgree == null && RecipientAgreeID != null)
				{
					objRecipientAgree = RBusinessObjectFactory.Current.GetObject(RecipientAgreeID, typeof(RLegalAgree)) as RLegalAgree;
				}
				return objRecipientAgree;
			}
			set
			{
				objRecipientAgree = value;
				RecipientAgreeID = (objRecipientAgree == null) ? (decimal?)null : objRecipientAgree.ID;
				NotifyPropertyChanged("RecipientAgree");
			}
		}

		/// <summary>
		/// Both attributes feed one RSum: the first carries the currency ID and the second the
		/// amount in minimal units.
		/// </summary>
		[RSavedProperty("n59curc", "p_nCURC", "Currency.ID")]
		[RSavedProperty("n59summ", "p_nSUMM", "AmountInMinimalUnit")]
		public RSum PaymentSumm
		{
			get
			{
				CheckLoad();

				if (objPaymentSumm == null)
				{
					objPaymentSumm = (RSum)StdGet(objPaymentSumm, "PaymentSumm");//Сумма перечисления
				}

				return objPaymentSumm;
			}
			set
			{
				objPaymentSumm = value;
				NotifyPropertyChanged("PaymentSumm");
			}
		}

		[RSavedProperty("n59scur", "p_nSCUR", "Currency.ID")]
		[RSavedProperty("n59sfee", "p_nSFEE", "AmountInMinimalUnit")]
		public RSum PayerFee
		{
			get
			{
				CheckLoad();

				if (objPayerFee == null)
				{
					objPayerFee = (RSum)StdGet(objPayerFee, "PayerFee");//Сумма комиссии плательщика
				}

				return objPayerFee;
			}
			set
			{
				objPayerFee = value;
				NotifyPropertyChanged("PayerFee");
			}
		}

		/// <summary>
		/// Shares the n59curc currency column with PaymentSumm on load. Its empty save name means
		/// it adds no currency parameter of its own.
		/// </summary>
		[RSavedProperty("n59dfee", "p_nDFEE", "AmountInMinimalUnit"), RSavedProperty("n59curc", "", "Currency.ID")]
		public RSum RecipientFee
		{
			get
			{
				CheckLoad();

				if (objRecipientFee == null)
				{
					objRecipientFee = (RSum)StdGet(objRecipientFee, "RecipientFee");//Сумма комиссии получателя
				}

				return objRecipientFee;
			}
			set
			{
				objRecipientFee = value;
				NotifyPropertyChanged("RecipientFee");
			}
		}

		[RSavedProperty("n59peni", "p_nPENI", "AmountInMinimalUnit"), RSavedProperty("n59curc", "", "Currency.ID")]
		public RSum PeniSumm
		{
			get
			{
				CheckLoad();

				if (objPeniSumm == null)
				{
					objPeniSumm = (RSum)StdGet(objPeniSumm, "PeniSumm");//Сумма пени / неустойки
				}

				return objPeniSumm;
			}
			set
			{
				objPeniSumm = value;
				NotifyPropertyChanged("PeniSumm");
			}
		}

		public override bool NeedToSave
		{
			get
			{
				// Related beneficiaries that were never read, and so are still null, do not count.
				// Only the base state and the cached beneficiaries decide the result.
				if (!base.NeedToSave && (objBeneficiaryClient == null || !objBeneficiaryClient.NeedToSave)
					&& (objBeneficiaryLegal == null || !objBeneficiaryLegal.NeedToSave))
					return false;
				else
					return true;
			}

		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Reading BeneficiaryType here may call the service when the type has not yet been
			// resolved.
			if (BeneficiaryType == BeneficiaryTypes.Client)
			{
				if (BeneficiaryClient != null)
				{
					// A client with no name is saved as deleted, and the code is cleared.
					if (IsEmptyBeneficiaryClient())
					{
						BeneficiaryClient.Deleted = true;
						nCCOD = null;
					}
					else
					{
						BeneficiaryClient.Deleted = false;
					}
					BeneficiaryClient.Save(pConnection);
				}
				// Reading BeneficiaryLegal creates a blank legal object when none is cached.
				// Delete runs only when its ID is nonzero.
				if (BeneficiaryLegal.ID != 0)
				{
					BeneficiaryLegal.Delete(pConnection);
				}
				
				// The ID is read after the client's own save, so an ID assigned by that save
				// reaches nCCOD before base.VirtSave runs.
				if (BeneficiaryClient != null && !BeneficiaryClient.Deleted)
				{
					nCCOD = BeneficiaryClient.ID;
				}
				else
				{
					nCCOD = null;
				}
			}
			else if (BeneficiaryType == BeneficiaryTypes.Legal)
			{
				// Mirror of the client branch with the roles swapped: the legal entity is saved or
				// marked deleted, and any existing client is removed.
				if (BeneficiaryLegal != null)
				{
					if (IsEmptyBeneficiaryLegal())
					{
						BeneficiaryLegal.Deleted = true;
						nCCOD = null;
					}
					else
					{
						BeneficiaryLegal.Deleted = false;
					}
					BeneficiaryLegal.Save(pConnection);
				}
				if (BeneficiaryClient.ID != 0)
				{
					BeneficiaryClient.Delete(pConnection);
				}
				
				if (BeneficiaryLegal != null && !BeneficiaryLegal.Deleted)
				{
					nCCOD = BeneficiaryLegal.ID;
				}
				else
				{
					nCCOD = null;
				}
			}
			// Runs last, so that the beneficiary rows and nCCOD are settled before the payment
			// itself is written.
			base.VirtSave(pConnection);
		}

		protected override void VirtDelete(QUARATOR.Common.IRSaveProvider provider)
		{
			// Each getter creates a blank object when none is cached, so both beneficiary kinds
			// reach Delete before the payment is removed.
			if (BeneficiaryLegal != null)
			{
				BeneficiaryLegal.Delete(provider);
			}

			if (BeneficiaryClient != null)
			{
				BeneficiaryClient.Delete(provider);
			}

			base.VirtDelete(provider);
		}

		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			// Turns the generic not-found error into a payment-specific one. The message names the
			// payment ID when LoadMode is 1 and the source document ID in any other mode.
			try
			{
				base.VirtLoad(pConnection);
			}
			catch (RDBNotFoundException)
			{

				throw new RCommunalPaymentNotFountException(LoadMode == 1
				                                        ? @"Не найден коммунальный платеж ИД=" + ID
				                                        : "Не найден коммунальный платеж по исходному документу ИД=" +
				                                          LoadSEID.ToString());
			}
		}

		#region IBaseCommunalPayment Members

		/// <summary>
		/// The explicit interface members expose the typed properties read-only, through the same
		/// lazy getters.
		/// </summary>
		ISum IBaseCommunalPayment.PayerFee
		{
			get { return PayerFee; }
		}

		ISum IBaseCommunalPayment.PaymentSumm
		{
			get { return PaymentSumm; }
		}

		ISum IBaseCommunalPayment.PeniSumm
		{
			get { return PeniSumm; }
		}

		QUARATOR.Business.Agree.IBaseAgree IBaseCommunalPayment.RecipientAgree
		{
			get { return RecipientAgree; }
		}

		ISum IBaseCommunalPayment.RecipientFee
		{
			get { return RecipientFee; }
		}

		#endregion
	}
}
