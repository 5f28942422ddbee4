/*
 * Maps string keys to integer values and back, using two parallel arrays where index i pairs
 * _keys[i] with _values[i]. Each lookup is a linear Array.IndexOf scan, so with duplicates the
 * first match wins. A missing key or value throws IndexOutOfRangeException.
 */
using System;
using System.Collections.Generic;


namespace XNetSocketClient
{
    /// <summary>
    /// 键值收集
    /// </summary>
    internal class KeyValueCollection
    {
        //只用于KeyValueCollection模块内部 若列表的顺序做调整，还需要做程序测试
        //若需要改变下标则，可以使用指定下标的方式进行操作
        private String[] _keys;
        private int[] _values;

        /// <summary>
        /// 从0开始索引
        /// </summary>
        public KeyValueCollection(String[] keys)
            : this(keys, 0)
        {
        }

        /// <summary>
        /// Values run upward from baseValue in key order. For example, keys {"a","b","c"} with
        /// baseValue 5 give 5, 6 and 7. The caller's array is stored as is, not copied.
        /// </summary>
        public KeyValueCollection(String[] keys, int baseValue)
        {
            this._keys = keys;
            _values = new int[_keys.Length];
            for (int i = 0; i < _values.Length; i++)
            {
                _values[i] = baseValue + i;
            }
        }

        public KeyValueCollection(KeyValuePair<String, int>[] kvArray)
        {
            _keys = new String[kvArray.Length];
            _values = new int[kvArray.Length];
            for (int i = 0; i < kvArray.Length; i++)
            {
                _keys[i] = kvArray[i].Key;
                _values[i] = kvArray[i].Value;
            }
        }

        public String[] Keys
        {
            get
            {
                return _keys;
            }
        }


        /// <summary>
        /// Reverse lookup: it finds the value's position in _values and returns the key at that
        /// position.
        /// </summary>
        public String this[int value]
        {
            get
            {
                int index = Array.IndexOf(_values, value);
                if (index == -1) throw new IndexOutOfRangeException("\"" + value + "\" can't support");
                return _keys[index];
            }
        }


        public int this[String key]
        {
            get
            {
                int index = Array.IndexOf(_keys, key);
                if (index == -1) throw new IndexOutOfRangeException("\"" + key + "\" can't support");
                return _values[index];
            }
        }

    }


}
