/*
 * Models a dependent legal-entity deposit agreement that is tied to a base agreement through an
 * RLinkAgreeToDependentAgree object, which stores the product code, placement type and other link
 * data. The constructors build that link either from a base agreement or from this agreement's own
 * ID. The first constructor also seeds the product code and placement type from a product.
 * ProductCode falls back to AGTP when the link holds zero, and BankProduct rebuilds its cached
 * product whenever that code changes. SaveVirtualTables clears the virtual tables and then refills
 * them from the link.
 */
using System;
using QUARATOR.Agree.Services;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;
using QUARATOR.Common.Enums;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Engineering.DataObject;
using QUARATOR.Engineering.TypeManager;
using QUARATOR.Respond;

namespace QUARATOR.Business.Agree
{
	public class RLegalDependDepositAgree : RLegalDepositAgree, IDependentAgree
	{
		private RProductBase u_bankProduct;

		#region Конструкторы.

		public RLegalDependDepositAgree ( RBaseAgree baseAgree, RProductBase product )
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

			// pLink must be assigned before the ProductCode and BankingAccomodationType setters
			// run, because both write straight into it.
			pLink = new RLinkAgreeToDependentAgree ( baseAgree.ID, this );
			ProductCode = product.ID;
			// A product with no typical category gives placement type 0.
			BankingAccomodationType = product.TypicalAgreeCategoryID ?? 0;
		}

		public RLegalDependDepositAgree ( RBaseAgree baseAgree )
			: base ( true )
		{
			if ( baseAgree == null )
			{
				throw new RGeneralException ( "Для подчиненного договора не задан базовый договор" );
			}

			New = true;
			pLink = new RLinkAgreeToDependentAgree ( baseAgree.ID, this );
		}

		public RLegalDependDepositAgree ( decimal id, bool isNew = false )
			: base ( true )
		{
			New = isNew;
			SetID ( id );
			// This link is built from the agreement's own ID, not from a base agreement's ID.
			pLink = new RLinkAgreeToDependentAgree ( id, false );
		}

		#endregion Конструкторы.

		#region Properties

		public RBaseAgree BaseAgree
		{
			get
			{
				return pLink != null ? pLink.BaseAgree : null;
			}
		}

		protected RLinkAgreeToDependentAgree pLink { get; private set; }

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

		public Decimal ProductCode
		{
			get
			{
				if ( pLink.ProductCode != 0 )
				{
					return pLink.ProductCode;
				}

				// When the link stores 0, the inherited AGTP value is returned instead.
				return AGTP;
			}
			set
			{
				pLink.ProductCode = value;
				NotifyPropertyChanged ( () => ProductCode );
				// Raising BankProduct lets listeners re-read the product that the getter rebuilds
				// from the new code.
				RaisePropertyChanged ( () => BankProduct );
				NotifyPropertyChanged ( "Changed" );
			}
		}

		public override RProductBase BankProduct
		{
			get
			{
				// With nothing cached, a product is built only for a positive code. A code of 0
				// drops the cache, and a different ID replaces it: for example, a cached ID of 5
				// with code 7 yields a new product 7.
				if ( u_bankProduct == null )
				{
					if ( ProductCode > 0 )
					{
						u_bankProduct = new RProductBase ( (Int32)ProductCode );
					}
				}
				else
				{
					if ( ProductCode == 0 )
					{
						u_bankProduct = null;
					}
					else
					{
						if ( u_bankProduct.ID != ProductCode )
						{
							u_bankProduct = new RProductBase ( (Int32)ProductCode );
						}
					}
				}

				return u_bankProduct;
			}
		}

		protected override void VirtSave ( IRSaveProvider pConnection )
		{
			base.VirtSave ( pConnection );
		}
		#endregion Properties

		/// <summary>
		/// Сохранить виртуальные таблицы и виртуалки.
		/// </summary>
		/// <param name="scriptState"></param>
		public override void SaveVirtualTables ( IScriptState scriptState )
		{
			base.SaveVirtualTables ( scriptState );
            // The clear runs after the base save and before either branch writes its record.
            new N58ClearVirtualService().Execute();
            // A new agreement's record takes the current operation date through BaseAgree, which
            // must not be null; an existing one keeps the link's stored base ID, link ID and
            // effective date.
			if ( New )
			{
                new N58SaveVirtualService(BaseAgree.ID, null, ID, REnvironment.Current.OperDate, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
				return;
			}
            new N58SaveVirtualService(pLink.BaseAgreeID, null, pLink.ID, pLink.DateEffective, pLink.TranshSumm, pLink.ProductCode, pLink.OperationDocumentID, pLink.BankingAccomodationType, null, "", null).Execute();
		}
	}
}
