using BraroVan.Document.Editor;

namespace BraroVan.Document.Services.Share
{
    // Reference row pointing to a file shared by another user.
    // Stores the sharer's device id, the share token and the share permission.
    internal sealed class ReferenceFileNodeData : BraroVan.Document.Editor.FileDocNodeData
    {
        public string SenderDevice;
        public string ShareToken;
        public string Permission;   // read | readwrite

        /// <summary>
        /// The base gets 0 and fixed values; only the name and extension come from the caller.
        /// </summary>
        public ReferenceFileNodeData(string name, string ext)
            : base(0, name, 0, "file", "disk", "", "")
        {
            FileExt = ext;
        }
    }
}
