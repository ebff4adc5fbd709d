/*
 * Builds the fixed list of home-screen tiles and marks which licensed ones the user owns. Licence
 * state is read once per BuildCatalog call through a LicenseStore. ShowTrialBadge is derived from
 * Licensed and IsOwned.
 */
using System.Collections.Generic;
using BraroVan.Document.Properties;

namespace BraroVan.Document.Services
{
    public static class DashboardTiles
    {
        public sealed class DashboardTile
        {
            public string Id;
            public string Emoji;
            public string Title;
            public bool Licensed;
            public string EntitlementKey;
            public bool IsOwned;
            /// <summary>
            /// True only for a licensed tile the user lacks; free tiles are always owned, so they
            /// never show the badge.
            /// </summary>
            public bool ShowTrialBadge => Licensed && !IsOwned;
        }

        public static List<DashboardTile> BuildCatalog()
        {
            bool licensingConfigured = false;
            LicenseStore ls = null;
            bool Owned(string feature)
            {
                // With no licensing data or a failed load, every licensed tile counts as owned, so
                // no trial badge appears.
                if (!licensingConfigured || ls == null) return true;
                return ls.HasEntitlement(feature);
            }
            try
            {
                ls = new LicenseStore();
                ls.Load();
                // Licensing counts as configured when any of an API key, at least one entitlement
                // or an expiry value is present.
                licensingConfigured = !string.IsNullOrEmpty(ls.ApiKey)
                                      || (ls.Entitlements != null && ls.Entitlements.Count > 0)
                                      || !string.IsNullOrEmpty(ls.ExpiresAtRaw);
            }
            catch { ls = null; }

            // Four free tiles come first, then the two licensed ones. Owned runs here, after the
            // try block has set ls and licensingConfigured.
            var tiles = new List<DashboardTile>
            {
                new DashboardTile { Id = "notes", Emoji = "📝", Title = Strings.Home_Tile_Notes, Licensed = false, IsOwned = true },
                new DashboardTile { Id = "calendar", Emoji = "📅", Title = Strings.Home_Tile_Calendar, Licensed = false, IsOwned = true },
                new DashboardTile { Id = "records", Emoji = "📋", Title = Strings.Home_Tile_Records, Licensed = false, IsOwned = true },
                new DashboardTile { Id = "bookmarks", Emoji = "🔖", Title = Strings.Home_Tile_Bookmarks, Licensed = false, IsOwned = true },
                new DashboardTile
                {
                    Id = "photos", Emoji = "🖼️", Title = Strings.Home_Tile_Photos,
                    Licensed = true, EntitlementKey = "photo-sync", IsOwned = Owned("photo-sync"),
                },
                new DashboardTile
                {
                    Id = "ai", Emoji = "🤖", Title = Strings.Home_Tile_Ai,
                    Licensed = true, EntitlementKey = "ai-providers", IsOwned = Owned("ai-providers"),
                },
            };

            return tiles;
        }
    }
}
