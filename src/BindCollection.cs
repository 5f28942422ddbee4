/*
 * Holds a list of bound pairs and pushes values across all of them in one direction, in list
 * order.
 */
using System.Collections.Generic;

namespace XNetSocketClient {
    internal class BindCollection : List<BindPair> {
        public void SourceToDest() {
            foreach (var item in this) {
                item.SourceToDest();
            }
        }
        public void DestToSource() {
            foreach (var item in this) {
                item.DestToSource();
            }
        }
    }
}
