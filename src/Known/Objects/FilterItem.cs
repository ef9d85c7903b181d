/*
 * One filter entry: a kind of item and the text naming it.
 */
using System;

namespace DalnoVan.Known.Objects
{
    [Serializable]
    public class FilterItem
    {
        public FilterItemType Type { get; set; }

        public string Content { get; set; }
    }
}
