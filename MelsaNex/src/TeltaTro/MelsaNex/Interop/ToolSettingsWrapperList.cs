using System;
using TeltaTro.MelsaNex.Collections;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The styles of a layer (one per pass of a stacked style) or a picker's list of styles.
    /// </summary>
    public class ToolSettingsWrapperList : PropertyCollection<ToolSettingsWrapper>, ICloneable, IDisposable
    {
        /// <summary>
        /// A list of copies of the styles.
        /// </summary>
        public object Clone()
        {
            ToolSettingsWrapperList copy = new ToolSettingsWrapperList();
            foreach (ToolSettingsWrapper wrapper in this)
            {
                copy.Add((ToolSettingsWrapper)wrapper.Clone());
            }
            return copy;
        }

        /// <summary>
        /// Takes the styles of source position by position; extra styles of source are added as
        /// copies, styles source lacks are dropped.
        /// </summary>
        public void Merge(ToolSettingsWrapperList source)
        {
            while (Count > source.Count)
            {
                RemoveAt(Count - 1);
            }
            for (int i = 0; i < source.Count; i++)
            {
                if (i < Count)
                {
                    this[i].Merge(source[i]);
                }
                else
                {
                    Add((ToolSettingsWrapper)source[i].Clone());
                }
            }
        }

        /// <summary>
        /// Frees the copies the list holds.
        /// </summary>
        public void Dispose()
        {
            foreach (ToolSettingsWrapper wrapper in this)
            {
                wrapper.Dispose();
            }
        }
    }
}
