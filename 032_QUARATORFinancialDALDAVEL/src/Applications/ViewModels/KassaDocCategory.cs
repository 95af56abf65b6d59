/*
 * Cash document categories with fixed codes; None, value zero, is the default.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public enum KassaDocCategory
	{
		None = 0,
		Прием = 1,
		Выдача = 2,
		Обмен = 3,
		Пополнение = 4,
		Инкасация = 5
	}
}
