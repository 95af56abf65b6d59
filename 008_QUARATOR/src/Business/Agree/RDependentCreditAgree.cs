using System;
using QUARATOR.Agree.Enums;
using QUARATOR.Agree.Services;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Common.Enums;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Engineering.DataObject;
using QUARATOR.Engineering.TypeManager;
using QUARATOR.Respond;

namespace QUARATOR.Business.Agree
{
	/// <summary>
	/// Dependent credit agreement; same link-based state as the deposit variant, but its product is
	/// loaded as a credit arrangement type.
	/// </summary>
	public class RDependentCreditAgree : RClientCreditAgree, IDependentAgree
	{
		private RProductBase u_bankProduct;

		#region Конструкторы.

		/// <summary>
		/// Конструктор для зависимого договора.
		/// </summary>
		/// <param name="baseAgree"> Базовый договор, к которому привязывается данный. </param>
		public RDependentCreditAgree ( RBaseAgree baseAgree, RProductBase product )
			: base ( true )
		{
			if ( baseAgree == null )
			{
				throw new RGeneralException ( "Для подчиненного договора не задан базовый договор" );
			}
			if ( product == null )
			{
				throw new RGeneralException ( "Для подчиненного договора не задан продукт" );
			}

			// pLink must exist before the ProductCode and BankingAccomodationType setters below
			// run, since they write into it.
			pLink = new RLinkAgreeToDependentAgree ( baseAgree.ID, this );
			ProductCode = product.ID;
			// A missing typical agreement category on the product becomes placement type 0.
			BankingAccomodationType = product.TypicalAgreeCategoryID ?? 0;
		}

		/// <summary>
		/// Конструктор для зависимого договора.
		/// </summary>
		/// <param name="baseAgree"> Базовый договор, к которому привязывается данный. </param>
		public RDependentCreditAgree ( RBaseAgree baseAgree )
			: base ( true )
		{
			if ( baseAgree == null )
			{
				throw new RGeneralException ( "Для подчиненного договора не задан базовый договор" );
			}
			New = true;
			pLink = new RLinkAgreeToDependentAgree ( baseAgree.ID, this );
		}

		/// <summary>
		/// Конструктор для зависимого договора.
		/// </summary>
		/// <param name="id"> Идентификатор договора. </param>
		/// <param name="isNew"> Новый договор? </param>
		public RDependentCreditAgree ( decimal id, bool isNew = false )
			: base ( true )
		{
			New = isNew;
			SetID ( id );
			// Loading by ID builds the link from the stored ID, with no base agreement object at
			// hand.
			pLink = new RLinkAgreeToDependentAgree ( id, false );
		}

		#endregion Конструкторы.

		#region Properties

		/// <summary>
		/// Связь договора с базовым договором.
		/// </summary>
		public RBaseAgree BaseAgree
		{
			get
			{
				return pLink != null ? pLink.BaseAgree : null;
			}
		}

		/// <summary>
		/// Объект для связи договора с базовым договором.
		/// </summary>
		protected RLinkAgreeToDependentAgree pLink { get; private set; }

		/// <summary>
		/// Тип размещения банковских средств по договору.
		/// </summary>
		public decimal BankingAccomodationType
		{
			get
			{
				return pLink.BankingAccomodationType;
			}

			set
			{
				pLink.BankingAccomodationType = value;
				NotifyPropertyChanged ( () => BankingAccomodationType );
				NotifyPropertyChanged ( "Changed" );
			}
		}

		/// <summary>
		/// Идентификатор продукта.
		/// </summary>
		public decimal ProductCode
		{
			get
			{
				// 0 means no product in the link; the agreement's AGTP is used then.
				if ( pLink.ProductCode != 0 )
				{
					return pLink.ProductCode;
				}
				return AGTP;
			}

			set
			{
				pLink.ProductCode = value;
				NotifyPropertyChanged ( () => ProductCode );
				RaisePropertyChanged ( () => BankProduct );
				NotifyPropertyChanged ( "Changed" );
			}
		}

		/// <summary>
		/// Ссылка на объект, представляющий продукт.
		/// </summary>
		public override RProductBase BankProduct
		{
			get
			{
				// Cache follows ProductCode: built when the code becomes positive, cleared at 0,
				// rebuilt when the IDs differ. For example, changing the code from 12 to 15 gives
				// a fresh product with ID 15.
				if ( u_bankProduct == null )
				{
					if ( ProductCode > 0 )
					{
						// The credit arrangement type is passed so the product is looked up among
						// credit products.
						u_bankProduct = new RProductBase ( (Int32)ProductCode, (Int64)APArrangementTypes.Credit );
					}
				}
				else if ( ProductCode == 0 )
				{
					u_bankProduct = null;
				}
				else if ( u_bankProduct.ID != ProductCode )
				{
					u_bankProduct = new RProductBase ( (Int32)ProductCode, (Int64)APArrangementTypes.Credit );
				}
				return u_bankProduct;
			}
		}

		protected override void VirtSave ( IRSaveProvider pConnection )
		{
			base.VirtSave ( pConnection );
		}

		/// <summary>
		/// Сохранить виртуальные таблицы и виртуалки.
		/// </summary>
		/// <param name="scriptState"> Состояние алгоритма. </param>
		public override void SaveVirtualTables(IScriptState scriptState)
		{
			base.SaveVirtualTables(scriptState);
            // Pending link records are cleared before a single new one is written below.
            new N58ClearVirtualService().Execute();

			// A new agreement takes today's operation date and SumMIND through BaseAgree; an
			// existing one keeps the link's stored base ID, link ID, effective date and tranche
			// sum.
			if (New)
			{
                new N58SaveVirtualService(BaseAgree.ID, null, ID, REnvironment.Current.OperDate, SumMIND, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
				return;
			}
		    new N58SaveVirtualService(pLink.BaseAgreeID, null, pLink.ID, pLink.DateEffective, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
		}

		#endregion Properties
	}
}
