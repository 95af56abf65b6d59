namespace QUARATOR.Business.Client
{
	/// <summary>
	/// The client's SNILS document.
	/// </summary>
	public class RSnilsIdentDoc : RClientIdentDoc
	{
		public RSnilsIdentDoc() : base()
		{
		}

		/// <summary>
		/// Creates a new SNILS document of the client.
		/// </summary>
		/// <param name="p_bIsActive">Whether the document is active.</param>
		/// <param name="p_objOwner">The owning client.</param>
		public RSnilsIdentDoc(bool p_bIsActive, RClient p_objOwner)
			: base(RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find((decimal)WellKnownClientIdentDocTypes.Snils), p_bIsActive, p_objOwner)
		{
		}
	}
}
