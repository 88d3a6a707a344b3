/*
 * Eight static string-to-int dictionaries visible across the assembly; none is created here, so
 * each stays null until other code assigns it.
 */
using System.Collections.Generic;

namespace NorreLix
{
    class TMWhereDictionaries
    {
        /// <summary>
        /// Being static, every reader shares one dictionary and sees any change made to it.
        /// </summary>
        internal static Dictionary<string, int> Table1;
        internal static Dictionary<string, int> Table2;
        internal static Dictionary<string, int> Table3;
        internal static Dictionary<string, int> Table4;
        internal static Dictionary<string, int> Table5;
        internal static Dictionary<string, int> Table6;
        internal static Dictionary<string, int> Table7;
        internal static Dictionary<string, int> Table8;
    }
}
