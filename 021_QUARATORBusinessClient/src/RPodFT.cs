using System;
using System.Linq;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Fixed-tariff instruction of a client; its ID is always the owning client's ID.
	/// </summary>
	public class RPodFT : RObject
	{
		private RClient client;

		public RPodFT()
		{
			SetTypeID(RObjectStandardTypes.PodFT);
		}

		public RPodFT(RClient client)
			: this()
		{
			SetID(client.ID);
			this.Client = client;
		}

		public RClient Client
		{
			get { return client; }
			internal set
			{
				client = value;
				RaisePropertyChanged(() => Client);
			}
		}

		/// <summary>
		/// Left empty so loading runs no step of its own here.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
		}

        /// <summary>
        /// Очищаем недоступные для редактирования реквизиты объекта, потому 
        /// 
        /// Affiche 44590
        /// </summary>
        /// <remarks>
        ///  Там что-то стойное случается на сохранение распоряжения, если принадлежность этого недоступного атрибута не соответствует 
        ///    типу связанного с ним объекта (в нашем случае - РФТ). Возможно, что после модификации метода 
        ///    REnumCatalogRestriction.GetEnumCatalog, который возвращает фильтрованный список каталогов значений,  этот
        ///    метод должен быть удален как нецелесообразный.
        /// </remarks>
        private void ClearInvisibleAttributies() {
            // The type declaration supplies the attribute list whose hidden, non-empty values are
            // cleared before saving.
            var type = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration((decimal)TypeID);

            var invisibleAttrs = type.AllAttributes.Where(p => p.IsHasDopInfoRealization && !p.IsReadOnly).ToList();

            foreach (var attr in invisibleAttrs) {
                IAttributeValue val;

                if (TryGetValue(attr, out val)) {
                    if (!val.GetVisibleDynamic() && !val.IsEmpty) {
                        var lstVal = val as IAttributeListValue;
                        if (lstVal != null) {
                            //в списках вычищать каждое значение
                            foreach (var item in lstVal.AttributeValues)
                                item.Deleted = true;
                        }
                        else {
                            val.Value = String.Empty; //очищаем в нем данные
                        }
                    }                    
                }
            }
        }

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Keeps the ID tied to the client in case the client's ID changed after this object
			// was created.
			if (this.ID != this.Client.ID)
				this.SetID(this.Client.ID);

		    ClearInvisibleAttributies();

			// Registered for history once per provider; the Contains check stops a second
			// registration when saved again on the same connection.
			if (NeedToSave && pConnection.HistoryObjects.Contains(this) == false)
				pConnection.HistoryObjects.Add(this);

			base.VirtSave(pConnection);
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			// Deletion is also registered for history, whether or not the object has changes.
			if (!provider.HistoryObjects.Contains(this)) provider.HistoryObjects.Add(this);
			base.VirtDelete(provider);
		}
	}
}
