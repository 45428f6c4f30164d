using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's TOOL_SETTINGS (pen, border, brush, font and symbol) of a layer's style.
    /// </summary>
    public class ToolSettingsWrapper : FHandleWrapper
    {
        public ToolSettingsWrapper(UIntPtr handle)
            : base(handle)
        {
        }

        protected override FHandleWrapper Create(UIntPtr handle)
        {
            return new ToolSettingsWrapper(handle);
        }

        protected override unsafe int Size
        {
            get { return sizeof(TOOL_SETTINGS); }
        }

        public void Merge(ToolSettingsWrapper source)
        {
            base.Merge(source);
        }
    }
}
