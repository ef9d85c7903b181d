/*
 * A serializable list of FilterItem entries that adds nothing to List.
 */
using System;
using System.Collections.Generic;

namespace DalnoVan.Known.Objects
{
    [Serializable]
    public class FilterItems : List<FilterItem>
    {
    }
}
