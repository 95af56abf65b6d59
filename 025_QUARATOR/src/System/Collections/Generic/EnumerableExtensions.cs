using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace System.Collections.Generic
{
    /// <summary>
    /// Методы расширения для IEnumerable.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Получает индекс элемента <paramref name="value"/> в коллекции <paramref name="obj"/>
        /// </summary>
        /// <typeparam name="T">Тип элемента коллекции</typeparam>
        /// <param name="obj">коллекция</param>
        /// <param name="value">искомое значение</param>
        public static int IndexOf<T>(this IEnumerable<T> obj, T value)
        {
            return IndexOf(obj, value, null);
        }

        /// <summary>
        /// Получает индекс элемента <paramref name="value"/> в коллекции <paramref name="obj"/> используя <paramref name="comparer"/> для сравнения элементов
        /// </summary>
        /// <typeparam name="T">Тип элемента коллекции</typeparam>
        /// <param name="obj">коллекция</param>
        /// <param name="value">искомое значение</param>
        /// <param name="comparer">используемый для сравнения объект</param>
        public static int IndexOf<T>(this IEnumerable<T> obj, T value, IEqualityComparer<T> comparer)
        {
            // A null comparer means default equality; returns -1 when the item is not found.
            comparer = comparer ?? EqualityComparer<T>.Default;
            var found = obj.Select((a, i) => new { a, i }).FirstOrDefault(x => comparer.Equals(x.a, value));
            if (found != null)
                return found.i;
            else
                return -1;
        }

        /// <summary>
        /// Получает первый элемент, равный <paramref name="findItem"/>
        /// </summary>
        /// <typeparam name="T">Тип элемента коллекции</typeparam>
        /// <param name="collection">коллекция</param>
        /// <param name="findItem">искомое значение</param>
        public static T Find<T>(this IEnumerable<T> collection, T findItem) where T : class
        {
            foreach (var item in collection)
            {
                // Throws if the collection contains a null item; returns null when nothing
                // matches.
                if (item.Equals(findItem))
                    return item;
            }
            return default(T);
        }

        /// <summary>
        /// ищет все элементы множества <paramref name="collection"/>, имеющие свойство <paramref name="findItemPropName"/> со значением <paramref name="val"/>
        /// </summary>
        /// <param name="collection">множество перебираемых объектов</param>
        /// <param name="findItemPropName">имя свойства объекта из множества</param>
        /// <param name="val">искомое значение свойства</param>
        public static List<object> Find(this IEnumerable collection, string findItemPropName, object val)
        {
            List<object> result = new List<object>();
            if (collection != null)
            {
                foreach (object item in collection)
                {
                    object itemValue = ObjectHelper.GetObjectSubItem(item, findItemPropName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    // Values compare by their ToString text, so 1 and "1" match; two nulls also
                    // match.
                    if ((itemValue != null && val != null && itemValue.ToString() == val.ToString()) ||
                        (itemValue == null && val == null))
                        result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// проверяет есть ли в множестве <paramref name="collection"/> объект, имеющий свойство <paramref name="findItemPropName"/> со значением <paramref name="val"/>.
        /// </summary>
        /// <param name="collection">множество перебираемых объектов</param>
        /// <param name="findItemPropName">имя свойства объекта из множества</param>
        /// <param name="val">искомое значение свойства</param>
        public static bool Exists(this IEnumerable collection, string findItemPropName, object val)
        {
            // Unlike Find, a null collection throws here.
            foreach (object item in collection)
            {
                object itemValue = ObjectHelper.GetObjectSubItem(item, findItemPropName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if ((itemValue != null && val != null && itemValue.ToString() == val.ToString()) ||
                    (itemValue == null && val == null))
                    return true;
            }
            return false;
        }

		/// <summary>
		/// проверяет есть ли в множестве <paramref name="collection"/> объект, у которого свойство <paramref name="findItemPropName"/> совпадает с тем же свойством объекта <paramref name="val"/>.
		/// </summary>
		/// <param name="collection">множество перебираемых объектов</param>
		/// <param name="findItemPropName">имя свойства объекта из множества</param>
		/// <param name="val">объект с искомым значением свойства</param>
		public static bool Exists2(this IEnumerable collection, string findItemPropName, object val)
		{
			// The value is read from val and compared against each item's property text; two
			// nulls also match.
			object soughtValue = ObjectHelper.GetObjectSubItem(val, findItemPropName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (object item in collection)
			{
				object itemValue = ObjectHelper.GetObjectSubItem(item, findItemPropName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if ((soughtValue != null && itemValue != null && soughtValue.ToString() == itemValue.ToString()) ||
					(soughtValue == null && itemValue == null))
					return true;
			}
			return false;
		}

        /// <summary>
        /// сравнивает собой коллекцию с коллекцей заданой параметром otherValue
        /// </summary>
        /// <param name="compareResalt">накопитель информации по отличимости</param>
        /// <param name="propertyName">имя сравниваемого свойства</param>
        /// <param name="baseValue">коллекция</param>
        /// <param name="otherValue">сравниваемая коллекция</param>
        /// <param name="allValues">флаг необходимости собирать информацию по совпавшим полям</param>
        /// <param name="name">символьно-цифровое представление значения collection</param>
        public static void CompareCollection(RCompareResalt compareResalt, string propertyName, System.Collections.IEnumerable baseValue,
            System.Collections.IEnumerable otherValue, bool allValues, string name)
        {
            // Each other item is marked "no" until it is paired, so it can be matched at most
            // once; items left unmatched are reported afterwards as present only in the other
            // collection.
            List<NamedValue> otherValues = new List<NamedValue>();
            foreach (object item in otherValue)
            {
                otherValues.Add(new NamedValue(item, "no"));
            }
            foreach (object obj in baseValue)
            {
                bool isFinded = false;
                // Null items, and items that are not IComparableObject, throw.
                if (obj == null)
                    throw new Exception("пока сравниваются только коллекции объектов не содержащие нулл");
                QUARATOR.Business.Core.IComparableObject value = obj as QUARATOR.Business.Core.IComparableObject;
                if (value != null)
                {
                    foreach (NamedValue val in otherValues)
                    {
                        if ((val.Name == "no") && (value.SimpleEquals(val.Value)))
                        {
                            val.Name = "ok";
                            RCompareResultBase treeresult = value.Compare(val.Value as QUARATOR.Business.Core.IComparableObject) as RCompareResultBase;
                            // Matched pairs are recorded only when they differ, unless allValues
                            // asks for all of them.
                            if (!treeresult.AreEqual || allValues) compareResalt.DifList.Add(treeresult);
                            isFinded = true;
                            break;
                        }
                    }
                    if (!isFinded)
                    {
                        RCompareResultBase result;
                        RBaseObject rvalue = value as RBaseObject;
                        if (rvalue == null)
                        {
                            result = new RCompareResaltSimpleProp(propertyName, value, null, false, name);
                            compareResalt.DifList.Add(result);
                        }
                        else
                        {
                            if (allValues)
                                result = value.Compare(null, true) as RCompareResultBase;
                            else
                                result = new RCompareResalt(propertyName, value, null, name);
                            compareResalt.DifList.Add(result);
                        }
                    }
                }
                else
                    throw new Exception("пока сравниваются только коллекции объектов типа RBaseObject");
            }
            foreach (NamedValue val in otherValues)
            {
                if (val.Name == "no")
                {
                    RCompareResultBase result;
                    if (allValues)
                    {
                        result = (val.Value as QUARATOR.Business.Core.IComparableObject).Compare(null, true) as RCompareResalt;
                        foreach (RCompareResultBase item in (result as RCompareResalt).DifList)
                        {
                            // For an item present only in the other collection, the values are
                            // moved to the Other side of the result.
                            item.OtherValue = item.BaseValue;
                            item.BaseValue = null;
                        }
                    }
                    else
                        result = new RCompareResalt(propertyName, null, val.Value, name);
                    compareResalt.DifList.Add(result);
                }
            }
        }

        /// <summary>
        /// добавляет в коллекцию недостающие значения из другой коллекции выполняет простой Merge  объектов типа IComparableObject
        /// </summary>
        /// <param name="baseCollection">коллекция в которую добовлять</param>
        /// <param name="otherCollection">коллекция откуда брать значения</param>
        /// <param name="mergeMode">режим мержа</param>
        /// <param name="changeList">какие свойства проверять на равенство</param>
        public static void MergeCollection(this IList baseCollection, System.Collections.IList otherCollection,
            QUARATOR.Business.Core.MergeMode mergeMode, List<string> changeList = null)
        {
            // When no list is given, only ID is compared during the merge.
            if (changeList == null)
                changeList = new List<string> { "ID" };
            List<NamedValue> baseValues = new List<NamedValue>();
            foreach (object item in baseCollection)
            {
                baseValues.Add(new NamedValue(item, "no"));
            }
            foreach (object obj in otherCollection)
            {
                bool isFinded = false;
                if (obj == null)
                    throw new Exception("пока сравниваются только коллекции объектов не содержащие нулл");
                QUARATOR.Business.Core.IComparableObject value = obj as QUARATOR.Business.Core.IComparableObject;
                if (value != null)
                {
                    foreach (NamedValue val in baseValues)
                    {
                        // Each base item takes at most one match; unmatched other items are
                        // appended and flagged New.
                        if ((val.Name == "no") && (value.SimpleEquals(val.Value)))
                        {
                            val.Name = "ok";
                            (val.Value as QUARATOR.Business.Core.IComparableObject).SimpleMerge(value, changeList, mergeMode);
                            isFinded = true;
                            break;
                        }
                    }
                    if (!isFinded)
                    {
                        baseCollection.Add(value);
                        (value as RObject).New = true;
                    }
                }
                else
                    throw new Exception("пока обединяются только коллекции объектов типа RBaseObject");
            }
        }

    	/// <summary>
    	/// Выбираем значение по имени
    	/// </summary>
    	public static object GetValueByName(this IEnumerable<INamedValue> collection, string name, bool caseSelective = false)
        {
			// A case-insensitive search upper-cases both sides; a null name throws.
			if(!caseSelective) name = name.ToUpper();
            foreach (INamedValue item in collection)
            {
				if((caseSelective ? item.Name : item.Name.ToUpper()) == name) return item.Value;
            }
            return null;
        }

        /// <summary>
        /// Получает коллекцию в соединившую два массива
        /// </summary>
        public static T[] ADD<T>(this T[] Arr1, T[] Arr2) where T : class
        {
            int arr1Count = 0;
            int arr2Count = 0;
            // A null array is treated as empty, so ADD(null, b) returns a copy of b.
            try { arr1Count = Arr1.Length; }
            catch { Arr1 = new T[0]; arr1Count = Arr1.Length; }
            try { arr2Count = Arr2.Length; }
            catch { Arr2 = new T[0]; arr2Count = Arr2.Length; }
            // Always returns a new array; the inputs are left unchanged.
            T[] newArr = new T[arr1Count + arr2Count];
            Arr1.CopyTo(newArr, 0);
            Arr2.CopyTo(newArr, arr1Count);
            return newArr;
        }

        /// <summary>
        /// Получает коллекцию, в которую добавлен объект в конец коллекции
        /// </summary>
        public static T[] ADD<T>(this T[] Arr, T x) //Метод, добавляющий элемент в конец массива
        {
            int len = 0;
            // A null array gives a one-element array holding x.
            if (Arr == null)
            {
                Arr = new T[0];
                len = 0;
            }
            else
                len = Arr.Length;
            T[] newArr = new T[len + 1];
            {
                Arr.CopyTo(newArr, 0);
                newArr[len] = x;
            }
            return newArr;
        }

        /// <summary>
        /// Получает признак наличия элемента в множестве
        /// </summary>
        /// <param name="collection">коллекция</param>
        /// <param name="findItem">элемент</param>
        public static bool Exist<T>(this IEnumerable<T> collection, T findItem) where T : class
        {
            // Throws if the collection contains a null item.
            object found = collection.Find(findItem);
            if (found == null) return false;
            return true;
        }
    }
}
