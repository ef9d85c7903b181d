/*
 * Compares two arrays element by element with object.Equals, treating two nulls or the same array
 * as equal; for example {1,2} and {1,2} match, while null and an empty array do not.
 */
using System;

namespace DalnoVan.Entities.Common
{
    public static class CompareHelper
    {
        public static bool AreEqual<T>(T[] array1, T[] array2)
        {
            if (ReferenceEquals(array1, array2))
                return true;
            if (array1 == null || array2 == null)
                return false;
            if (array1.Length != array2.Length)
                return false;

            for (int i = 0; i < array1.Length; ++i)
                if (!Equals(array1[i], array2[i]))
                    return false;
            
            return true;
        }
    }
}
