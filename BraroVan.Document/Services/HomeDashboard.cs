/*
 * Builds the Home page as one self-contained HTML string. It queries the database for recent
 * files, future events and the current project name, reads cached weather and news from their
 * services, and joins these with settings-driven sections (world clocks, promo, onboarding ribbon,
 * premium cards), inline CSS and an inline script. BuildHtml is the entry point and calls the
 * private section builders in page order, each returning its own fragment. The database readers
 * catch query failures and return empty lists or defaults, so a broken source shows an empty-state
 * message instead of throwing. Clicks in the page become JSON messages posted to the native host,
 * and RibbonCountsScript produces a later call that updates ribbon counts in a page already on
 * screen.
 */
using BraroVan.Common.AdoNet;
using BraroVan.Document.Editor;
using BraroVan.Document.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// Builds the welcome Home page - a newspaper-style HTML dashboard - from local data:
    /// recently added documents and upcoming events, plus cached weather and news.
    /// Read-only except the click actions, which are posted back to the host.
    /// </summary>
    public static class HomeDashboard
    {
        /// <summary>
        /// Prefix for a premium card's purchase link when its catalog entry carries no buy URL of
        /// its own; PremiumHtml appends the URL-escaped SKU to it.
        /// </summary>
        private const string BuyUrlBase = "https://www.shop.example/";
        /// <summary>
        /// Target of the promo's help icon. It goes through the page's openUrl, so the host opens
        /// it rather than the embedded page navigating away.
        /// </summary>
        private const string HelpUrl = "https://help.vendor.example";

        /// <summary>
        /// One entry of the Recent Documents card. Folder holds the resolved folder name, not its
        /// id, and is empty when the file has no positive folder id or the lookup finds nothing.
        /// </summary>
        public sealed class RecentDoc
        {
            /// <summary>
            /// Written unquoted into openFile(id) in the page, so the host receives this number
            /// when the entry is clicked.
            /// </summary>
            public int FileId;
            public string Name;
            public string Folder;
            public string Desc;
            public string Ext;
        }

        /// <summary>
        /// An event dated today or later, as kept by UpcomingEvents; Date holds only the calendar
        /// day because the time part is stripped there.
        /// </summary>
        public sealed class UpcomingEvent
        {
            public DateTime Date;
            public string Title;
            public string Type;
            /// <summary>
            /// Zero or negative when the row has no usable folder (SafeInt also gives 0 for NULL or
            /// non-numeric text); BuildHtml then renders the event without a click handler.
            /// </summary>
            public int FolderId;
        }

        /// <summary>
        /// Returns up to max live files, highest FileId first, so a higher id is taken as more
        /// recent. A query exception or a null table gives an empty list, never null, and each
        /// file's folder name is resolved through FolderName with a per-call cache.
        /// </summary>
        public static List<RecentDoc> RecentDocuments(int max = 12)
        {
            var list = new List<RecentDoc>();

            // The soft-delete filter treats both NULL and an empty DeletedAt as a live file. max
            // is an int concatenated into LIMIT, so the limit is applied in the database before
            // any row reaches this method.
            var sql = "SELECT FileId, FileName, FileDesc, FileExt, FolderId FROM T_File "
                    + "WHERE (DeletedAt IS NULL OR DeletedAt = '') "
                    + "ORDER BY FileId DESC LIMIT " + max;
            DataTable dt;
            // A failed query returns the empty list, so the page still renders and shows the "no
            // recent documents" message instead of failing.
            try { dt = Db.GetDataTable(sql); } catch (Exception) {
                return list;
            }
            if (dt == null) return list;

            // Folder id to name cache, living only for this call. Files sharing a folder cost one
            // lookup: 12 files spread over 3 folders issue 3 folder queries, not 12.
            var folderNames = new Dictionary<int, string>();
            foreach (DataRow r in dt.Rows)
            {
                list.Add(new RecentDoc
                {
                    FileId = SafeInt(r["FileId"]),
                    Name   = SafeStr(r["FileName"]),
                    Desc   = SafeStr(r["FileDesc"]),
                    Ext    = SafeStr(r["FileExt"]),
                    Folder = FolderName(SafeInt(r["FolderId"]), folderNames)
                });
            }
            return list;
        }

        /// <summary>
        /// Reads every event row and keeps those whose date parses and falls on today or later. It
        /// then sorts them ascending by date and trims to max. The filtering is done in memory
        /// because EventDate is read as text and parsed with the current culture's rules.
        /// </summary>
        public static List<UpcomingEvent> UpcomingEvents(int max = 12)
        {
            var list = new List<UpcomingEvent>();
            DataTable dt;
            // The whole table is loaded with no SQL-side date filter or limit; any exception
            // yields the empty list.
            try { dt = Db.GetDataTable("SELECT EventDate, Description, EventType, FolderId FROM T_Event"); }
            catch { return list; }
            if (dt == null) return list;

            var today = DateTime.Today;
            foreach (DataRow r in dt.Rows)
            {
                DateTime d;
                // Rows with an empty or unparseable date are skipped one by one rather than
                // failing the whole list. Parsing uses the current culture, so the same text can
                // parse differently under another culture.
                if (!DateTime.TryParse(SafeStr(r["EventDate"]), out d)) continue;
                // Compared by day only: an event at any time today is still upcoming, while one
                // dated yesterday is dropped.
                if (d.Date < today) continue;
                list.Add(new UpcomingEvent
                {
                    Date = d.Date,
                    Title = SafeStr(r["Description"]),
                    Type = SafeStr(r["EventType"]),
                    FolderId = SafeInt(r["FolderId"])
                });
            }
            // Sorting comes before trimming, so the entries kept are the nearest dates. List.Sort
            // is not stable, so events on the same day may come out in any order.
            list.Sort((a, b) => a.Date.CompareTo(b.Date));
            // With 20 matches and max 12, RemoveRange(12, 8) removes the last 8 and leaves indices
            // 0 to 11. With max 0 every entry is removed.
            if (list.Count > max) list.RemoveRange(max, list.Count - max);
            return list;
        }

        /// <summary>
        /// Name for the masthead title. It is the first project whose status is 'current', and the
        /// localized default is used when no such row exists, the name is blank, or the query
        /// throws.
        /// </summary>
        public static string CenterName()
        {
            try
            {
                // LIMIT 1 with no ORDER BY, so if several projects are marked current, the
                // database decides which row comes first.
                var dt = Db.GetDataTable("SELECT ProjectName FROM T_Project WHERE ProjectStatus = 'current' LIMIT 1");
                if (dt != null && dt.Rows.Count > 0)
                {
                    var name = SafeStr(dt.Rows[0]["ProjectName"]);
                    if (!string.IsNullOrWhiteSpace(name)) return name;
                }
            } catch { }
            return Strings.Home_DefaultCenterName;
        }

        /// <summary>
        /// True when nothing has been imported yet - zero folders and zero (non-deleted) files.
        /// Counts are cheap single-row queries over the current project's library.
        /// </summary>
        public static bool IsLibraryEmpty()
        {
            // Every failure path answers false (not empty), whether the project id is unknown or a
            // query throws, so an error never reports an empty library.
            try
            {
                // Both counts are scoped to the project currently open in the document tree, read
                // through DocNodeData.
                int pid = DocNodeData.ProjectId;
                if (pid <= 0) return false; // can't tell

                // Files are counted first because one live file alone proves the library is not
                // empty, which skips the folder query in that case. Only files whose folder
                // belongs to this project are counted.
                var files = Db.GetDataTable(
                    "SELECT COUNT(*) AS c FROM T_File WHERE FolderId IN (SELECT FolderId FROM T_Folder WHERE ProjectId=" + pid
                    + ") AND (DeletedAt IS NULL OR DeletedAt = '')");
                // A missing row or a count SafeInt cannot read (it becomes 0) falls through to the
                // folder check instead of returning here.
                if (files != null && files.Rows.Count > 0 && SafeInt(files.Rows[0]["c"]) > 0) return false;

                var folders = Db.GetDataTable("SELECT COUNT(*) AS c FROM T_Folder WHERE ProjectId=" + pid);
                // At this point there are no live files. The library counts as empty only if the
                // project also has no folders, so a project holding only empty folders is not
                // empty.
                int folderCount = (folders != null && folders.Rows.Count > 0) ? SafeInt(folders.Rows[0]["c"]) : 0;
                return folderCount == 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Produces the complete page in a fixed order: masthead with clocks, promo, onboarding
        /// ribbon, premium section and news, then a two-column flow of weather, recent documents
        /// and upcoming events, then the script. Data is read once at the start. After loading, the
        /// page changes only through client-side clock ticks, tab switches, ribbon toggles and
        /// RibbonCountsScript, so new documents or events need a fresh call.
        /// </summary>
        public static string BuildHtml()
        {
            // Both lists are capped at 12 entries; the card bodies scroll, so long lists do not
            // stretch the page.
            var docs = RecentDocuments(12);
            var events = UpcomingEvents(12);
            var center = CenterName();
            // The UI culture formats the long masthead date and the event dates, so they follow
            // the interface language rather than the regional format culture.
            var ci = CultureInfo.CurrentUICulture;
            // "D" is the culture's long date pattern. DateTime.Now is read once, so the masthead
            // shows the date at render time and does not roll over in a page left open past
            // midnight.
            var dateStr = DateTime.Now.ToString("D", ci);

            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset='utf-8'>");
            sb.Append("<style>").Append(Css()).Append("</style></head><body>");

            // Masthead: title, date and Refresh / History / Settings, with the configured world
            // clocks split either side of the title (left column, then right column).
            var settings = DashboardSettings.Load();
            // A null clock list in the settings is treated as no clocks.
            var clocks = settings.Clocks ?? new List<WorldClock>();
            var shown = new List<WorldClock>();
            // Entries with neither a label nor a time zone are dropped. A clock with only one of
            // the two still shows, because AppendClocks falls back to the zone as the label.
            foreach (var c in clocks) if (c != null && (!string.IsNullOrWhiteSpace(c.Label) || !string.IsNullOrWhiteSpace(c.TimeZone))) shown.Add(c);
            // The left column takes the extra clock on an odd count. With 5 clocks, half is 3: the
            // left gets indices 0 to 2 and the right gets 3 and 4. With 1 clock, half is 1 and
            // only the left column is filled.
            int half = (shown.Count + 1) / 2; // rounded up
            sb.Append("<div class='masthead'>");
            // Left clocks are written before the title and right clocks after it. The CSS
            // positions both columns absolutely at the masthead's edges, so the centered title is
            // not pushed aside.
            if (shown.Count > 0) AppendClocks(sb, shown, 0, half, "left");
            // The center name and date pass through Enc because they come from the database and
            // from culture data and are inserted as HTML text.
            sb.Append("<div class='title'>").Append(Enc(center)).Append("</div>")
              .Append("<div class='date'>").Append(Enc(dateStr)).Append("</div>")
              .Append("<div class='actions'>")
              .Append("<a onclick=\"refreshAll()\">").Append(Enc(Strings.Home_Refresh)).Append("</a>")
              .Append(" · <a onclick=\"openHistory()\">").Append(Enc(Strings.Home_History)).Append("</a>")
              .Append(" · <a onclick=\"openSettings()\">").Append(Enc(Strings.Home_Settings)).Append("</a>")
              .Append("</div>");
            // Emitted only when clocks remain after the left half; with one clock the right column
            // is skipped.
            if (shown.Count > half) AppendClocks(sb, shown, half, shown.Count, "right");
            sb.Append("</div>");

            // Produce sales promo (call-to-action, first).
            sb.Append(PromoHtml());

            // Onboarding ribbon: header + per-category import cards. Always rendered - once
            // everything's linked the counts read "All linked".
            sb.Append(RibbonHtml());

            // Premium content cards that are not licensed yet (hidden when all are owned).
            sb.Append(PremiumHtml());

            // News (cached) + the two-column card flow.
            sb.Append(NewsLeadHtml());
            // .columns uses CSS multi-column layout, so the three cards flow top to bottom into
            // two columns (one column below 680px). Each card avoids breaking across columns.
            sb.Append("<div class='columns'>");

            // The weather card comes first in the flow, so it heads the left column.
            sb.Append(WeatherCardHtml());

            // Recent Documents
            sb.Append("<section class='card scrollcard'>")
              .Append("<h2>").Append(Enc(Strings.Home_RecentDocs)).Append("</h2>")
              .Append("<div class='scrollbody'>");
            // The empty message and the loop never both produce output: with no documents the loop
            // adds nothing.
            if (docs.Count == 0)
                sb.Append("<p class='empty'>").Append(Enc(Strings.Home_NoRecentDocs)).Append("</p>");
            foreach (var d in docs)
            {
                // FileId is an int, so it goes into the JavaScript call unquoted and needs no
                // escaping.
                sb.Append("<div class='item doc' onclick=\"openFile(").Append(d.FileId).Append(")\">")
                  .Append("<div class='name'>").Append(Enc(d.Name)).Append("</div>");
                // The folder line appears only when a name was resolved; files without a folder
                // show just their name.
                if (!string.IsNullOrWhiteSpace(d.Folder))
                    sb.Append("<div class='meta'>").Append(Enc(d.Folder)).Append("</div>");
                // The description is cut to 140 characters before encoding, so the added ellipsis
                // and the cut can never split an entity such as &amp;.
                if (!string.IsNullOrWhiteSpace(d.Desc))
                    sb.Append("<div class='desc'>").Append(Enc(Trim(d.Desc, 140))).Append("</div>");
                sb.Append("</div>");
            }
            sb.Append("</div></section>");

            // Upcoming Events
            sb.Append("<section class='card scrollcard'>")
              .Append("<h2>").Append(Enc(Strings.Home_UpcomingEvents))
              .Append(" <a class='addlink' onclick=\"openAddEvent()\">").Append(Enc(Strings.Home_AddEvent)).Append("</a></h2>")
              .Append("<div class='scrollbody'>");
            if (events.Count == 0)
                sb.Append("<p class='empty'>").Append(Enc(Strings.Home_NoEvents)).Append("</p>");
            // Events come already sorted by date and capped at 12 by UpcomingEvents.
            foreach (var ev in events)
            {
                // Only events with a positive folder id get the clk class (pointer cursor, hover
                // highlight) and an openEvent handler. The host receives the folder id, not an id
                // of the event itself.
                if (ev.FolderId > 0)
                    sb.Append("<div class='item evt clk' onclick=\"openEvent(").Append(ev.FolderId).Append(")\">");
                else
                    sb.Append("<div class='item evt'>");
                // The custom pattern keeps weekday, month and day in the same order in every
                // culture, and only the names are localized. A blank title shows the localized
                // untitled text.
                sb.Append("<div class='evtdate'>").Append(Enc(ev.Date.ToString("ddd, MMM d", ci))).Append("</div>")
                  .Append("<div class='name'>").Append(Enc(string.IsNullOrWhiteSpace(ev.Title) ? Strings.Home_UntitledEvent : ev.Title)).Append("</div>")
                  .Append("</div>");
            }
            sb.Append("</div></section>");

            // Closes the two-column flow. The script follows in the same builder, and its click
            // functions all wrap postMessage in try/catch, so the page does not throw when opened
            // outside the host.
            sb.Append("</div>"); // .columns (two-column flow)

            // Page script: click actions post JSON back to the host via chrome.webview.
            sb.Append("<script>")
              .Append("function openFile(id){try{window.chrome.webview.postMessage(JSON.stringify({action:'openFile',id:id}));}catch(e){}}")
              .Append("function openEvent(id){try{window.chrome.webview.postMessage(JSON.stringify({action:'openEvent',id:id}));}catch(e){}}")
              .Append("function openAddEvent(){try{window.chrome.webview.postMessage(JSON.stringify({action:'addEvent'}));}catch(e){}}")
              .Append("function openUrl(u){try{window.chrome.webview.postMessage(JSON.stringify({action:'openUrl',url:u}));}catch(e){}}")
              .Append("function openSettings(){try{window.chrome.webview.postMessage(JSON.stringify({action:'openSettings'}));}catch(e){}}")
              .Append("function openHistory(){try{window.chrome.webview.postMessage(JSON.stringify({action:'openHistory'}));}catch(e){}}")
              .Append("function refreshAll(){try{window.chrome.webview.postMessage(JSON.stringify({action:'refresh'}));}catch(e){}}")
              .Append("function addFolders(){try{window.chrome.webview.postMessage(JSON.stringify({action:'addFolders'}));}catch(e){}}")
              .Append("function launchTile(id){try{window.chrome.webview.postMessage(JSON.stringify({action:'launchTile',id:id}));}catch(e){}}")
              // Onboarding ribbon: per-card checkboxes (default checked) with per-card info popovers.
              .Append("var _rbSel={};")
              // Post to the native host; guarded so a stray call can never throw in the page.
              .Append("function _post(o){try{window.chrome.webview.postMessage(JSON.stringify(o));}catch(e){}}")
              .Append("function cardInfo(id){var c=document.querySelector(\".rb-card[onclick*='\"+id+\"']\");if(c)c.classList.toggle('show-info');}")
              .Append("function cardToggle(ev,id){ev.stopPropagation();_rbSel[id]=ev.target.checked;var any=false;for(var k in _rbSel){if(_rbSel[k])any=true;}var b=document.getElementById('rb-import');if(b)b.disabled=!any;}")
              // Posts only the ids of the checked cards.
              .Append("function startImport(){var ids=[];for(var k in _rbSel){if(_rbSel[k])ids.push(k);}if(ids.length)_post({action:'startImport',ids:ids});}")
              .Append("function toggleRibbon(){var r=document.getElementById('ribbon');if(!r)return;var c=r.classList.toggle('collapsed');_post({action:'ribbonToggle',collapsed:c});}")
              .Append("function togglePremium(){var r=document.getElementById('premium');if(!r)return;var c=r.classList.toggle('collapsed');_post({action:'premiumToggle',collapsed:c});}")
              .Append("function togglePremiumCards(){var s=document.getElementById('premium');if(s)s.classList.toggle('cards-open');}")
              .Append("function speakWelcome(t){try{if(!window.speechSynthesis)return;window.speechSynthesis.cancel();window.speechSynthesis.speak(new SpeechSynthesisUtterance(t));}catch(e){}}")
              .Append("function signIn(){_post({action:'signIn'});}")
              .Append("function _rbInit(){var cbs=document.querySelectorAll('.rb-check');for(var i=0;i<cbs.length;i++){var c=cbs[i].closest('.rb-card');if(c){var id=(c.getAttribute('onclick')||'').replace(/[^']*'([^']*)'.*/,'$1');if(id)_rbSel[id]=cbs[i].checked;}}}")
              // RibbonCountsScript() fires updateRibbonCounts({"id":"text",...}) with only the finished
              // cards, so the rest keep their current text.
              .Append("function updateRibbonCounts(m){try{for(var id in m){var c=document.querySelector(\".rb-card[onclick*='\"+id+\"'] .rb-count\");if(c)c.textContent=m[id];}var b=document.getElementById('rb-import');if(b){var any=false;for(var k in _rbSel){if(_rbSel[k])any=true;}b.disabled=!any;}var s=document.getElementById('rb-status');if(s)s.textContent='';}catch(e){}}")
              // Safety net: if the counts never arrive, enable the button after 2.5s rather than
              // leaving it permanently disabled. Only enables it.
              .Append("function _rbEnableSoon(){setTimeout(function(){var b=document.getElementById('rb-import');if(b&&b.disabled){var any=false;for(var k in _rbSel){if(_rbSel[k])any=true;}b.disabled=!any;}},2500);}")
              .Append("_rbInit();_rbEnableSoon();")
              // Weather location tabs (one forecast panel per configured location).
              .Append("function weatherTab(i){var t=document.querySelectorAll('.weather .wtab');for(var a=0;a<t.length;a++){t[a].className=(t[a].getAttribute('data-i')==i)?'wtab active':'wtab';}var p=document.querySelectorAll('.weather .wpanel');for(var b=0;b<p.length;b++){p[b].style.display=(p[b].getAttribute('data-i')==i)?'block':'none';}}")
              // World clocks, ticking every 10s in the browser's own zone conversion.
              .Append("function tickClocks(){var e=document.querySelectorAll('.clock');for(var i=0;i<e.length;i++){var z=e[i].getAttribute('data-tz');try{var o={hour:'2-digit',minute:'2-digit'};if(z)o.timeZone=z;var s=new Date().toLocaleTimeString([],o);var n=e[i].querySelector('.t');if(n)n.textContent=s;}catch(x){}}}" + "tickClocks();setInterval(tickClocks,10000);")
              .Append("</script>");
            // The script sits just before </body>, so its start-up calls (_rbInit, _rbEnableSoon,
            // tickClocks) run only after every element they query has been parsed. The ribbon
            // functions find cards by matching the id inside each card's onclick text, not by a
            // separate attribute.
            sb.Append("</body></html>");
            // The result is one complete document with its CSS and script inline and no external
            // resources, so the host can load it as a single string.
            return sb.ToString();
        }

        #region Weather

        // Weather is refreshed in the background by WeatherService; the page only renders the cache.

        public static System.Threading.Tasks.Task<bool> RefreshWeatherAsync()
        {
            // Loads the settings fresh on each call and refreshes without a cancellation token,
            // returning the service's task as is. The page shows the new data only when BuildHtml
            // runs again.
            return WeatherService.RefreshAsync(DashboardSettings.Load(), default(System.Threading.CancellationToken));
        }
        #endregion

        #region News

        // News is refreshed by NewsService; the page only renders the cached result.

        public static System.Threading.Tasks.Task<bool> RefreshNewsAsync()
        {
            // Same pattern as the weather refresh: fresh settings, no cancellation, and the page
            // reflects the result only on its next build.
            return NewsService.RefreshAsync(DashboardSettings.Load(), default(System.Threading.CancellationToken));
        }

        /// <summary>Lead news section: the cached brief and the headline groups.</summary>
        private static string NewsLeadHtml()
        {
            // Unlike the cards in the column flow, this section sits full width above them and has
            // its own scroll limit in the CSS.
            var sb = new StringBuilder();
            sb.Append("<section class='news'><h2 class='newshdr'>").Append(Enc(Strings.Home_News)).Append("</h2>");

            var news = NewsService.Cached;
            // A null cache, a failed fetch and a result with no groups all show the loading text.
            // The section and header are still emitted, so the page layout stays the same.
            if (news == null || !news.Ok || news.Groups.Count == 0)
            {
                sb.Append("<p class='empty'>").Append(Enc(Strings.Home_NewsLoading)).Append("</p></section>");
                return sb.ToString();
            }

            // The brief is optional and shown only when it has visible text.
            if (!string.IsNullOrWhiteSpace(news.Brief))
                sb.Append("<p class='brief'>").Append(Enc(news.Brief)).Append("</p>");

            // Groups flow through their own two-column layout. Each group avoids breaking across
            // columns, so a headline list stays together.
            sb.Append("<div class='newsgrid'>");
            foreach (var g in news.Groups)
            {
                sb.Append("<div class='newsgroup'>");
                // Untitled groups render their items without a heading.
                if (!string.IsNullOrWhiteSpace(g.Title))
                    sb.Append("<h3>").Append(Enc(g.Title)).Append("</h3>");
                foreach (var item in g.Items)
                {
                    // Only web links are clickable.
                    bool linked = !string.IsNullOrWhiteSpace(item.Link)
                                  && (item.Link.StartsWith("http://") || item.Link.StartsWith("https://"));
                    // StartsWith here is a case-sensitive string check, so a link whose scheme is
                    // written in capitals is shown as plain text without a click handler.
                    sb.Append("<div class='nitem'>");
                    // The link is &-encoded for the HTML attribute first, then JsAttr escapes
                    // backslashes and quotes for the single-quoted JavaScript string. The browser
                    // decodes &amp; back before the handler runs, so openUrl receives the original
                    // URL.
                    if (linked)
                        sb.Append("<div class='nhead' onclick=\"openUrl('").Append(JsAttr(item.Link.Replace("&", "&amp;"))).Append("')\">").Append(Enc(item.Headline)).Append("</div>");
                    else
                        sb.Append("<div class='nhead nolink'>").Append(Enc(item.Headline)).Append("</div>");
                    // Summary and source lines are both optional and are left out when blank.
                    if (!string.IsNullOrWhiteSpace(item.Summary))
                        sb.Append("<div class='nsum'>").Append(Enc(item.Summary)).Append("</div>");
                    if (!string.IsNullOrWhiteSpace(item.Source))
                        sb.Append("<div class='nsrc'>").Append(Enc(item.Source)).Append("</div>");
                    sb.Append("</div>");
                }
                sb.Append("</div>");
            }
            // Closes the grid and the news section together.
            sb.Append("</div></section>");
            return sb.ToString();
        }
        #endregion

        #region Onboarding ribbon

        /// <summary>
        /// Call-to-action fragment for adding folders: its button posts addFolders to the host
        /// through the page script, and every visible text is a localized resource.
        /// </summary>
        private static string GetStartedHtml()
        {
            var sb = new StringBuilder();
            // The gs-* CSS classes style this block, including the left-aligned hint above the
            // centered title.
            sb.Append("<section class='getstarted'>")
              .Append("<div class='gs-hint'>").Append("◀ ").Append(Enc(Strings.Home_GetStarted_LeftHint)).Append("</div>")
              .Append("<div class='gs-title'>").Append(Enc(Strings.Home_GetStarted_Title)).Append("</div>")
              .Append("<div class='gs-body'>").Append(Enc(Strings.Home_GetStarted_Body)).Append("</div>")
              .Append("<button class='gs-btn' onclick=\"addFolders()\">").Append("＋ ").Append(Enc(Strings.Home_GetStarted_AddFolders)).Append("</button>")
              .Append("</section>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the one-shot script that fills in the welcome ribbon's import-count texts.
        /// Kept as its own method so it can be fired again whenever fresh counts are available.
        ///
        /// Returns an empty string while the counts are still unknown: firing with nothing would make
        /// <c>updateRibbonCounts</c> blank out anything already on screen.
        /// </summary>
        public static string RibbonCountsScript()
        {
            // Cards are rebuilt on every call, so the counts reflect the state OnboardingRibbon
            // holds when this runs, not when the page was built.
            var cards = OnboardingRibbon.BuildCards();
            var sb = new StringBuilder("updateRibbonCounts({");
            bool first = true;
            foreach (var c in cards)
            {
                if (c.Count < 0) continue; // still counting - never blank out an already-written count
                // Zero means nothing is left to import and shows the all-linked text. A positive
                // count is placed in the localized format, so 7 yields that format with 7
                // substituted.
                string txt = c.Count == 0 ? Strings.Ribbon_AllLinked : string.Format(Strings.Ribbon_NewCount_Format, c.Count);
                // Guards against a missing resource string, so the JavaScript literal below is
                // never built from null.
                if (txt == null) txt = "";
                // The text sits inside a double-quoted JavaScript string. Backslashes are escaped
                // before quotes, because doing quotes first would double the backslashes they add.
                string val = txt.Replace("\\", "\\\\").Replace("\"", "\\\"");
                if (!first) sb.Append(',');
                // Entries are comma-separated, with the comma placed before every entry except the
                // first, so no trailing comma is produced.
                sb.Append('"').Append(JsAttr(c.Id)).Append("\":\"").Append(val).Append('"');
                first = false;
            }
            // With two finished cards the result reads like updateRibbonCounts({"a":"<all-linked
            // text>","b":"<3 new text>"}). Cards left out keep whatever text the page already
            // shows.
            sb.Append("})");
            // first is still true only when every card was skipped. The empty string then tells
            // the caller there is nothing to run.
            return first ? string.Empty : sb.ToString();
        }

        /// <summary>
        /// Collapsible intro ribbon: one card per import category carrying an "N new" count, an ⓘ
        /// summary and a checkbox (checked by default), plus a Start Import button and a status line.
        /// The collapse state persists; without a saved preference the ribbon starts collapsed once
        /// the library has content.
        /// </summary>
        private static string RibbonHtml()
        {
            // The card list is built once here and used for both the card markup and the
            // scanning-status check below.
            var cards = OnboardingRibbon.BuildCards();

            // Load the persisted collapse state ONCE so both the CSS class and the chevron agree.
            bool? collapsedPref = DashboardSettings.Load().RibbonCollapsed;
            // With no saved preference, the ribbon starts collapsed when the library already has
            // user content and expanded for a new user. A saved value, true or false, always wins.
            bool collapsed = collapsedPref ?? OnboardingRibbon.HasUserContent();

            var sb = new StringBuilder();
            // The collapsed class hides .rb-body through the CSS. toggleRibbon flips it in the
            // page and posts the new state to the host as ribbonToggle.
            sb.Append("<section class='ribbon").Append(collapsed ? " collapsed" : "").Append("' id='ribbon'>");

            // Title bar with a chevron, rendered even with zero cards.
            sb.Append("<div class='rb-bar' onclick=\"toggleRibbon()\">")
              .Append("<span class='rb-chev'>").Append(collapsed ? "▸" : "▾").Append("</span> ")
              .Append("<span class='rb-title'>").Append(Enc(Strings.Ribbon_Header)).Append("</span>")
              .Append("</div>");

            // Everything below the title bar goes inside rb-body, so collapsing hides the intro,
            // the cards and the import button together.
            sb.Append("<div class='rb-body'>");
            sb.Append("<div class='rb-intro'>").Append(Enc(Strings.Ribbon_Intro)).Append("</div>");

            // Onboarding cards + the import action bar.
            if (cards.Count > 0)
            {
                // With no cards, neither the card row nor the import bar is emitted, which leaves
                // only the title bar and the intro.
                sb.Append("<div class='rb-cards'>");
                foreach (var c in cards)
                {
                    // Three states: a negative count is still counting, zero is all linked, and a
                    // positive count shows N new. RibbonCountsScript later replaces the counting
                    // text using the same wording.
                    string countTxt = c.Count < 0 ? Strings.Ribbon_Counting
                                    : c.Count == 0 ? Strings.Ribbon_AllLinked
                                    : string.Format(Strings.Ribbon_NewCount_Format, c.Count);
                    // Escaped once and reused for both onclick arguments and the info box id.
                    string safeId = JsAttr(c.Id);
                    // The page reads the card id back from this onclick text: _rbInit takes the
                    // first single-quoted value, and cardInfo and updateRibbonCounts select cards
                    // whose onclick contains it. cardInfo must stay the first quoted call.
                    // cardToggle stops propagation, so ticking the box does not also toggle the
                    // info box.
                    sb.Append("<div class='rb-card' onclick=\"cardInfo('").Append(safeId).Append("')\">")
                      .Append("<input type='checkbox' class='rb-check' checked onclick=\"cardToggle(event,'").Append(safeId).Append("')\">")
                      .Append("<span class='rb-i'>ⓘ</span>")
                      .Append("<div class='rb-emoji'>").Append(c.Emoji).Append("</div>")
                      .Append("<div class='rb-cardtitle'>").Append(Enc(c.Title)).Append("</div>")
                      .Append("<div class='rb-count'>").Append(Enc(countTxt)).Append("</div>")
                      .Append("<div class='rb-infobox' id='info-").Append(safeId).Append("'>").Append(Enc(c.Info)).Append("</div>")
                      .Append("</div>");
                }
                sb.Append("</div>");

                // "Scanning" only while a card's count is still unknown.
                bool anyUnknown = false;
                // The scan stops at the first card whose count is still unknown.
                foreach (var c in cards)
                    if (c.Count < 0) { anyUnknown = true; break; }
                // The button starts disabled in the markup. updateRibbonCounts, or the 2.5-second
                // fallback, enables it when at least one card is checked, and every checkbox
                // starts checked. The status text is cleared by updateRibbonCounts.
                sb.Append("<div class='rb-actions'>")
                  .Append("<button class='rb-btn' id='rb-import' onclick=\"startImport()\" disabled>＋ ")
                  .Append(Enc(Strings.Ribbon_StartImport)).Append("</button>")
                  .Append("<span class='rb-status' id='rb-status'>").Append(anyUnknown ? Enc(Strings.Ribbon_Scanning) : "").Append("</span>")
                  .Append("</div>");
            }

            // Closes both the body and the section, whether or not cards were emitted.
            sb.Append("</div></section>"); // .rb-body / #ribbon
            return sb.ToString();
        }
        #endregion

        #region Dashboard tiles

        /// <summary>Escapes a string for embedding inside a single-quoted JS literal in onclick="...".
        /// Backslashes are escaped too so the \' below isn't itself broken.</summary>
        private static string JsAttr(string s) => (s ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "&quot;");

        /// <summary>
        /// Premium content section: a collapsible ribbon with one locked card per catalog item the
        /// installed licenses don't cover, each with a [Buy] action, plus a sign-in button while
        /// signed out. Empty when every item is already licensed.
        /// </summary>
        private static string PremiumHtml()
        {
            // Each catalog entry is checked against the installed licenses. If the license store
            // fails to load, store stays null and every item counts as not owned, so it is
            // offered.
            var catalog = PremiumCatalog.GetCards();
            LicenseStore store = null;
            // Load runs right after construction, so HasEntitlement below queries loaded licenses.
            try { store = new LicenseStore(); store.Load(); } catch { store = null; }

            var cards = new List<(string emoji, string title, string info, string sku, string buyUrl)>();
            foreach (var p in catalog)
            {
                bool owned = false;
                // An exception while checking one item also counts as not owned and does not stop
                // the remaining items.
                try { owned = store != null && store.HasEntitlement(p.Feature); } catch { }
                // Only the fields needed for rendering are copied into a tuple, so the loop below
                // does not touch the catalog objects again.
                if (!owned) cards.Add((p.Emoji, p.Title, p.Info, p.Sku, p.BuyUrl));
            }
            if (cards.Count == 0) return string.Empty; // everything is already licensed

            bool signedIn = false;
            // A failed sign-in check is treated as signed out, so the sign-in button is shown.
            try { signedIn = SyncWorker.IsSignedIn(); } catch { }
            // Unlike the onboarding ribbon, a missing preference means expanded: GetValueOrDefault
            // turns null into false.
            bool collapsed = DashboardSettings.Load().PremiumCollapsed.GetValueOrDefault();

            var sb = new StringBuilder();
            // Reuses the ribbon classes, so the same collapse rule and card styles apply, while
            // later .premium rules recolor it. The id is what togglePremium and togglePremiumCards
            // look up.
            sb.Append("<section class='ribbon premium").Append(collapsed ? " collapsed" : "").Append("' id='premium'>");
            sb.Append("<div class='rb-bar' onclick=\"togglePremium()\">")
              .Append("<span class='rb-chev'>").Append(collapsed ? "▸" : "▾").Append("</span> ")
              .Append("<span class='rb-title'>").Append(Enc(Strings.Premium_Title)).Append("</span>")
              .Append("</div>");
            sb.Append("<div class='rb-body'>");
            sb.Append("<div class='rb-intro'>").Append(Enc(Strings.Premium_Intro)).Append("</div>");
            // The sign-in row appears only while signed out, above the cards.
            if (!signedIn)
                sb.Append("<div class='pm-signrow'><button class='pm-signin' onclick=\"signIn()\">").Append(Enc(Strings.Premium_SignIn)).Append("</button></div>");

            sb.Append("<div class='rb-cards'>");
            foreach (var c in cards)
            {
                // A catalog buy URL takes precedence. Otherwise the SKU is URL-escaped and
                // appended to the shop prefix, and a null SKU leaves just the prefix.
                string buy = string.IsNullOrWhiteSpace(c.buyUrl) ? BuyUrlBase + Uri.EscapeDataString(c.sku ?? string.Empty) : c.buyUrl;
                // Clicking any locked card toggles cards-open on the whole section, which opens
                // every info box at once. The Buy link stops propagation, so buying does not also
                // toggle the boxes.
                sb.Append("<div class='rb-card locked' onclick=\"togglePremiumCards()\">")
                  .Append("<span class='rb-lock' title='").Append(Enc(Strings.Premium_LockedHint)).Append("'>🔒</span>")
                  .Append("<div class='rb-emoji'>").Append(c.emoji).Append("</div>")
                  .Append("<div class='rb-cardtitle'>").Append(Enc(c.title)).Append("</div>")
                  .Append("<div class='rb-infobox'>").Append(Enc(c.info))
                  .Append("<div class='pm-actions'><a class='pm-buy' onclick=\"event.stopPropagation();openUrl('").Append(JsAttr(buy)).Append("')\">").Append(Enc(Strings.Premium_Buy)).Append("</a></div>")
                  .Append("</div>")
                  .Append("</div>");
            }
            // Three closes in order: the card row, the body, then the section.
            sb.Append("</div>");
            sb.Append("</div>");
            sb.Append("</section>");
            return sb.ToString();
        }

        /// <summary>
        /// Tile catalog: one tile per catalog entry that launches it, with a trial badge where the
        /// entry asks for one. Empty when the catalog is empty.
        /// </summary>
        private static string TilesHtml()
        {
            // A null or empty tile catalog produces no section at all, not even a header.
            var tiles = DashboardTiles.BuildCatalog();
            if (tiles == null || tiles.Count == 0) return string.Empty;

            var sb = new StringBuilder();
            sb.Append("<section class='trythings'>")
              .Append("<h2 class='trhdr'>").Append(Enc(Strings.Home_Tiles_Header)).Append("</h2>")
              .Append("<div class='tilegrid'>");
            foreach (var t in tiles)
            {
                // The tile id is escaped for the single-quoted JavaScript argument, and the host
                // receives it through a launchTile message.
                sb.Append("<div class='tile' onclick=\"launchTile('").Append(JsAttr(t.Id)).Append("')\">");
                // The trial badge is positioned absolutely in the tile's top-right corner by the
                // CSS.
                if (t.ShowTrialBadge)
                    sb.Append("<span class='tile-badge'>").Append(Enc(Strings.Home_Tile_TrialBadge)).Append("</span>");
                sb.Append("<div class='tile-emoji'>").Append(t.Emoji).Append("</div>")
                  .Append("<div class='tile-title'>").Append(Enc(t.Title)).Append("</div>")
                  .Append("</div>");
            }
            sb.Append("</div></section>");
            return sb.ToString();
        }
        #endregion

        #region World clocks


        /// <summary>Renders one column of world clocks so the masthead can balance them either side
        /// of the title (left = the first half, right = the rest). The time hydrates in the browser
        /// via the page's tickClocks().</summary>
        private static void AppendClocks(StringBuilder sb, List<WorldClock> clocks, int from, int to, string side)
        {
            // from is inclusive and to exclusive. side becomes a left or right class that the CSS
            // pins to the masthead's edge.
            sb.Append("<div class='clocks ").Append(side).Append("'>");
            for (int i = from; i < to; i++)
            {
                var c = clocks[i];
                // A blank label falls back to the time-zone text, so a clock configured with only
                // a zone still has a caption.
                string label = string.IsNullOrWhiteSpace(c.Label) ? c.TimeZone : c.Label;
                // data-tz is handed to the browser's toLocaleTimeString timeZone option, and an
                // empty value means the browser's local time. The --:-- placeholder stays until
                // tickClocks runs, and stays for good if the browser rejects the zone, because
                // that error is caught per clock.
                sb.Append("<div class='clock' data-tz='").Append(JsAttr(c.TimeZone ?? "")).Append("'>")
                  .Append("<div class='l'>").Append(Enc(label)).Append("</div>")
                  .Append("<div class='t'>--:--</div></div>");
            }
            sb.Append("</div>");
        }

        /// <summary>
        /// Weather card: one panel per configured location from the WeatherService cache, switchable
        /// through tabs when there is more than one.
        /// </summary>
        private static string WeatherCardHtml()
        {
            // The card always renders its header; the body is either location panels or one
            // empty-state message.
            var sb = new StringBuilder();
            sb.Append("<section class='card weather'>").Append("<h2>").Append(Enc(Strings.Home_Weather)).Append("</h2>");

            // One cached entry per configured location, each rendered as its own panel.
            var all = WeatherService.CachedAll(); // weather is configured per location
            if (all != null && all.Count > 0)
            {
                // Multiple locations become switchable tabs; one shows flat (no chrome).
                if (all.Count > 1)
                {
                    // Tab i and panel i share data-i, which weatherTab(i) matches to mark one tab
                    // active and show one panel.
                    sb.Append("<div class='wtabs'>");
                    for (int i = 0; i < all.Count; i++)
                    {
                        // Prefers the location name the service resolved, and falls back to the
                        // configured text when it is blank.
                        string nm = string.IsNullOrWhiteSpace(all[i].Location) ? all[i].ConfiguredLocation : all[i].Location;
                        // The first tab starts active to match panel 0, the only panel visible at
                        // load.
                        sb.Append("<span class='wtab").Append(i == 0 ? " active" : "").Append("' data-i='").Append(i).Append("' onclick='weatherTab(").Append(i).Append(")'>").Append(Enc(nm)).Append("</span>");
                    }
                    sb.Append("</div>");
                }
                for (int i = 0; i < all.Count; i++)
                {
                    // Only panel 0 starts visible. With a single location there are no tabs and
                    // that one panel simply shows.
                    sb.Append("<div class='wpanel' data-i='").Append(i).Append("'").Append(i == 0 ? "" : " style='display:none'").Append(">");
                    // The panel is filled in place; a failed entry leaves it empty.
                    RenderWeatherPanel(all[i], sb);
                    sb.Append("</div>");
                }
            }
            else
            {
                // Distinguish "not configured" (prompt to set it) from a transient fetch failure.
                bool configured = !string.IsNullOrWhiteSpace(DashboardSettings.Load().WeatherLocation);
                // Only the WeatherLocation setting decides between asking for a location and
                // reporting the weather as unavailable.
                sb.Append("<p class='empty'>").Append(Enc(configured ? Strings.Home_WeatherUnavailable : Strings.Home_WeatherSetLocation)).Append("</p>");
            }

            sb.Append("</section>");
            return sb.ToString();
        }

        /// <summary>The other temperature unit, rounded - for the secondary readout.</summary>
        private static long OtherUnit(double primaryValue, bool imperial)
        {
            // Imperial converts Fahrenheit to Celsius: 77 gives (77−32)×5/9 = 25. Metric converts
            // Celsius to Fahrenheit: 20 gives 20×9/5+32 = 68. Math.Round rounds halves to even, so
            // 2.5 becomes 2.
            return (long)Math.Round(imperial ? (primaryValue - 32d) * 5d / 9d : primaryValue * 9d / 5d + 32d);
        }

        /// <summary>Renders one location's weather (current + daily forecast) into the card.</summary>
        private static void RenderWeatherPanel(WeatherData w, StringBuilder sb)
        {
            // A null or failed entry renders nothing, leaving its panel (and its tab, if any)
            // empty.
            if (w == null || !w.Ok) return;
            // Category maps the weather code to a label key and an emoji. The key is localized
            // through WeatherLabel and the emoji is written raw.
            var (cat, emoji) = WeatherService.Category(w.CurrentCode);
            // The primary reading uses the service's unit text. The secondary unit label is
            // hard-coded as the opposite of Imperial and paired with OtherUnit.
            sb.Append("<div class='wnow'><span class='wemoji'>").Append(emoji).Append("</span>")
              .Append("<span class='wtemp'>").Append(Math.Round(w.CurrentTemp)).Append(Enc(w.TempUnit)).Append("</span>")
              .Append("<span class='wtemp2'>").Append(OtherUnit(w.CurrentTemp, w.Imperial)).Append(w.Imperial ? "°C" : "°F").Append("</span>")
              .Append("</div>")
              .Append("<div class='wdesc'>").Append(Enc(WeatherLabel(cat)));
            if (!string.IsNullOrWhiteSpace(w.Location)) sb.Append(" · ").Append(Enc(w.Location));
            sb.Append("</div>");
            // Wind is rounded to a whole number and shown with the service's unit text.
            sb.Append("<div class='wwind'>").Append(Math.Round(w.Wind)).Append(' ').Append(Enc(w.WindUnit)).Append("</div>");

            // The forecast needs at least two days, because entry 0 is today and is already shown
            // as the current reading.
            if (w.Daily != null && w.Daily.Count > 1)
            {
                var ci = CultureInfo.CurrentUICulture;
                sb.Append("<div class='wforecast'>");
                // The loop starts at 1, so with seven daily entries six forecast days are shown.
                for (int i = 1; i < w.Daily.Count; i++) // skip today
                {
                    var d = w.Daily[i];
                    var (_, de) = WeatherService.Category(d.Code);
                    // The unit pair is fixed by the Imperial flag, not by TempUnit, so both
                    // readouts agree with OtherUnit's conversion direction.
                    string unit = w.Imperial ? "°F" : "°C", unit2 = w.Imperial ? "°C" : "°F";
                    // Day names use the UI culture's abbreviated weekday, like the event dates
                    // elsewhere on the page.
                    sb.Append("<div class='wfday'><div>").Append(Enc(d.Date.ToString("ddd", ci))).Append("</div>")
                      .Append("<div>").Append(de).Append("</div>")
                      .Append("<div class='wft'>").Append(Math.Round(d.Max)).Append('/').Append(Math.Round(d.Min)).Append(unit).Append("</div>")
                      .Append("<div class='wft2'>").Append(OtherUnit(d.Max, w.Imperial)).Append('/').Append(OtherUnit(d.Min, w.Imperial)).Append(unit2).Append("</div></div>");
                }
                sb.Append("</div>");
            }
        }

        /// <summary>
        /// Single short line for the status bar - e.g. "☀ 24°C · Clear · 12 km/h" - from the same
        /// WeatherService cache the weather card renders. Null when there's nothing cached yet.
        /// </summary>
        public static string WeatherSummaryText()
        {
            // Reads WeatherService.Cached, not the per-location CachedAll list that the card uses.
            var w = WeatherService.Cached;
            if (w == null || !w.Ok) return null;
            // The label key is localized the same way as in the card, so status bar and page use
            // the same wording.
            var (cat, emoji) = WeatherService.Category(w.CurrentCode);
            var sb = new StringBuilder();
            // Not HTML-encoded, unlike the card, because the result is plain text for the status
            // bar.
            sb.Append(emoji).Append(' ').Append(Math.Round(w.CurrentTemp)).Append(w.TempUnit)
              .Append(" · ").Append(WeatherLabel(cat))
              .Append(" · ").Append(Math.Round(w.Wind)).Append(' ').Append(w.WindUnit);
            return sb.ToString();
        }

        /// <summary>Location name for the status bar, paired with <see cref="WeatherSummaryText"/>.
        /// Null when there's nothing cached yet.</summary>
        public static string WeatherLocationText() => WeatherService.Cached?.Location;

        /// <summary>
        /// Maps a category key to its localized label. Any key not listed, including null, falls
        /// back to the cloudy label.
        /// </summary>
        private static string WeatherLabel(string key)
        {
            switch (key)
            {
                case "Clear": return Strings.Weather_Clear;
                case "Partly": return Strings.Weather_Partly;
                case "Fog": return Strings.Weather_Fog;
                case "Drizzle": return Strings.Weather_Drizzle;
                case "Rain": return Strings.Weather_Rain;
                case "Snow": return Strings.Weather_Snow;
                case "Thunder": return Strings.Weather_Thunder;
                default: return Strings.Weather_Cloudy;
            }
        }
        #endregion

        #region Produce sales promo (i-promo)

        /// <summary>Promo banner with a read-aloud button and a help link.</summary>
        private static string PromoHtml()
        {
            // The title and text joined with ". " form the read-aloud string passed to
            // speakWelcome.
            string speech = Strings.Promo_Title + ". " + Strings.Promo_Text;
            var sb = new StringBuilder();
            // speakWelcome cancels any speech in progress before speaking, so repeated clicks
            // restart the message instead of queueing it. It does nothing where speech synthesis
            // is missing.
            sb.Append("<section class='promo'>")
              .Append("<div class='promo-main'>")
              .Append("<div class='promo-title'>").Append(Enc(Strings.Promo_Title)).Append("</div>")
              .Append("<div class='promo-text'>").Append(Enc(Strings.Promo_Text)).Append("</div>")
              .Append("</div>")
              .Append("<div class='promo-actions'>")
              .Append("<span class='promo-icon' title='").Append(Enc(Strings.Promo_Listen)).Append("' onclick=\"speakWelcome('").Append(JsAttr(speech)).Append("')\">🔊</span>")
              .Append("<span class='promo-icon' title='").Append(Enc(Strings.Promo_Help)).Append("' onclick=\"openUrl('").Append(JsAttr(HelpUrl)).Append("')\">❔</span>")
              .Append("</div>")
              .Append("</section>");
            return sb.ToString();
        }
        #endregion

        #region Styles

        /// <summary>
        /// One stylesheet inlined into the page's style element. Later rules override earlier ones
        /// of equal specificity: .premium comes after .ribbon, so the premium section's border,
        /// padding and background replace the ribbon's, and the second .premium .pm-signin padding
        /// (7px 15px) wins over the first.
        /// </summary>
        private static string Css()
        {
            return
                "*{box-sizing:border-box;}" +
                "body{font-family:Georgia,'Segoe UI',serif;margin:0;padding:18px;background:#faf8f2;color:#1a1a1a;}" +
                ".masthead{position:relative;border-bottom:3px double #333;padding-bottom:8px;margin-bottom:14px;text-align:center;}" +
                ".masthead .clocks{position:absolute;top:6px;display:flex;gap:16px;}" +
                ".masthead .clocks.left{left:0;}.masthead .clocks.right{right:0;}" +
                ".masthead .clock{text-align:center;font-family:'Segoe UI',Arial,sans-serif;min-width:52px;}" +
                ".masthead .clock .l{font-size:10px;color:#999;text-transform:uppercase;letter-spacing:.5px;white-space:nowrap;}" +
                ".masthead .clock .t{font-size:17px;font-weight:bold;color:#333;}" +
                ".weather .wtabs{display:flex;gap:6px;flex-wrap:wrap;margin-bottom:8px;}" +
                ".weather .wtab{font-size:11px;padding:2px 9px;border:1px solid #ccc;border-radius:11px;cursor:pointer;color:#555;}" +
                ".weather .wtab.active{background:#13386b;color:#fff;border-color:#13386b;}" +
                ".masthead .title{font-size:30px;font-weight:bold;letter-spacing:1px;}" +
                ".masthead .date{font-size:12px;color:#666;font-style:italic;margin-top:2px;}" +
                ".masthead .actions{font-size:11px;margin-top:4px;}" +
                ".masthead .actions a{color:#13386b;cursor:pointer;text-decoration:none;}.masthead .actions a:hover{text-decoration:underline;}" +
                ".getstarted{background:linear-gradient(135deg,#eef4ff,#f4fbf0);border:1px solid #cfe0d6;border-radius:8px;padding:22px 24px;margin:0 0 18px;text-align:center;}" +
                ".getstarted .gs-hint{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;color:#2f6b45;font-weight:bold;text-align:left;margin-bottom:10px;}" +
                ".getstarted .gs-title{font-size:22px;font-weight:bold;color:#1a1a1a;margin-bottom:8px;}" +
                ".getstarted .gs-body{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;color:#444;max-width:560px;margin:0 auto 16px;line-height:1.5;}" +
                ".getstarted .gs-btn{font-family:'Segoe UI',Arial,sans-serif;font-size:14px;font-weight:bold;color:#fff;background:#13386b;border:none;border-radius:6px;padding:10px 24px;cursor:pointer;}" +
                ".getstarted .gs-btn:hover{background:#0e2b52;}" +
                ".promo{display:flex;align-items:center;gap:12px;border:1px solid #d8cfa8;border-radius:8px;margin:0 0 14px;padding:12px 16px;background:linear-gradient(135deg,#fff7e6,#fdfbf2);}" +
                ".promo .promo-main{flex:1;}" +
                ".promo .promo-title{font-size:16px;font-weight:bold;color:#7a5a12;margin-bottom:3px;}"
                + ".promo .promo-text{font-family:'Segoe UI',Arial,sans-serif;font-size:12px;color:#5a4a2a;line-height:1.5;}" +
                ".promo .promo-actions{display:flex;gap:8px;flex-shrink:0;}" +
                ".promo .promo-icon{font-size:18px;cursor:pointer;width:32px;height:32px;line-height:32px;text-align:center;border-radius:16px;background:#fff;border:1px solid #e6dcc0;}" +
                ".promo .promo-icon:hover{background:#fdf3d8;}" +
                // --- Intro ribbon: onboarding import cards (collapsible) ---
                ".ribbon{border:1px solid #cfe0d6;border-radius:8px;margin:0 0 18px;background:linear-gradient(135deg,#eef4ff,#f4fbf0);overflow:hidden;}" +
                ".ribbon .rb-bar{display:flex;align-items:center;gap:8px;padding:10px 14px;cursor:pointer;font-family:'Segoe UI',Arial,sans-serif;}" +
                ".ribbon .rb-chev{font-size:12px;color:#2f6b45;}" +
                ".ribbon .rb-title{font-size:14px;font-weight:bold;color:#1a1a1a;}" +
                ".ribbon .rb-body{padding:0 14px 14px;}.ribbon.collapsed .rb-body{display:none;}" +
                ".ribbon .rb-intro{font-family:'Segoe UI',Arial,sans-serif;font-size:12px;color:#444;margin-bottom:12px;line-height:1.5;}" +
                ".rb-cards{display:flex;flex-wrap:wrap;gap:12px;}" +
                ".rb-card{position:relative;width:160px;background:#fff;border:1px solid #e2ddcf;border-radius:8px;padding:14px 12px 12px;text-align:center;cursor:pointer;}" +
                ".rb-card:hover{border-color:#13386b;}" +
                ".rb-check{position:absolute;top:8px;left:8px;width:16px;height:16px;cursor:pointer;}" +
                ".rb-i{position:absolute;top:6px;right:8px;font-size:13px;color:#999;}" +
                ".rb-emoji{font-size:28px;line-height:1;margin:2px 0 6px;}" +
                ".rb-cardtitle{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;font-weight:bold;color:#222;}" +
                ".rb-count{font-family:'Segoe UI',Arial,sans-serif;font-size:11px;color:#2f6b45;margin-top:3px;}" +
                /* Focused ⓘ summary: hidden until that one card is opened. */
                ".rb-infobox{display:none;font-family:'Segoe UI',Arial,sans-serif;font-size:11px;color:#555;background:#f7f5ee;border-top:1px solid #eee;margin:8px -12px -12px;padding:8px 12px;text-align:left;line-height:1.45;}" +
                ".rb-card.show-info .rb-infobox{display:block;}" +
                ".premium.cards-open .rb-infobox{display:block;}.premium .rb-cards{align-items:flex-start;}" +
                ".rb-actions{margin-top:14px;}" +
                ".rb-btn{font-family:'Segoe UI',Arial,sans-serif;font-size:14px;font-weight:bold;color:#fff;background:#13386b;border:none;border-radius:6px;padding:9px 20px;cursor:pointer;}" +
                ".rb-btn:disabled{background:#9bb0c8;cursor:default;}" +
                ".rb-status{font-family:'Segoe UI',Arial,sans-serif;font-size:12px;color:#6b7a8d;margin-left:12px;font-style:italic;}" +
                ".rb-btn:not(:disabled):hover{background:#0e2b52;}" +
                // --- Premium content section ---
                ".premium{border:1px solid #e2d6ba;border-radius:8px;margin:0 0 18px;padding:12px 14px 14px;background:#fbf8f0;}" +
                ".premium .pm-head{display:flex;align-items:center;justify-content:space-between;gap:10px;margin-bottom:4px;}" +
                ".premium .pm-title{font-size:14px;font-weight:bold;color:#7a5a12;}" +
                ".premium .pm-signin{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;font-weight:bold;color:#fff;background:#c47a12;border:none;border-radius:6px;padding:8px 16px;cursor:pointer;}" +
                ".premium .pm-signin:hover{background:#a9670c;}" +
                ".premium .pm-intro{font-family:'Segoe UI',Arial,sans-serif;font-size:12px;color:#6a5a3a;margin-bottom:12px;line-height:1.5;}" +
                ".premium .pm-signin{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;font-weight:bold;color:#fff;background:#c47a12;border:none;border-radius:6px;padding:7px 15px;cursor:pointer;}" +
                ".premium .pm-signin:hover{background:#a9670c;}" +
                ".premium .pm-signrow{margin:0 0 12px;}" +
                ".premium .pm-actions{margin-top:9px;}" +
                ".premium .pm-buy{display:inline-block;font-family:'Segoe UI',Arial,sans-serif;font-size:12px;font-weight:bold;color:#fff;background:#c47a12;border-radius:6px;padding:6px 13px;cursor:pointer;text-decoration:none;}" +
                ".premium .pm-buy:hover{background:#a9670c;}" +
                ".rb-card.locked{opacity:.75;}" +
                ".rb-card.locked .rb-lock{position:absolute;top:8px;left:8px;font-size:13px;}" +
                // --- Dashboard tile catalog ---
                ".trythings{margin:0 0 18px;}" +
                ".trythings .trhdr{font-size:14px;text-transform:uppercase;letter-spacing:.5px;border-bottom:1px solid #ccc;padding-bottom:4px;margin:0 0 10px;}" +
                ".tilegrid{display:flex;flex-wrap:wrap;gap:12px;}" +
                ".tile{position:relative;flex:0 0 auto;width:150px;background:#fff;border:1px solid #e2ddcf;border-radius:8px;padding:14px 12px;text-align:center;cursor:pointer;transition:box-shadow .12s,border-color .12s;}" +
                ".tile:hover{border-color:#13386b;box-shadow:0 2px 8px rgba(19,56,107,.15);}" +
                ".tile .tile-emoji{font-size:30px;line-height:1;margin-bottom:8px;}" +
                ".tile .tile-title{font-family:'Segoe UI',Arial,sans-serif;font-size:13px;font-weight:bold;color:#222;}" +
                ".tile .tile-badge{position:absolute;top:6px;right:6px;font-family:'Segoe UI',Arial,sans-serif;font-size:10px;font-weight:bold;color:#fff;background:#c47a12;border-radius:9px;padding:1px 7px;text-transform:uppercase;letter-spacing:.5px;}" +
                ".columns{column-count:2;column-gap:22px;}" +
                "@media(max-width:680px){.columns{column-count:1;}}" +
                ".card{break-inside:avoid;background:#fff;border:1px solid #e2ddcf;border-radius:4px;padding:10px 12px;margin:0 0 16px;}" +
                ".card h2{font-size:15px;margin:0 0 8px;border-bottom:1px solid #ccc;padding-bottom:4px;text-transform:uppercase;letter-spacing:.5px;}" +
                ".scrollcard .scrollbody{max-height:32vh;overflow-y:auto;}" +
                ".card h2 .addlink{font-size:11px;font-weight:normal;color:#13386b;cursor:pointer;text-transform:none;letter-spacing:0;float:right;}" +
                ".card h2 .addlink:hover{text-decoration:underline;}" +
                ".item{padding:6px 0;border-bottom:1px dotted #ddd;}.item:last-child{border-bottom:none;}" +
                ".item.doc{cursor:pointer;}.item.doc:hover{background:#fff7e0;}" +
                ".item.evt.clk{cursor:pointer;}.item.evt.clk:hover{background:#fff7e0;}" +
                ".name{font-weight:bold;font-size:13px;}.meta{font-size:11px;color:#888;}.desc{font-size:12px;color:#444;margin-top:2px;}" +
                ".evtdate{font-size:11px;color:#a33;font-weight:bold;}" +
                ".empty{color:#999;font-style:italic;font-size:12px;}" +
                ".weather .wnow{display:flex;align-items:center;gap:8px;}.weather .wemoji{font-size:30px;}" +
                ".weather .wtemp{font-size:26px;font-weight:bold;}.weather .wtemp2{font-size:14px;color:#888;margin-left:8px;}" +
                ".weather .wfday .wft2{color:#aaa;font-size:10px;}" +
                ".weather .wdesc{font-size:13px;margin-top:2px;}.weather .wwind{font-size:11px;color:#888;margin-bottom:6px;}" +
                ".weather .wforecast{display:flex;gap:10px;border-top:1px solid #eee;padding-top:6px;}" +
                ".weather .wfday{text-align:center;font-size:11px;flex:1;}.weather .wfday .wft{color:#666;}" +
                ".news{margin-bottom:16px;border-bottom:2px solid #333;padding-bottom:10px;max-height:34vh;overflow-y:auto;}" +
                ".news .newshdr{font-size:16px;text-transform:uppercase;letter-spacing:1px;border-bottom:3px double #333;margin:0 0 8px;}" +
                ".news .brief{font-style:italic;color:#444;font-size:13px;margin:0 0 10px;}" +
                ".newsgrid{column-count:2;column-gap:22px;}@media(max-width:680px){.newsgrid{column-count:1;}}" +
                ".newsgroup{break-inside:avoid;margin-bottom:10px;}" +
                ".newsgroup h3{font-size:13px;color:#a33;margin:0 0 4px;border-bottom:1px solid #ddd;}" +
                ".nitem{padding:4px 0;}.nhead{font-weight:bold;font-size:13px;color:#13386b;cursor:pointer;}" +
                ".nhead:hover{text-decoration:underline;}.nhead.nolink{color:#222;cursor:default;}" +
                ".nsum{font-size:12px;color:#444;margin-top:1px;}.nsrc{font-size:10px;color:#999;text-transform:uppercase;}";
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns an empty string for non-positive ids without querying. Found names and misses
        /// (empty string) are both cached, so a missing or failing folder is queried only once per
        /// RecentDocuments call.
        /// </summary>
        private static string FolderName(int folderId, Dictionary<int, string> cache)
        {
            if (folderId <= 0) return "";
            if (cache.TryGetValue(folderId, out var cached)) return cached;
            string name = "";
            try
            {
                // folderId is an int, so the concatenated text is always a plain number.
                var dt = Db.GetDataTable("SELECT FolderName FROM T_Folder WHERE FolderId = " + folderId);
                if (dt != null && dt.Rows.Count > 0) name = SafeStr(dt.Rows[0]["FolderName"]);
            }
            catch { }
            // Stored even when empty, so the miss is remembered as well.
            cache[folderId] = name;
            return name;
        }

        /// <summary>
        /// Cuts to max characters and adds an ellipsis, so the output can be max+1 characters long.
        /// Null and empty strings pass through unchanged.
        /// </summary>
        private static string Trim(string s, int max)
            => string.IsNullOrEmpty(s) ? s : (s.Length <= max ? s : s.Substring(0, max) + "…");

        /// <summary>
        /// HTML-escapes the five special characters for both text and quoted attribute values.
        /// &amp; is replaced first, so the entities added after it are not escaped again. Null and
        /// empty become empty.
        /// </summary>
        private static string Enc(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }

        /// <summary>
        /// Database NULL and null both become an empty string, so callers never need null checks on
        /// cell text.
        /// </summary>
        private static string SafeStr(object v)
            => (v == null || v == DBNull.Value) ? string.Empty : v.ToString();

        /// <summary>
        /// Converts a cell to int. NULL or null gives 0, an int passes through, a long is cast only
        /// when it fits, and anything else is parsed from its text: "42" gives 42, while "4.5" or a
        /// long beyond the int range gives 0.
        /// </summary>
        private static int SafeInt(object v)
        {
            if (v == null || v == DBNull.Value) return 0;
            if (v is int i) return i;
            if (v is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            return int.TryParse(v.ToString(), out int x) ? x : 0;
        }
        #endregion
    }
}
