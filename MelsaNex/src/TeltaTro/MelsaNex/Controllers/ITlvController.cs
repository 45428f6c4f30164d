/*
 * Contract for a table list controller: context menus at a click point, help, and running a table
 * list command by its id.
 */
using System.Windows;
using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ITlvController
    {
        void ShowContextMenus(Point clickPoint);

        void ShowHelp();

        bool ExecuteTableListCommand(TableListCommandId id);
    }
}
