using System;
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
	/// Dependent deposit agreement; product, placement type and the link to its base agreement are
	/// all kept in pLink, not in the agreement itself.
	/// </summary>
	public class RDependentDepositAgree : RClientDepositAgree, IDependentAgree
	{
		private RProductBase u_bankProduct;

		#region Конструкторы.

		/// <summary>
		/// Конструктор для зависимого договора.
		/// </summary>
		/// <param name="baseAgree"> Базовый договор, к которому привязывается данный. </param>
		public RDependentDepositAgree ( RBaseAgree baseAgree, RProductBase product )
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

			// pLink must be set before ProductCode and BankingAccomodationType, because both
			// setters write straight into it.
			pLink = new RLinkAgreeToDependentAgree ( baseAgree.ID, this );
			ProductCode = product.ID;
			// A product with no typical agreement category gives placement type 0.
			BankingAccomodationType = product.TypicalAgreeCategoryID ?? 0;
		}

		/// <summary>
		/// Конструктор для зависимого договора.
		/// </summary>
		/// <param name="baseAgree"> Базовый договор, к которому привязывается данный. </param>
		public RDependentDepositAgree ( RBaseAgree baseAgree )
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
		public RDependentDepositAgree ( decimal id, bool isNew = false )
			: base ( true )
		{
			New = isNew;
			SetID ( id );
			// Loading by ID builds the link from the stored ID rather than from a base agreement
			// object.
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
		public Decimal BankingAccomodationType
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
		public Decimal ProductCode
		{
			get
			{
				// A ProductCode of 0 in the link means unset, so the agreement's own AGTP is
				// returned instead.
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
				// BankProduct is derived from ProductCode, so listeners are told it changed as
				// well.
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
				// The cached product is rebuilt whenever ProductCode no longer matches it and is
				// dropped when the code becomes 0; a negative code leaves an empty cache empty.
				if ( u_bankProduct == null )
				{
					if ( ProductCode > 0 )
					{
						// The code is narrowed to Int32, so an ID above Int32.MaxValue throws an
						// overflow exception only in a checked context.
						u_bankProduct = new RProductBase ( (Int32)ProductCode );
					}
				}
				else if ( ProductCode == 0 )
				{
					u_bankProduct = null;
				}
				else if ( u_bankProduct.ID != ProductCode )
				{
					u_bankProduct = new RProductBase ( (Int32)ProductCode );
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
			// The base save runs first, then pending link records are cleared before exactly one
			// new record is written; reversing the clear and write would remove the new record.
			base.SaveVirtualTables(scriptState);
		    new N58ClearVirtualService().Execute();
            // A new agreement takes today's operation date through BaseAgree, which must be
            // non-null here; an existing one keeps the link's stored base ID, link ID and
            // effective date.
			if (New)
			{
                new N58SaveVirtualService(BaseAgree.ID, null, ID, REnvironment.Current.OperDate, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
				return;
			}
		    new N58SaveVirtualService(pLink.BaseAgreeID, null, pLink.ID, pLink.DateEffective, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
		}

		#endregion Properties
	}
}
