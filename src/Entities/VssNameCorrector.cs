/*
 * Rewrites paths that start with a mapped drive prefix onto another volume path, using a static
 * copy of the table set by SetVssMapping. Before a mapping is set, or after Clear, names pass
 * through unchanged. Prefixes that are not mapped are logged. Any exception is logged and the
 * original name is returned.
 */
using System;
using System.Collections;
using DalnoVan.Diagnostics.Interfaces;

namespace DalnoVan.Entities
{
    public static class VssNameCorrector
    {
        private static Hashtable map /* vssVolume, systemVolume*/;

        public static void SetVssMapping(Hashtable mapping)
        {
            // Cloning keeps later changes to the caller's table from affecting lookups.
            map = (Hashtable)mapping.Clone();
        }

        public static string CorrectName(string name)
        {
            string fixedName = name;
            try
            {
                // Only a drive-letter path reaches the lookup. A name shorter than two characters,
                // or exactly "C:", throws inside the try and comes back unchanged.
                if (null != map && name[1] == ':')
                {
                    // The key is upper-cased, so map keys must be upper-case too. For example, if
                    // "C:\" maps to "V:\", then "c:\data\f.txt" becomes "V:\data\f.txt".
                    string disk = name.Substring(0, 3).ToUpper();

                    if (map.ContainsKey(disk))
                    {
                        string systemVolume = map[disk].ToString();
                        fixedName = systemVolume + fixedName.Substring(disk.Length);
                    }
                    else
                    {
                        DiagnosticsService.Instance.Log(

                         string.Concat("VssNameCorrect does not contain - ", disk));
                    }
                }
            }
            catch (Exception e)
            {
                // If exception occurred return the name as is
                fixedName = name;

                DiagnosticsService.Instance
                    .Log(string.Format("Exption in CorrectName" +
                            "\nSource name '{0}'\nException {1}", name, e.Message));

            }
            return fixedName;
        }

        public static void Clear()
        {
            map = null;
        }
    }
}
