/*
 * Defines the contract for per-folder-type setup: a descriptor supplies the UI text and switches,
 * and the implementation turns a JSON result into a preview. ApplyBootstrap then applies that
 * result under a project and parent, returning an int.
 */
using System.Text.Json;

namespace BraroVan.Document.Editor
{
    public class BootstrapDescriptor
    {
        public string FolderTypeDisplayName { get; set; }
        public string SystemPrompt { get; set; }
        public string DescriptionPlaceholder { get; set; }
        public string ExamplesPlaceholder { get; set; }
        public string MatchClassId { get; set; }
        public string GenerateButtonLabel { get; set; }
        public bool FallbackToAi { get; set; }
        /// <summary>
        /// UsesAi and ShowExamplesField start as true, while FallbackToAi starts as false, unless
        /// the implementation sets them otherwise.
        /// </summary>
        public bool UsesAi { get; set; } = true;
        public bool ShowExamplesField { get; set; } = true;
        public string InputHint { get; set; }
    }

    public interface IFolderTypeBootstrap
    {
        BootstrapDescriptor GetBootstrapDescriptor();
        string RenderPreview(JsonElement aiResult);
        int ApplyBootstrap(int projectId, int parentId, string folderName,
                           string folderDesc, JsonElement aiResult);

        bool HasParsedContent(JsonElement aiResult);
    }
}
