/*
 * BindPair copies a value between two BindObj ends in either direction. BindFuncObj is an end
 * whose value is read and written through delegates, with an optional converter that applies only
 * when writing.
 */
using System;

namespace XNetSocketClient {
    internal class BindPair {
        BindObj _src;
        BindObj _dst;
        public BindPair(BindObj src, BindObj dst) {
            _src = src;
            _dst = dst;
        }
        public void SourceToDest() {
            _dst.Value = _src.Value;
        }
        public void DestToSource() {
            _src.Value = _dst.Value;
        }
    }

    internal class BindFuncObj : BindObj {
        Func<object> _getValue;
        Action<object> _setValue;
        Func<object, object> _convertValue;
        public BindFuncObj(Func<object> getValue, Action<object> setValue) {
            _getValue = getValue;
            _setValue = setValue;
        }
        /// <summary>
        /// Without a converter every value passes; with one, a value passes when the converter
        /// returns non-null for it.
        /// </summary>
        public bool Check(object value) {
            if (_convertValue == null) return true;
            return _convertValue(value) != null;
        }
        public BindFuncObj AddConverter(Func<object, object> convertValue) {
            // Replaces any earlier converter and returns this, so it can be chained onto the
            // constructor.
            _convertValue = convertValue;
            return this;
        }

        public object Value {
            get {
                return _getValue();
            }
            set {
                // Reads return the getter's result unconverted; only written values go through the
                // converter.
                var v = _convertValue == null ? value : _convertValue(value);
                _setValue(v);
            }
        }
    }
}
