/*
 * Mutable holder for a source's label, URL and topic, enabled by default.
 */
namespace BraroVan.Document.Services
{
	public sealed class NewsSource
	{
		public string Label { get; set; }

		public string Url { get; set; }

		public string Topic { get; set; }

		public bool Enabled { get; set; } = true;
	}
}
