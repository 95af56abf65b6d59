using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RBusinessQueryServices;
using QUARATOR.Core.DataModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Validation;

namespace QUARATOR.Business.BankTopology
{ 
	/// <summary>
	///  Привязка роли сотрудника к объекту
	/// </summary>
	public class RRoleBinder:RBaseObject, IRoleBinder
	{ 
		#region Implementation of IUsedObjectBinder

		///<summary>
		/// Привязывает объект usedObjectReference к объекту obj
		///</summary>
		///<param name="usedObjectReference">Ссылка на объект для привязки</param>
		///<param name="obj">Объект к которомц привязывают</param>
		///<param name="prov">Контекст сохранения</param>
		public void Bind( IBDObjectReference usedObjectReference, IBDObjectReference obj, IRSaveProvider prov )
		{
			//Проверка
			if ( usedObjectReference.TypeID != 220 )
				throw new NotImplementedException("RRoleBinder предназначен только для привязывания роли(TypeID=220)  передан TypeID=" + usedObjectReference.TypeID );
			
			//Загрузить назначения ролей объекта obj
			RObjectRoles roles = new RObjectRoles(obj, false);
			
			//Если роль уже назначена ничего не делаем
			if ( roles.Contains( usedObjectReference.ID ))
				return;
			// 110 is written as the owner type, with the role ID as the owner and obj as the
			// linked object; New is set so Save adds the link.
			new RObjectAccessRight(usedObjectReference.ID, 110, obj.ID, obj.TypeID){New = true}.Save(prov);
		}

		#endregion
	}
}
