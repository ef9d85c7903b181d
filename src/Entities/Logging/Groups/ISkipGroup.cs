/*
 * A skip reason given as raw and translated text, which can be compared for equality with other
 * skip groups.
 */
using System;

namespace DalnoVan.Entities.Logging.Groups
{
    public interface ISkipGroup :  IEquatable<ISkipGroup>
    {
         string ReasonStr { get; }

         string TranslatedReason { get; }
    }
}
