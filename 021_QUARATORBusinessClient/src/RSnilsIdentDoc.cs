namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Документ клиента СНИЛС.
	/// </summary>
	public class RSnilsIdentDoc : RClientIdentDoc
	{
		public RSnilsIdentDoc() : base()
		{
		}

		/// <summary>
		/// Создаёт новый документ СНИЛС клиента.
		/// </summary>
		/// <param name="p_bIsActive">Характеризует документ, активный или не активный.</param>
		/// <param name="p_objOwner">Клиент-владелец.</param>
		public RSnilsIdentDoc(bool p_bIsActive, RClient p_objOwner)
			: base(RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find((decimal)WellKnownClientIdentDocTypes.Snils), p_bIsActive, p_objOwner)
		{
		}
	}
}
