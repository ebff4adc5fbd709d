/*
 * Holds one sitemap entry: its location, last-modified text, change frequency and numeric
 * priority.
 */
using BraroVan.Common;

namespace BraroVan.Document.Editor
{
    //网站地图用
    class PageLinkInfo
    {
        public string loc { get; set; }
        public string lasmod { get; set; }
        public string changefreq { get; set; }
        public double priorty { get; set; }
    }
}
