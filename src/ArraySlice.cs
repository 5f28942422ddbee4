/*
 * Wraps an array with an offset and length so code can read, write and copy a sub-range without
 * allocating. Element i of the view is element _index + i of the backing array. Slice builds
 * further views over the same array, so writes through one view show in every view that overlaps
 * it. The non-generic ArraySlice only adds byte-array factories.
 */
using System;

namespace XNetSocketClient {
    internal struct ArraySlice {
        public static ArraySlice<byte> New(byte[] arr, int index, int len) {
            return new ArraySlice<byte>(arr, index, len);
        }
        public static ArraySlice<byte> New(byte[] arr) {
            return new ArraySlice<byte>(arr, 0, arr.Length);
        }
    }
    internal struct ArraySlice<T> {
        private T[] _arr;
        private int _index;
        private int _len;
        public T[] RawArray { get { return _arr; } }

        public int Length {
            get { return _len; }
            set {
                // Rejects a length that would run past the backing array; for example, with _index
                // 6 in a 10-element array, 4 is accepted and 5 throws.
                if (_index + value > _arr.Length) throw new OverflowException();
                _len = value;
            }
        }
        public ArraySlice(T[] arr, int index, int len) {
            _arr = arr;
            _index = index;
            _len = len;
        }
        public T this[int index] {
            get {
                // Only the upper bound is checked, against Length.
                if (index >= Length) throw new OverflowException();
                return _arr[_index + index];
            }
            set {
                if (index >= Length) throw new OverflowException();
                _arr[_index + index] = value;
            }
        }
        public ArraySlice<T> Slice(int index, int len) {
            // The new view shares the backing array, and index is relative to this view's offset.
            return new ArraySlice<T>(_arr, _index + index, len);
        }
        public ArraySlice<T> Slice(int index) {
            // The length runs to the end of the backing array; for example, _index 2 and index 3
            // over 10 elements gives offset 5 and length 5.
            int idx = _index + index;
            return new ArraySlice<T>(_arr, idx, _arr.Length - idx);
        }
        public void Assign(T[] arr) {
            Array.Copy(arr, 0, _arr, _index, arr.Length);
        }
        public void Assign(T[] arr, int index, int len) {
            Array.Copy(arr, index, _arr, _index, len);
        }
        public void CopyTo(T[] arr, int index) {
            Array.Copy(_arr, _index, arr, index, Length);
        }
        public T[] ToArray() {
            // Returns an independent copy of exactly _len elements.
            var arr = new T[_len];
            Array.Copy(_arr, _index, arr, 0, arr.Length);
            return arr;
        }
    }
}
