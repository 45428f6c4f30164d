using System;
using System.Windows.Forms;
using TeltaTro.MelsaNex.Dialogs;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTro.MelsaNex.Controllers
{
    /// <summary>
    /// The hotlink options of a layer or a table: the dialog edits a copy, which OK merges into
    /// the hotlinks given.
    /// </summary>
    public class LcHotlinkPropsController : ILcHotlinkPropsController
    {
        private readonly LcHotlinkPropsInfo _hotlinkInfo;
        private readonly string _tableName;
        private readonly string _seamlessTableName;

        public LcHotlinkPropsController(LcHotlinkPropsInfo hotlinkInfo, string tableName)
            : this(hotlinkInfo, tableName, null)
        {
        }

        /// <summary>
        /// For a layer of a seamless table, the hotlinks belong to the seamless table.
        /// </summary>
        public LcHotlinkPropsController(LcHotlinkPropsInfo hotlinkInfo, string tableName, string seamlessTableName)
        {
            _hotlinkInfo = hotlinkInfo;
            _tableName = tableName;
            _seamlessTableName = seamlessTableName;
        }

        public bool AlwaysWriteMetaData { get; set; }

        /// <summary>
        /// Whether the table's metadata can be written.
        /// </summary>
        public bool CanWriteMetaData()
        {
            return Module1.TableMetadataWritable(InteropUtility.TableAliasToHandle(_seamlessTableName ?? _tableName)) != 0;
        }

        public LcHotlinkPropsInfo GetHotlinkInfo()
        {
            return _hotlinkInfo;
        }

        public bool InvokeView(IntPtr hWndParent)
        {
            LcHotlinkPropsInfo copy = new LcHotlinkPropsInfo();
            copy.Merge(_hotlinkInfo);
            using (LcHotlinkPropsView view = new LcHotlinkPropsView(copy, _seamlessTableName ?? _tableName))
            {
                if (view.ShowDialog(new WindowWrapper(hWndParent)) != DialogResult.OK)
                {
                    return false;
                }
            }
            _hotlinkInfo.Merge(copy);
            return true;
        }
    }
}
