/*
 * Writes workspace XML into its own random temp folder, runs MwsController.readMwsFileName on it
 * and checks the commands and errors collected in DataGridHost.
 */
using System.IO;
using TeltaTro.MelsaNex.Mws;
using Xunit;

namespace MelsaNex.Tests
{
    /// <summary>
    /// Opening an XML workspace (.mws) through MwsController, as the host's RunMwsWorkspace does.
    /// </summary>
    public class WorkspaceTests
    {
        private static string Write(string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "work.mws");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void WorkspaceOpensItsTablesFromItsFolderThenMakesItsMaps()
        {
            string path = Write("<Workspace><Map><Layer Table='Roads'/><Layer Table='Towns'/></Map><Map/>" +
                "<Table File='roads.tab' Alias='Roads'/><Table File='data/towns.tab'/></Workspace>");
            string folder = Path.GetDirectoryName(path);
            DataGridHost.Commands.Clear();

            Assert.True(new MwsController(path).readMwsFileName());

            // Tables come after the maps in the file, yet their Open Table commands run first;
            // paths are joined to the workspace's folder, Alias adds As, and the empty second Map
            // adds no command.
            Assert.Equal(new[]
            {
                "Open Table \"" + Path.Combine(folder, "roads.tab") + "\" As Roads",
                "Open Table \"" + Path.Combine(folder, "data/towns.tab") + "\"",
                "Map From Roads, Towns"
            }, DataGridHost.Commands);
        }

        [Theory]
        [InlineData("<Workbook/>")]
        [InlineData("<Workspace><Table File='roads.tab'/><Table Alias='Towns'/></Workspace>")]
        [InlineData(null)]
        public void BadWorkspaceRunsNothingAndSetsTheHostError(string text)
        {
            // A null text gives a path in a folder that is never created, so the file is missing.
            string path = text != null ? Write(text) : Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "none.mws");
            DataGridHost.Commands.Clear();
            DataGridHost.Errors.Clear();

            // readMwsFileName returns true even for a bad workspace; the failure shows only as one
            // host error and no commands.
            Assert.True(new MwsController(path).readMwsFileName());

            Assert.Empty(DataGridHost.Commands);
            Assert.Single(DataGridHost.Errors);
            Assert.StartsWith((int)e_error.E_FC + "/1368: ", DataGridHost.Errors[0]);
        }
    }
}
