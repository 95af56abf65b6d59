using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Collection.Builder
{

    //! В данной коллекции переопределен метод InsertItem, поэтому перед добавлением необходимо проверить, чтобы некоторые
    //! значения в новом объекте CydaLixParameter были корректно заданы:
    //! - Name. (Задается, как правило, в конструкторе, либо через свойство Name);
	//! 
	//! Данный класс содержит в себе методы для получения параметра по его имени.
	//! 
	//! При вставке новой записи в коллекцию проверяется,
	//! чтобы отсутствовала запись с таким же именем.
    public class CydaLixParameterCollection : ObservableCollection<CydaLixParameter>
	{
        /// <summary>
        /// Raised for any parameter in the collection whose ValueChanged fires; the sender is the
        /// parameter itself, not this collection.
        /// </summary>
        public event EventHandler ParameterValueChanged;

        public CydaLixParameterCollection()
		{
            // Subscribing here keeps each added parameter wired to cydaLixParameter_ValueChanged and
            // unwired on removal.
            this.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(CydaLixParameterCollection_CollectionChanged);
		}

        /// <summary>
        /// Cache of the last validity scan, rebuilt by GetNotValidParameters only while
        /// _validChanged is set.
        /// </summary>
        List<CydaLixParameter> _notValidParams = new List<CydaLixParameter>();
        bool _validChanged = true;

        /// <summary>
        /// Detaches handlers from removed items and attaches them to added ones, then marks the
        /// validity cache stale.
        /// </summary>
        void CydaLixParameterCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CydaLixParameter param in e.OldItems)
                    param.ValueChanged -= cydaLixParameter_ValueChanged;
            }

            // NewItems is null for Remove and Reset actions, so those changes skip this loop.
            if (e.NewItems != null)
            {
                foreach (CydaLixParameter param in e.NewItems)
                    param.ValueChanged += cydaLixParameter_ValueChanged;
            }

            // Any change of membership can change the set of invalid parameters.
            _validChanged = true;
        }

        void cydaLixParameter_ValueChanged(object sender, EventArgs e)
        {
            if (this.ParameterValueChanged != null)
                ParameterValueChanged(sender, EventArgs.Empty);
            // A value change can change validity, so the cached list must be rebuilt on the next
            // request.
            _validChanged = true;
        }

		/// <summary>
		/// Recomputed on every read; it does not use the cache that GetNotValidParameters keeps.
		/// </summary>
		public bool IsValid
		{
			get
			{
                foreach (CydaLixParameter param in this)
                    if (!param.IsValid)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Every insertion path of ObservableCollection (Add, Insert) goes through here, so these
        /// checks hold for all members.
        /// </summary>
        protected override void InsertItem(int index, CydaLixParameter param)
        {
            if (param == null)
				throw new ArgumentNullException("param");

			if (string.IsNullOrWhiteSpace(param.Name))
				throw new ArgumentException("param.Name");

			// Duplicate check is case-sensitive: "Date" and "date" may both be present here.
			CydaLixParameter p = GetByName(param.Name, false);
			if (p != null)
				throw new ArgumentException(string.Format("Параметр с именем '{0}' уже существует", param.Name));

            base.InsertItem(index, param);
		}

		/// <summary>
		/// First looks for an exact, case-sensitive match. If findValidName is true and none is
		/// found, it then compares the converted name of each parameter to paramName, ignoring
		/// case. Returns null when nothing matches.
		/// </summary>
		public CydaLixParameter GetByName(string paramName, bool findValidName = false)
		{
			if (paramName == null)
				throw new ArgumentNullException("paramName");

			CydaLixParameter parameter = null;

			int count = this.Count;
			for (int i = 0; i < count; i++)
			{
                CydaLixParameter param = this[i];
                // Ordinal comparison is not used; the comparison follows the current culture with
                // case taken into account.
                if (string.Compare(param.Name, paramName, false) == 0)
                {
                    parameter = param;
                    break;
                }
			}

            if (parameter == null)
            {
                if (findValidName)
                {
                    foreach (CydaLixParameter param in this)
                    {
                        if (string.Compare(CommonExt.GetValidName(param.Name), paramName, true) == 0)
                        {
                            parameter = param;
                            break;
                        }
                    }
                }

            }

            return parameter;
		}

		/// <summary>
		/// Доступ к параметрам через [] по имени
		/// </summary>
		/// <param name="paramName">Имя параметра = Name</param>
		/// <returns>параметр который мы ищем</returns>
		public CydaLixParameter this[string paramName]
		{
            get
            {
                // Only exact names are tried here, since findValidName stays false.
                CydaLixParameter parameter = GetByName(paramName);
                if (parameter == null)
                {
                    // Проверяем наличие точки в имени параметра.
                    int dotIndex = paramName.IndexOf('.');
                    // "Parent.Child" resolves to the child parameter of Parent. A name that starts
                    // with a dot, or has no dot, skips this branch.
                    if (dotIndex > 0)
                    {
                        // Достаем имя родительского параметра.
                        string parentName = paramName.Substring(0, dotIndex);
                        // Достаем действительное имя параметра.
                        string realParamName = paramName.Substring(dotIndex + 1);
                        // Пытаемся найти родительский параметр.
                        parameter = GetByName(parentName);
                        // A dotted name whose parent is missing or has no children throws here,
                        // with a different message from the one for a name that is simply absent.
                        if (parameter != null && parameter.ChildParameters.Count > 0)
                            parameter = parameter.ChildParameters[realParamName];
                        else
                            throw new KeyNotFoundException("Некорректно определен параметр "+paramName);
                    }
                }

                // The indexer never returns null; a missing name always throws
                // KeyNotFoundException.
                if (parameter == null)
                    throw new KeyNotFoundException("Не найден параметр " + paramName);
                return parameter;
            }
		}
		/// <summary>
		/// Метод, возвращающий строку в виде "имя_параметра=значние_1".
		/// </summary>
		public string GetSerializedFormat()
		{
			StringBuilder result = new StringBuilder(100);
            CydaLixParameter param;
			for (int i = 0; i < this.Count; i++)
			{
                param = this[i];
				// Parameters without values are left out entirely, so restoring the text leaves
				// their values untouched.
				if (param.Values.Count > 0)
				{
					// Produces "A=v1;B=v2". The separator goes only between entries, never before
					// the first.
					if (result.Length > 0)
						result.Append(";");
					result.Append(param.Name);
					result.Append("=");
					// The value part is whatever RValueCollection.ToString yields; Deserialize
					// parses it back with RValueCollection.
					result.Append(param.Values.ToString());
				}
			}
			return result.ToString();
		}
		/// <summary>
		/// Разбирает строку подготовленную методом GetSerializedFormat()
		/// </summary>
		/// <param name="paramValues"></param>
		public void Deserialize(string paramValues)
		{
			
			// Empty segments such as ";;" are skipped. A null argument throws
			// NullReferenceException.
			foreach(string s in paramValues.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries))
			{
				// Splits on every '='. "A=" yields a single element, so name_values[1] throws
				// IndexOutOfRangeException.
				string[] name_values=s.Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
				// Uses the throwing indexer, so an unknown name aborts the rest of the string,
				// including dotted child names.
				CydaLixParameter param = this[name_values[0]];
				RValueCollection values= new RValueCollection(name_values[1],param.ParameterType);
				// Values are appended to the existing ones, not replacing them; call Reset first
				// to restore a clean state.
				param.Values.AddRange(values);
			}
		}
        /// <summary>
        /// Метод определяющий, что все параметры корректны
        /// Возвращает пустой список, если проверку прошел и список с
        /// ошибоными параметрами, если проверку не прошел.
        /// </summary>
        /// <returns></returns>
        public List<CydaLixParameter> GetNotValidParameters()
        {
            // Returns the same list instance on every call; callers that keep or modify it see
            // later rebuilds.
            if (this._validChanged)
            {
                _notValidParams.Clear();
                foreach (CydaLixParameter param in this)
                {
                    if (!param.IsValid)
                    {
                        _notValidParams.Add(param);
                    }
                }
                // Clearing the flag here relies on the CollectionChanged and ValueChanged handlers
                // to set it again.
                _validChanged = false;
            }
            return _notValidParams;

        }

        public bool HazNotHidedParam
        {
            get
            {
                foreach (CydaLixParameter param in this)
                {
                    // True when at least one parameter is both not IsSign and not Hidden; an empty
                    // collection gives false.
                    if (param.IsSign==false && param.Hidden == false)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        public string GetNotValidParamsToString()
        {
            string result = string.Empty;
            List<CydaLixParameter> notValidList = GetNotValidParameters();
            foreach (CydaLixParameter param in notValidList)
            {
                // One line per invalid parameter: the Caption, or the Name if Caption is blank,
                // then the Error text.
                result += (string.IsNullOrWhiteSpace(param.Caption) ? param.Name : param.Caption) + " " + param.Error + '\n'; 
            }
            return result.Trim('\n');
        }

        public string ExeptionNotValidParamsToString()
        {
            string result = string.Empty;
            List<CydaLixParameter> notValidList = GetNotValidParameters();
            foreach (CydaLixParameter param in notValidList)
            {
                // Keeps only errors whose text begins with the type name "System.Exception".
                if (param.Error.StartsWith(typeof(System.Exception).ToString()))
                {
                    result += (string.IsNullOrWhiteSpace(param.Caption) ? param.Name : param.Caption) + " " + param.Error + '\n';
                }
            }
            return result.Trim('\n');
        }


        public bool HasNotValidParameters
        {
            get
            {
                return GetNotValidParameters().Count > 0;
            }

        }
        /// <summary>
        /// Если onlyEditabled=true, то не null-ятся редонли параметры и с даблоленными Check-ами, 
        /// используется для обнуления при смене профилей в шаблоне,
        /// также если выставлен флаг Hidden то не сбрасывает значения параметров
        /// </summary>
        public void Reset(bool onlyEditabled)
        {
            CydaLixParameterCollection.Reset(this, onlyEditabled);
        }

        /// <summary>
        /// Recursive, so child collections are cleared with the same onlyEditabled rule.
        /// </summary>
        public static void Reset(CydaLixParameterCollection parameterCollection, bool onlyEditabled) 
        {
            foreach (CydaLixParameter param in parameterCollection)
            {
                // With onlyEditabled, read-only parameters keep their values and their children
                // are not visited.
                if (onlyEditabled && param.ReadOnly)
                    continue;
                // Hidden parameters are never cleared, and neither are their children.
                if (!param.Hidden)
                {
                    param.ValuesToNull();
                    var c = param.Values;
                    if (param.ChildParameters.Count > 0)
                    {
                        CydaLixParameterCollection.Reset(param.ChildParameters, onlyEditabled);
                        // After a parent with children is cleared, it is disabled.
                        param.setIsEnabledInternal(false);
                    }
                }
            }
        }
    }
}
