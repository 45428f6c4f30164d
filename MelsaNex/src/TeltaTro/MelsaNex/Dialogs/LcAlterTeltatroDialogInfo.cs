namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The buttons of the layer control dialog a MapBasic program asked to hide.
    /// </summary>
    public class LcAlterTeltatroDialogInfo
    {
        public bool Add;
        public bool Remove;
        public bool Up;
        public bool Down;
        public bool Display;
        public bool Label;
        public bool Theme;
        public bool Hotlinks;
        public bool Help;
    }
}
