/*
 * Reads registry values as integers or as booleans, where a boolean is true for any nonzero DWORD.
 * Overloads without a SubKey pass null to the three-argument integer readers. Each boolean reader
 * leaves Data unchanged and returns false when its integer read fails.
 */
namespace TeltaTro.MelsaNex.Registry
{
    using Microsoft.Win32;

    public partial class MelsaNexRegistry
    {
        public static bool GetBooleanCommonValue(string SubKey, string Value, ref bool Data)
        {
            int intData = 0;
            if (GetIntCommonValue(SubKey, Value, ref intData))
            {
                // Example: a stored 2 reads as true, and a stored 0 as false.
                Data = intData != 0;
                return true;
            }
            return false;
        }

        public static bool GetBooleanCommonValue(string Value, ref bool Data)
        {
            int intData = 0;
            if (GetIntCommonValue(null, Value, ref intData))
            {
                Data = intData != 0;
                return true;
            }
            return false;
        }

        public static bool GetBooleanVersionValue(string SubKey, string Value, ref bool Data)
        {
            int intData = 0;
            if (GetIntVersionValue(SubKey, Value, ref intData))
            {
                Data = intData != 0;
                return true;
            }
            return false;
        }

        public static bool GetBooleanVersionValue(string Value, ref bool Data)
        {
            int intData = 0;
            if (GetIntVersionValue(null, Value, ref intData))
            {
                Data = intData != 0;
                return true;
            }
            return false;
        }

        public static bool GetIntCommonValue(string Value, ref int Data) => 
            GetIntCommonValue(null, Value, ref Data);

        public static bool GetIntVersionValue(string Value, ref int Data) => 
            GetIntVersionValue(null, Value, ref Data);

        /// <summary>
        /// The private constructor keeps other classes from creating instances.
        /// </summary>
        private MelsaNexRegistry()
        {
        }

        /// <summary>
        /// Succeeds only when the subkey opens, the value exists and its kind is DWORD. Any other
        /// kind, such as a string, leaves Data as it was and returns false.
        /// </summary>
        private static bool GetIntValue(RegistryKey registryKey, string SubKey, string Value, ref int Data)
        {
            bool flag = false;
            RegistryKey key = registryKey.OpenSubKey(SubKey);
            if (((key != null) && (key.GetValue(Value) != null)) && (key.GetValueKind(Value) == RegistryValueKind.DWord))
            {
                Data = (int) key.GetValue(Value);
                flag = true;
            }
            return flag;
        }
    }
}
