/*
 * Holds one template file's stored path, display name and numeric identifier.
 */
using BraroVan.Common;

namespace BraroVan.Document.Editor
{
    //模板用的
    class TemplateFile
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public int FileId { get; set; }
    }
}
