using System.Windows.Forms;

namespace BraroVan.Document
{
    /// <summary>
    /// Pop-up window for a node's content; the main window keeps one instance.
    /// </summary>
    public class FormDisplayContent : Form
    {
    }
}
