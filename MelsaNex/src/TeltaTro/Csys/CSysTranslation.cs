using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace TeltaTro.Csys
{
    /// <summary>
    /// Translates a coordinate system between the EPSG code space (its codes, also written as
    /// "EPSG:4326", an OGC URN or URL ending in the code) and the host's CoordSys clauses, through
    /// the host's projection list.
    /// </summary>
    public static class CSysTranslation
    {
        private const int CoordSysLength = 512;

        /// <summary>
        /// The coordinate system in the output code space: an EPSG code when that is EPSG, else a
        /// CoordSys clause; null when the host knows no match.
        /// </summary>
        public static unsafe string TranslateCoordSys(string codeSpaceIn, string coordSysIn, string codeSpaceOut)
        {
            int code;
            if (IsEpsg(codeSpaceIn) || IsEpsg(coordSysIn))
            {
                Match number = Regex.Match(coordSysIn ?? "", @"(\d+)\s*$");
                if (!number.Success || !int.TryParse(number.Groups[1].Value, out code))
                {
                    return null;
                }
            }
            else
            {
                IntPtr clause = Marshal.StringToHGlobalAnsi(coordSysIn ?? "");
                try
                {
                    code = Module1.CoordSysToEPSG((sbyte*)clause);
                }
                finally
                {
                    Marshal.FreeHGlobal(clause);
                }
                if (code == 0)
                {
                    return null;
                }
            }
            if (IsEpsg(codeSpaceOut))
            {
                return code.ToString();
            }
            sbyte* coordSys = stackalloc sbyte[CoordSysLength];
            return Module1.EPSGToCoordSys(code, coordSys, CoordSysLength) != 0 ? new string(coordSys) : null;
        }

        private static bool IsEpsg(string text)
        {
            return text != null && text.IndexOf("EPSG", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
