/*
 * Holds one code attached to a suspect-operation notice: its type, its value, whether it is the
 * main code, and its member type. Attribute-marked properties map to columns and to parameters of
 * the save procedure. Assigning Oes copies the notice's ID into OesID, and VirtSave copies it
 * again just before the base save.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.FinancialMonitoring.Oes
{
	[RSavedClassProperty("", "p_nNew", "New")]
	[RSavedProcedureAttribute("OES.SuspectOperationCode_Save", AutoAddErrorParam = false)]
	internal class RSuspectOperationCode : RBaseObject
	{
		#region Fields
		private decimal m_nOesID;

		private IOesBase m_Oes;

		private decimal m_nCodeTypeInner;

		private decimal m_nCodeID;

		private bool m_bIsMain;

		private int m_nMemberTypeID;

		#endregion

		#region Constructors
		public RSuspectOperationCode()
		{}

		/// <param name="bNew">Создавать под новый идентификатор?</param>
		public RSuspectOperationCode(bool bNew)
			: base(bNew)
		{
		}

		/// <param name="suspectOperationInfo">Родительская запись о подозрительной операции</param>
		/// <param name="refCode">Идентификатор кода</param>
		/// <param name="bNew">Создавать под новый идентификатор?</param>
		public RSuspectOperationCode(IOesBase suspectOperationInfo, ISuspectOperationRefCodeBase refCode, bool bNew)
			: this(bNew)
		{
			// refCode must be non-null. Oes is assigned last, and its setter also fills OesID.
			this.CodeID = refCode.CodeID;
			this.CodeType = refCode.CodeType;

			this.Oes = suspectOperationInfo;
		}
		#endregion

		#region Private properties
		[RSavedProperty("H10OEID", "p_nOEID")]
		private decimal OesID
		{
			// Each saved getter runs CheckLoad before returning its field, while setters write the
			// field directly.
			get { this.CheckLoad(); return this.m_nOesID; }
			set { this.m_nOesID = value; }
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Уведомление
		/// </summary>
		public IOesBase Oes
		{
			get { return this.m_Oes; }
			set
			{
				this.m_Oes = value;

				// A null notice leaves OesID at its previous value.
				if (value != null)
					this.SetOesParams(value);
			}
		}

		[RSavedProperty("H10OPTP", "p_nOPTP")]
		private decimal CodeTypeInner
		{
			get { this.CheckLoad(); return this.m_nCodeTypeInner; }
			set { this.m_nCodeTypeInner = value; }
		}

		/// <summary>
		/// Код
		/// </summary>
		public SuspectOperationCodeType CodeType
		{
			// CodeType is a cast view over CodeTypeInner, so the enum value is stored as a decimal
			// under H10OPTP.
			get { return (SuspectOperationCodeType) CodeTypeInner; }
			set { CodeTypeInner = (decimal) value; }
		}

		/// <summary>
		/// Значение  кода
		/// </summary>
		[RSavedProperty("H10OPVD", "p_nOPVD")]
		public decimal CodeID
		{
			get { this.CheckLoad(); return this.m_nCodeID; }
			set { this.m_nCodeID = value; }
		}

		/// <summary>
		/// Главный ли код
		/// </summary>
		[RSavedProperty("H10MAIN", "p_nMAIN")]
		public bool IsMain
		{
			get { this.CheckLoad(); return this.m_bIsMain; }
			set { this.m_bIsMain = value; }
		}

		/// <summary>
		/// Тип участников СПОД к которым пренадлежит код
		/// </summary>
		[RSavedProperty("H10MBTP", "p_nMBTP")]
		public int MemberTypeID
		{
			get { this.CheckLoad(); return this.m_nMemberTypeID; }
			set { this.m_nMemberTypeID = value; }
		}
		#endregion

		#region Private methods
		private void SetOesParams(IOesBase oes)
		{
			// Reads the ID from this.Oes rather than the argument; both callers pass this.Oes. The
			// notice must implement IBDObjectReference, or the cast throws InvalidCastException.
			this.OesID = ((IBDObjectReference) this.Oes).ID;
		}
		#endregion

		#region Public Members

		protected override void VirtSave(IRSaveProvider provider)
		{
			// Re-reading the ID here makes the saved OesID match the notice's ID at save time,
			// even if that ID changed after assignment.
			SetOesParams(this.Oes);

			base.VirtSave(provider);
		}
		#endregion
	}
}
