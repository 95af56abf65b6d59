using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
	/// <summary>
	/// Предоставляет доступ к коллекциям подсистемы "Внешние системы"
	/// </summary>
	public class RExternalSystemManager : RObject, IExternalSystemManager
    {
		#region IExternalSystemManager Members

		/// <summary>
		/// Список всех внешних систем
		/// </summary>
		/// <param name="flag"></param>
		/// <returns></returns>
		public IExternalSystemCollection getSystems(ExternalSystemObjectFlags flag)
        {
            return new RExternalSystemCollection(flag);
        }

        #endregion
    }
}
