/*
 * Contract for a layer-adding dialog shown over a parent window handle: it lists the mappable
 * tables, gathers the ones chosen, and shows help.
 */
using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILcAddLayerController
    {
        bool InvokeView(IntPtr hWndParent);

        List<TableDefinition> GetMappableTables();

        void AddToSelectedTables(TableDefinition tableDef);

        List<TableDefinition> GetSelectedTables();

        void ShowHelp();
    }
}
