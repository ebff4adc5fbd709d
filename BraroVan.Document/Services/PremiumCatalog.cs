using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BraroVan.Document.Properties;

namespace BraroVan.Document.Services;

/// <summary>The cards the Pro tab shows per license — the fetched server catalog when one has arrived,
/// otherwise the built-in list below. The server list is fetched from the relay (<c>GET /catalog</c>).</summary>
public static class PremiumCatalog
{
	private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(12) };
	private static readonly object _gate = new();
	private static List<PremiumCard>? _server;

	public static List<PremiumCard> GetCards()
	{
		lock (_gate)
			if (_server != null && _server.Count > 0) return _server;
		return Fallback();
	}

	/// <summary>Fetch <c>GET {getinfo-base}/catalog</c> for the first reachable relay (primary first);
	/// a changed result wins, an unchanged/unreachable one keeps the current list. Returns true if the
	/// Pro tab should rebuild.</summary>
	public static async Task<bool> RefreshAsync(IEnumerable<string> getInfoUrls, CancellationToken ct)
	{
		// Returns false on cancellation too, even after earlier relays failed, so callers keep the
		// current list.
		if (getInfoUrls == null) return false;
		foreach (string u in getInfoUrls)
		{
			if (ct.IsCancellationRequested) return false;
			string? cat = CatalogUrl(u);
			if (cat == null) continue;
			try
			{
				// The first relay that yields at least one usable card ends the loop; later relays
				// are not consulted.
				string json = await _http.GetStringAsync(cat).ConfigureAwait(false);
				var dtos = JsonSerializer.Deserialize<List<CardDto>>(json);
				if (dtos == null) continue;
				// Known features fall back to the built-in emoji, title and description when a card row
				// doesn't carry one of its own.
				var byFeature = new Dictionary<string, PremiumCard>(StringComparer.OrdinalIgnoreCase);
				// Fallback builds fresh cards each call, so matching entries here never share
				// instances with the stored server list.
				foreach (PremiumCard c in Fallback()) byFeature[c.Feature] = c;
				var list = new List<PremiumCard>();
				foreach (CardDto d in dtos)
				{
					// Rows are kept in server order; SortOrder is read but never applied, so the
					// relay must send rows already ordered.
					if (d == null || string.IsNullOrWhiteSpace(d.Feature)) continue;
					byFeature.TryGetValue(d.Feature, out PremiumCard? prior);
					list.Add(new PremiumCard
					{
						Emoji     = !string.IsNullOrWhiteSpace(d.Emoji) ? d.Emoji : prior?.Emoji,
						Title     = string.IsNullOrWhiteSpace(d.DisplayName) ? prior?.Title ?? d.Feature : d.DisplayName,
						Info      = string.IsNullOrWhiteSpace(d.HelpText) ? prior?.Info ?? "" : d.HelpText,
						Feature   = d.Feature,
						Sku       = d.Sku,
						BuyUrl    = d.BuyUrl
					});
				}
				// An empty catalog is treated like an unreachable relay, so the next URL is tried
				// and the built-in list is never replaced by nothing.
				if (list.Count == 0) continue;
				bool changed;
				// The check and the swap share one lock so a concurrent GetCards never sees a list
				// that was compared against a different predecessor; the new list is stored even
				// when unchanged.
				lock (_gate) { changed = !SameAs(_server, list); _server = list; }
				return changed;
			}
			catch { }
		}
		return false;
	}

	private static string? CatalogUrl(string getInfoUrl)
	{
		if (string.IsNullOrWhiteSpace(getInfoUrl)) return null;
		string u = getInfoUrl.Trim();
		int q = u.IndexOf('?');
		if (q >= 0) u = u[..q];                 // drop a query string, keep any path the primary has
		u = u.TrimEnd('/');
		return u.Length == 0 ? null : u + "/catalog";
	}

	private static bool SameAs(List<PremiumCard>? a, List<PremiumCard> b)
	{
		// Emoji is left out of the comparison, so an emoji-only change is stored but reports no
		// rebuild.
		if (a == null || a.Count != b.Count) return false;
		for (int i = 0; i < a.Count; i++)
			if (a[i].Feature != b[i].Feature || a[i].Title != b[i].Title || a[i].Sku != b[i].Sku
				|| a[i].Info != b[i].Info || a[i].BuyUrl != b[i].BuyUrl) return false;
		return true;
	}

	/// <summary>The built-in cards — emoji + description each, always available offline: the first
	/// non-empty fetched <c>GET /catalog</c> replaces them.</summary>
	private static List<PremiumCard> Fallback() => new()
	{
		new PremiumCard { Emoji = "💬", Title = Strings.Feature_AirChat,      Info = Strings.Premium_Info_AirChat,      Feature = "airchat-pro", Sku = "airchat-pro" },
		new PremiumCard { Emoji = "🌐", Title = Strings.Feature_AirWeb,       Info = Strings.Premium_Info_AirWeb,       Feature = "airweb-pro",  Sku = "airweb-pro" },
		new PremiumCard { Emoji = "🖼\uFE0F", Title = Strings.Feature_PhotoSync, Info = Strings.Premium_Info_PhotoSync,    Feature = "photo-sync",  Sku = "photo-sync" },
		new PremiumCard { Emoji = "🤖", Title = Strings.Home_Tile_Ai,         Info = Strings.Premium_Info_AI,           Feature = "ai-providers", Sku = "ai-providers" },
	};

	// Matches the server's GET /catalog row shape; null rows and rows without a feature are skipped
	// in RefreshAsync, and a response that fails to parse leaves the current list in place.
	private sealed class CardDto
	{
		[JsonPropertyName("feature")]    public string? Feature { get; set; }
		[JsonPropertyName("sku")]        public string? Sku { get; set; }
		[JsonPropertyName("displayName")]public string? DisplayName { get; set; }
		[JsonPropertyName("emoji")]      public string? Emoji { get; set; }
		[JsonPropertyName("helpText")]   public string? HelpText { get; set; }
		[JsonPropertyName("buyUrl")]     public string? BuyUrl { get; set; }
		[JsonPropertyName("sortOrder")]  public int SortOrder { get; set; }
	}
}
