/*
 * Sets this calendar add/edit form's inherited messages and caption from localized strings, and
 * defines a plain id, text and path holder for event images.
 */
using BraroVan.Document.Editor.Properties;

namespace BraroVan.Document.Editor
{
    public class FormCalendar : FormAddEditChart
    {
        public FormCalendar()
        {
            DeleteMessage = Strings.Delete_Calendar_Format;
            AddMessage = Strings.Add_Calendar_Title;
            UpdateMessage = Strings.Update_Calendar_Title;
            // Unlike the other settings, the folder type is a fixed literal rather than a
            // localized string.
            FolderType = "event";
            TitleCaption = Strings.Calendar_Name_Caption;
        }
    }
    public class EventImageType
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Path { get; set; }
    }
}
