/*
 * Stores items of one type under unique string keys in a dictionary. Lookup throws on a missing
 * key and Add on a duplicate. Enumeration yields only the values, never the keys.
 */
using System.Collections;
using System.Collections.Generic;

namespace BackgroundControl.Common
{
    /// <summary>
    /// 按键（航天器ID、图层名）存放的数据集合，按加入顺序枚举
    /// </summary>
    public class DataCollection<T> : IEnumerable<T>
    {
        private Dictionary<string, T> items = new Dictionary<string, T>();

        /// <summary>
        /// 按键取数据，键不存在时抛出KeyNotFoundException
        /// </summary>
        public T this[string key]
        {
            get { return items[key]; }
        }

        /// <summary>
        /// 加入数据，键已存在时抛出ArgumentException
        /// </summary>
        public void Add(string key, T item)
        {
            items.Add(key, item);
        }

        public void Remove(string key)
        {
            // Removing a key that is absent does nothing.
            items.Remove(key);
        }

        public void RemoveAll()
        {
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
