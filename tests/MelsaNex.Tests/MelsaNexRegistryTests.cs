/*
 * Checks the registry readers against HKEY_CURRENT_USER: a DWORD 1 is written in a uniquely named
 * subkey of the Common key and a DWORD 0 under the same value name in Common itself, so each
 * reader's result shows which key it read; the finally block removes both.
 */
using System;
using Microsoft.Win32;
using TeltaTro.MelsaNex.Registry;
using Xunit;

namespace MelsaNex.Tests
{
    public class MelsaNexRegistryTests
    {
        [Fact]
        public void BooleanReadersReadTheNamedValueOfTheNamedKey()
        {
            const string common = "Software\\TeltaTro\\MelsaNex\\Common";
            // Format "N" gives 32 hex digits without hyphens, so the names can't meet existing
            // entries or those of another run.
            string subKey = "Test" + Guid.NewGuid().ToString("N");
            string value = "Flag" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(common + "\\" + subKey))
            {
                key.SetValue(value, 1, RegistryValueKind.DWord);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(common))
            {
                key.SetValue(value, 0, RegistryValueKind.DWord);
            }
            try
            {
                // Each ref starts opposite to what a successful read gives, so a passing assert
                // proves the value was written; missing must keep its start value.
                bool inSubKey = false, inCommon = true, missing = true;
                Assert.True(MelsaNexRegistry.GetBooleanCommonValue(subKey, value, ref inSubKey));
                Assert.True(MelsaNexRegistry.GetBooleanCommonValue(value, ref inCommon));
                Assert.False(MelsaNexRegistry.GetBooleanVersionValue(subKey, value, ref missing));

                Assert.True(inSubKey);
                Assert.False(inCommon);
                Assert.True(missing);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(common + "\\" + subKey);
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(common, true))
                {
                    key.DeleteValue(value);
                }
            }
        }
    }
}
