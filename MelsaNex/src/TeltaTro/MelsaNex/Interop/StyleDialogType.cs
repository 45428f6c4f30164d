namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's style pickers; the callers' other spellings are aliases.
    /// </summary>
    public enum StyleDialogType
    {
        REGIONSTYLEDIALOG = 1,
        LINESTYLEDIALOG,
        SYMBOLSTYLEDIALOG,
        FONTSTYLEDIALOG,
        BRUSHSTYLEDIALOG,
        BRUSHFOREGROUNDCOLORDIALOG,

        Region = REGIONSTYLEDIALOG,
        RegionPicker = REGIONSTYLEDIALOG,
        Line = LINESTYLEDIALOG,
        LinePicker = LINESTYLEDIALOG,
        Symbol = SYMBOLSTYLEDIALOG,
        SymbolPicker = SYMBOLSTYLEDIALOG,
        FontPicker = FONTSTYLEDIALOG
    }
}
