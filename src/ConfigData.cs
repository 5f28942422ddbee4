using System;
using System.Collections.Generic;

namespace XNetSocketClient
{
    /// <summary>
    /// One named entry of a settings list; deep-copied through XNetUtility.Clone, so every subclass
    /// must stay serializable.
    /// </summary>
    [Serializable]
    public class ConfigData
    {
        public string Name = string.Empty;
    }

    public class ConfigDataList : List<ConfigData>
    {
        /// <summary>
        /// Replaces the content of other with deep copies of this list's items.
        /// </summary>
        public void CloneTo(ConfigDataList other)
        {
            other.Clear();
            foreach (var item in this)
            {
                other.Add(XNetUtility.Clone(item));
            }
        }
    }
}
