using System;
using System.Windows;
using System.Windows.Media;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Interop
{
    internal static partial class InteropUtility
    {
        /// <summary>
        /// The factors from WPF units to device pixels of the screen the visual is on; left as
        /// they are while the visual isn't on screen.
        /// </summary>
        public static void GetDPIScaleFactors(Visual visual, ref double horizontalFactor, ref double verticalFactor)
        {
            PresentationSource source = visual != null ? PresentationSource.FromVisual(visual) : null;
            if (source != null && source.CompositionTarget != null)
            {
                Matrix toDevice = source.CompositionTarget.TransformToDevice;
                horizontalFactor = toDevice.M11;
                verticalFactor = toDevice.M22;
            }
        }

        /// <summary>
        /// True when a window or a layer uses the table.
        /// </summary>
        public static bool IsInUse(uint hTable)
        {
            return Module1.TableIsInUse(hTable) != 0;
        }

        public static unsafe void ShowCreatePointsDialog(void* pTable, bool isSelection)
        {
            Module1.CreatePointsDialog(pTable, (short)(isSelection ? 1 : 0));
        }

        public static unsafe void ShowUpdateColumnDialog(void* pTable, bool isSelection)
        {
            Module1.UpdateColumnDialog(pTable, (short)(isSelection ? 1 : 0));
        }

        /// <summary>
        /// The table list's entry of the open table with this alias; null when none is open under it.
        /// </summary>
        public static TlvTableDefinition GetTableListTableDefinitionObject(string alias)
        {
            uint hTable = TableAliasToHandle(alias);
            return hTable != 0 ? GetTableListTableDefinition(hTable, null) : null;
        }

        /// <summary>
        /// The table list's entry of an open table, under its alias unless a name is given.
        /// </summary>
        public static unsafe TlvTableDefinition GetTableListTableDefinition(uint hTable, string name)
        {
            return new TlvTableDefinition
            {
                Name = name ?? new string(((table*)hTable)->name),
                Path = new string(Module1.TablePath(hTable)),
                TableHandle = (UIntPtr)hTable,
                Type = (enTableType)Module1.TableType(hTable),
                IsInUse = IsInUse(hTable)
            };
        }
    }
}
