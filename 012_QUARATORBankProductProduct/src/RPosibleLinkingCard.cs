using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Способ привязки карт к договору; stored in position 1 of the product's flags as Y, N, M or blank.
    /// </summary>
    public enum RPosibleLinkingCard
    {
        [DisplayString("<Не задано>")]
        None = 0,

        [DisplayString("Обязательно")]
        Only = 1,

        [DisplayString("Запрещено")]
        Prohibited = 2,

        [DisplayString("По выбору")]
        ProductMeta = 3,
    }
}
