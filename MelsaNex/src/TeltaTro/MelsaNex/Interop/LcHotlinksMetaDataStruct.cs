using TeltaTro.MelsaNex.Dialogs;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Changed hotlinks of a layer, with the alias of the table whose metadata can keep them.
    /// </summary>
    public class LcHotlinksMetaDataStruct
    {
        public LcHotlinksMetaDataStruct(string tableName, LcHotlinkPropsInfo hotlinkProps)
        {
            TableName = tableName;
            HotlinkProps = hotlinkProps;
        }

        public string TableName { get; private set; }

        public LcHotlinkPropsInfo HotlinkProps { get; private set; }
    }
}
