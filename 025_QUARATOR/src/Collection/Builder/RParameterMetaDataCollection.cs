/*
 * Keeps parameter metadata objects whose names are unique, comparing names with case.
 * CydaLixParameterMetaData uses it for its child and dependency lists. Each lookup scans the list
 * in order and stops at the first match. The string indexer throws KeyNotFoundException when no
 * name matches, and FindByName returns null instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Коллекция параметров запросов. Данынй класс позвоялет находить параметры по их имени,
	/// добавлять новые параметры в коллекцию.
    /// </summary>
    public class RParameterMetaDataCollection : ObservableCollection<IParameterMetaData>, IParameterMetaDataCollection
	{
		/// <summary>
		/// Доступ к параметрам через [] по имени
		/// </summary>
		/// <param name="paramName">Имя параметра = Name</param>
		/// <returns>параметр который мы ищем</returns>
		public IParameterMetaData this[string paramName]
		{
			get
			{
				return GetByName(paramName);
			}
		}

        protected override void InsertItem(int index, IParameterMetaData item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            IParameterMetaData param = null;
            // An item whose Name is null cannot be inserted: TryGetByName throws
            // ArgumentNullException before the duplicate check.
            if (TryGetByName(item.Name, out param))
                throw new ArgumentException(string.Format("Параметр с именем '{0}' уже существует", item.Name));


            base.InsertItem(index, item);
        }

        private IParameterMetaData GetByName(string paramName)
        {
            IParameterMetaData parameter = null;
            if (!this.TryGetByName(paramName, out parameter))
                throw new System.Collections.Generic.KeyNotFoundException();

            return parameter;
        }

        private bool TryGetByName(string paramName, out IParameterMetaData parameter)
        {
            bool result = false;
            parameter = null;

            if (paramName == null)
                throw new ArgumentNullException("paramName");

            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                IParameterMetaData param = this[i];
                // Case-sensitive, unlike CydaLixParameterMetaDataCollection: "A" and "a" are distinct
                // keys here.
                if (string.Compare(param.Name, paramName, false) == 0)
                {
                    parameter = param;
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when no name matches, but a null name still throws ArgumentNullException.
        /// </summary>
        public IParameterMetaData FindByName(string paramName)
        {
            IParameterMetaData value = null;
            this.TryGetByName(paramName, out value);
            return value;
        }


	}
}
