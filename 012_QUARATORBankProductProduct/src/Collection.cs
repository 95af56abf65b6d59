using System.Collections.Generic;

using System.Collections.ObjectModel;

using QUARATOR.Common;

namespace QUARATOR.BankProduct.Product
{
	#region кол-ция продуктов/производных
	/// <summary>
	/// Loaded rows are filtered by the category and owner type below, passed as p_BACP and p_MBST.
	/// </summary>
	[RReadCollection("PRODUCT.GET_T31_CRS_DEMO_COLL", ThisOnly = true)]
    public class BankProductDemoCollection : RBaseObjectCollection<BankProductDemo>
	{
		#region Конструкторы
		/// <summary>
		/// Category comes first in this signature, in the reverse order from the field assignments.
		/// </summary>
		public BankProductDemoCollection(decimal category, decimal typeowner) : base()
		{
			_TypeOwner = typeowner;
			_CategoryID = category;
		}

		public BankProductDemoCollection() : base()
		{
		}
		#endregion

		#region Свойства
		private decimal _TypeOwner;
		[RServiceProperty("p_MBST")]
		public decimal TypeOwner
		{
			get { return _TypeOwner; }
			set
			{
				if (_TypeOwner != value)
				{
					_TypeOwner = value;
				}
			}
		}

        private decimal _CategoryID;
        [RServiceProperty("p_BACP")]
        public decimal CategoryID
        {
            get { return _CategoryID; }
            set
            {
                if (_CategoryID != value)
                {
                    _CategoryID = value;
                }
            }
        }
		#endregion
	}

	/// <summary>
	/// Экспортирует в код продуктов все нужные нам коллекции
	/// </summary>
	public static class BankProductDemoCollectionStatic
	{
		#region выриации всего-того
        private static BankProductDemo NullableItem;
        private static BankProductDemo NullableItem2;
        private static BankProductDemo NullableItem3;
		public static BankProductDemoCollection Collection;
        public static BankProductDemoCollection CollectionDeriv;
		
		// инится
		static BankProductDemoCollectionStatic()
		{
            // коллекции
			Collection = new BankProductDemoCollection();
            CollectionDeriv = new BankProductDemoCollection();

            // элементы, которые имеют смысл когда они первые на экран выводятся
			NullableItem = new BankProductDemo();
			// Placeholder IDs 0, -1 and -2 mark the choices that are not real products; the same
			// instances are reinserted on every reload.
			NullableItem.Name = "<<<не производится>>>";
			NullableItem.ID = 0;
			NullableItem.New = true;

            NullableItem2 = new BankProductDemo();
            NullableItem2.Name = "<<<производится на указанный в производном продукте>>>";
            NullableItem2.ID = -1;
            NullableItem2.New = true;

            NullableItem3 = new BankProductDemo();
            NullableItem3.Name = "<<<производится без смены продукта (пролонгация)>>>";
            NullableItem3.ID = -2;
            NullableItem3.New = true;
        }
		#endregion

		#region Пфункции
		// Reload
		public static void Reaload(decimal m_BACP, decimal m_MBST, bool IsBaseProduct)
		{
			// грыхаем кол-цию
			Collection.Clear();
			// ID категории в провреенном БД объекте
			Collection.CategoryID = m_BACP;
			// тип пользователя в провреенном БД объекте
			Collection.TypeOwner = m_MBST;

            // Both lists share the same category and owner filters, so a reload always resets them
            // together.
            CollectionDeriv.Clear();
			CollectionDeriv.CategoryID = m_BACP;
			CollectionDeriv.TypeOwner = m_MBST;


			// For a base product the main list holds only the three placeholders and is never
			// loaded from the database; the derived list is loaded and gets "not produced" and
			// "prolongation" but not the -1 entry.
			if (IsBaseProduct)
			{

				// добавляем фиктивный элемент
				Collection.Insert(0, NullableItem);
				Collection.Insert(1, NullableItem2);
				Collection.Insert(2, NullableItem3);

				CollectionDeriv.Load();
				CollectionDeriv.Insert(0, NullableItem);
				CollectionDeriv.Insert(1, NullableItem3);
			}
			else
			{
				// не обязательные продукты грузим
				Collection.Load();
				// добавляем фиктивный элемент
				Collection.Insert(0, NullableItem);
			}
		}
		#endregion
	}

	/// <summary>
	/// экспорт коллекции валют
	/// ну нет общего RCurrencyCollection и пр
	/// так-что не буду трогать, сделаю тут
	/// </summary>
	public static class CurrencyCollectionStatic
	{
		#region вариации всего-того
		public static QUARATOR.Business.Money.RCurrencyCollection Collection;
		#endregion

		#region конструкторы
		static CurrencyCollectionStatic()
		{
			// Holds the shared servicing currency list, so the placeholder inserts and removals in
			// Reload change that list for every other user of it.
			Collection = QUARATOR.Business.Money.RCurrencyCollection.CurrencyServicingCollection;
		}
		#endregion

		#region Функции
		// IsBase - можно ли указывать любую валюту или валюту договора
		public static void Reload(bool IsBase)
		{
			// интересуют первые элементы в коллекции
			// 0 -- любая валюта
			// -2 -- в валюте договора
			// Если не базовый -- обрезаем их, иначе возвращаем на место если что
			if (IsBase)
			{
				// The first element decides the state: a positive ID means both placeholders were
				// removed earlier, so both are rebuilt and put back. This assumes the list is
				// never empty here.
				if (Collection[0].ID > 0)
				{
					// что-то убрали раньше -- надо вернуть
					QUARATOR.Business.Money.RCurrency pNullCurrency = new QUARATOR.Business.Money.RCurrency();
					pNullCurrency.Name = "<любая валюта>";
					pNullCurrency.ID = 0;
					pNullCurrency.New = true;

					QUARATOR.Business.Money.RCurrency pContractCurrency = new QUARATOR.Business.Money.RCurrency();
					pContractCurrency.Name = "<в валюте договора>";
					pContractCurrency.ID = -2;
					pContractCurrency.New = true;

					// и в начало списка их обратно
					Collection.Insert(0, pContractCurrency);
					// Inserting at 0 after the contract-currency entry leaves the order "any" (0)
					// then "contract" (-2), the order the else branch expects when trimming.
					Collection.Insert(0, pNullCurrency);
				}
			}
			else
			{
				// Checks run in this order because "any" (0) sits before "contract" (-2); each
				// removal shifts the next candidate to index 0. An empty list would fail on the
				// index here.
				if (Collection[0].ID == 0)
				{
					// любая валюта - убираем это
					Collection.Remove(Collection[0]);
				}
				if (Collection[0].ID == -2)
				{
					// в валюте договора - убираем это
					Collection.Remove(Collection[0]);
				}
			}
		}
		#endregion
	}
	#endregion
}
