/*
 * Records which page, menu, footer and news templates a web page uses, and persists that choice as
 * a small XML file. Load copies each element it finds over the current values. On any read or
 * parse failure, Load rewrites the file from the current state through Save. Save builds the XML
 * by string concatenation and discards every error. GetTemplateFullPath resolves a stored file id
 * to a full path through a T_File lookup.
 */
using BraroVan.Common;
using System;

namespace BraroVan.Document.Editor
{
    //断开网站模板
    class WebPageTemplateConfig
    {
        public int PageTemplateId { get; set; }
        public int MainMenuId { get; set; }
        public int SubMenuId { get; set; }
        public int NewsContentTemplateId { get; set; }
        public int NewsListTemplateId { get; set; }
        public int FooterId { get; set; }
        public bool CheckMainMenu { get; set; }
        public bool CheckSubMenu { get; set; }
        public bool CheckFooter { get; set; }

        /// <summary>
        /// Sets every id to zero, checks the main menu and footer, and unchecks the sub menu. Load
        /// only overwrites elements present in the file, so calling this first makes missing
        /// elements fall back to these values.
        /// </summary>
        public void Clear()
        {
            this.CheckMainMenu = true;
            this.CheckSubMenu = false;
            this.CheckFooter = true;
            this.PageTemplateId = 0;
            this.MainMenuId = 0;
            this.SubMenuId = 0;
            this.FooterId = 0;
            this.NewsContentTemplateId = 0;
            this.NewsListTemplateId = 0;
        }

        public string GetTemplateFullPath(int m_id)
        {
            // The id is an int, so the appended text holds only digits and possibly a leading
            // minus sign.
            object o = BusinessClass.Instance.TableFile.GetScalar("select FilePath from T_File where FileId=" + m_id.ToString());

            // If no row matches, the method returns an empty string; otherwise the stored path is
            // expanded by DocNodeData.GetFullPath.
            if (o != null) return DocNodeData.GetFullPath(o.ToString());
            return "";
        }

        public void Load(string m_path)
        {
            try
            {
                System.Xml.XmlDocument d = new System.Xml.XmlDocument();
                // With a null resolver, the loader does not fetch external DTDs or entities
                // referenced by the file.
                d.XmlResolver = null;
                d.Load(m_path);
                System.Xml.XmlNode xn = d.SelectSingleNode("template/page");
                if (xn != null)
                {
                    // int.Parse throws on empty or non-numeric text, which sends control to the
                    // catch block.
                    this.PageTemplateId = int.Parse(xn.InnerText);
                }

                xn = d.SelectSingleNode("template/mainmenu");
                if (xn != null)
                {
                    this.MainMenuId = int.Parse(xn.InnerText);
                    // The checked attribute is optional; when it is absent, the current flag is
                    // kept. bool.Parse accepts "True" and "False" in any case, which matches what
                    // Save writes through bool.ToString.
                    System.Xml.XmlAttribute xa = xn.Attributes["checked"];
                    if (xa != null)
                    {
                        this.CheckMainMenu = bool.Parse(xa.Value);
                    }
                }

                xn = d.SelectSingleNode("template/submenu");
                if (xn != null)
                {
                    this.SubMenuId = int.Parse(xn.InnerText);
                    System.Xml.XmlAttribute xa = xn.Attributes["checked"];
                    if (xa != null)
                    {
                        this.CheckSubMenu = bool.Parse(xa.Value);
                    }
                }

                xn = d.SelectSingleNode("template/footer");
                if (xn != null)
                {
                    this.FooterId = int.Parse(xn.InnerText);
                    System.Xml.XmlAttribute xa = xn.Attributes["checked"];
                    if (xa != null)
                    {
                        this.CheckFooter = bool.Parse(xa.Value);
                    }
                }

                xn = d.SelectSingleNode("template/newscontent");
                if (xn != null)
                {
                    this.NewsContentTemplateId = int.Parse(xn.InnerText);
                }

                xn = d.SelectSingleNode("template/newslist");
                if (xn != null)
                {
                    this.NewsListTemplateId = int.Parse(xn.InnerText);
                }

            }
            catch (Exception)
            {
                // A missing file also lands here, so it gets created. Fields read before the
                // failing element keep their new values and are written out. For example, a bad
                // mainmenu value still saves the page id just read.
                this.Save(m_path);
            }
        }

        public void Save(string m_path)
        {
            try
            {
                System.Xml.XmlDocument d = new System.Xml.XmlDocument();
                // With the values set by Clear, this produces <mainmenu
                // checked="True">0</mainmenu>. The element names here must stay identical to the
                // paths Load queries.
                string st = "<template>"+
                "\r\n<page>"+this.PageTemplateId.ToString()+"</page>" +
                "\r\n<mainmenu checked=\"" + this.CheckMainMenu.ToString() + "\">" + this.MainMenuId.ToString() + "</mainmenu>" +
                "\r\n<submenu checked=\"" + this.CheckSubMenu.ToString() + "\">" + this.SubMenuId.ToString() + "</submenu>" +
                "\r\n<footer checked=\"" + this.CheckFooter.ToString() + "\">" + this.FooterId.ToString() + "</footer>" +
                "\r\n<newscontent>" + this.NewsContentTemplateId.ToString() + "</newscontent>" +
                "\r\n<newslist>"+this.NewsListTemplateId.ToString()+"</newslist>" +
                "\r\n</template>\r\n";
                // Parsing the text first means a malformed string throws before anything is
                // written to disk.
                d.LoadXml(st);

                // Any exception, such as an unwritable path, is swallowed, so callers get no
                // signal when saving fails.
                d.Save(m_path);

            }
            catch (Exception)
            {
             }

        }
    }
}
