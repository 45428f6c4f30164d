namespace TeltaTro.MelsaNex.Docking
{
    /// <summary>
    /// The window that shows a pane.
    /// </summary>
    internal interface IDockingPaneView
    {
        /// <summary>
        /// Shows the pane's title, side and size or floating rectangle, and hides it when it is
        /// closed or hidden against its side.
        /// </summary>
        void Place();

        bool Activate();

        void Destroy();
    }
}
