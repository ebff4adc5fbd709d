namespace BraroVan.Document.Services.Share
{
    internal sealed class ShareNotice
    {
        // Sender identity.
        public string SenderDevice;
        public string SenderName;

        // Shared file reference.
        public string Token;
        public string FileName;
        public long   Size;
        public string Permission;   // read | readwrite

        public int    SenderPort;   // sender's share server port

        // Sender's endpoint for fetching the file; may be null.
        public string SenderEndpoint;
    }
}
