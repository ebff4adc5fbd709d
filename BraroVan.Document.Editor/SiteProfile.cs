using System.Text;
using System.Text.Json;

namespace BraroVan.Document.Editor
{
    /// <summary>
/// The guided, tree-branching profile: either an individual (personal) site or a business site.
/// Holds what the user entered and turns it into (a) the page-generation prompt for the AI and
/// (b) a suggested site name.
/// </summary>
internal sealed class SiteProfile
{
    public string Kind { get; set; }         // "individual" | "business"
    public string Who { get; set; }          // individual: "student" | "professional"
    public string Purpose { get; set; }      // individual: main purpose
    public string About { get; set; }        // individual: what to showcase
    public string Category { get; set; }     // business: category
    public string Offer { get; set; }        // business: what they sell
    public string Mission { get; set; }      // business: differentiator
    public string Description { get; set; }  // free-text extra context

    public static SiteProfile FromJson(JsonElement profile)
    {
        // Missing or non-string properties become "", never null, so later checks only need
        // whitespace tests.
        string S(string name) => profile.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        return new SiteProfile
        {
            Kind = S("kind"), Who = S("who"), Purpose = S("purpose"), About = S("about"),
            Category = S("category"), Offer = S("offer"), Mission = S("mission"), Description = S("description")
        };
    }

    /// <summary>A reasonable, editable default site name derived from what was entered.</summary>
    public string SuggestName()
    {
        // Business with a category uses the category, and individual uses the purpose or a fixed
        // fallback. Anything else, including business without a category, gets "My website".
        // Results are trimmed and cut to 60 characters.
        if (Kind == "business" && !string.IsNullOrWhiteSpace(Category)) return Trim(Category, 60);
        if (Kind == "individual")
        {
            if (!string.IsNullOrWhiteSpace(Purpose)) return Trim(Purpose, 60);
            return "My personal website";
        }
        return "My website";
    }

    /// <summary>
    /// The brief sent to the layout generator, built from what the user entered.
    /// </summary>
    public string BuildPrompt()
    {
        var sb = new StringBuilder();
        // Any Kind other than "business", including empty, builds the personal prompt.
        if (Kind == "business")
        {
            sb.Append("I need a website for a ").Append(string.IsNullOrWhiteSpace(Category) ? "small business" : Category.Trim()).Append(". ");
            Add(sb, "We offer", Offer);
            Add(sb, "What makes us special", Mission);
            Add(sb, "Also", Description);
            sb.Append("Please include a welcoming home page, a page about what we do, and a way to contact us.");
        }
        else
        {
            // Any Who other than "student", including empty, is treated as professional.
            string who = Who == "student" ? "student" : "professional";
            sb.Append("I need a personal website for a ").Append(who).Append(". ");
            if (!string.IsNullOrWhiteSpace(Purpose)) sb.Append("Its main purpose is: ").Append(Purpose.Trim()).Append(". ");
            Add(sb, "About me", About);
            Add(sb, "Also", Description);
            sb.Append("Please include an introduction, a section to show my work or background, and contact details.");
        }
        return sb.ToString();
    }

    private static void Add(StringBuilder sb, string label, string value)
    {
        // Blank values are skipped. Trailing periods are stripped before ". " is appended, so
        // "Cakes." gives "We offer: Cakes. " rather than a doubled period.
        if (!string.IsNullOrWhiteSpace(value)) sb.Append(label).Append(": ").Append(value.Trim().TrimEnd('.')).Append(". ");
    }

    /// <summary>
    /// Trims before measuring; a 75-character value becomes its first 60 characters.
    /// </summary>
    private static string Trim(string s, int max) { s = s.Trim(); return s.Length <= max ? s : s.Substring(0, max); }
    }
}
