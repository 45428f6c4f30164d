using System;
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The folder of the program's files, ending in a separator.
        /// </summary>
        public static string GetApplicationDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The aliases of the tables in a host table list.
        /// </summary>
        public static unsafe List<string> GetTableListAliases(uint hTableList)
        {
            List<string> aliases = new List<string>();
            int count = Module1.TableListCount(hTableList);
            for (int i = 0; i < count; i++)
            {
                aliases.Add(new string(Module1.TableListAlias(hTableList, i)));
            }
            return aliases;
        }

        /// <summary>
        /// The GUID of the library record of the open table with this alias; empty when the
        /// library doesn't manage it.
        /// </summary>
        public static unsafe string GetTableLibraryGuid(string alias)
        {
            sbyte* guid = Module1.GetTableLibraryGuid(TableAliasToHandle(alias));
            return guid == null ? string.Empty : new string(guid);
        }
    }
}
