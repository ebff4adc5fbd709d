using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BraroVan.Document.Editor.Chart.Ai;

/// <summary>
/// Parses a free-text family description typed by the user into a
/// <see cref="ParsedFamily"/> with each known role routed to its own
/// bucket on Family_Tree.
///
/// Recognises English and Chinese (Simplified + Traditional) kinship
/// keywords directly. Anything not explicitly mentioned stays empty —
/// no LLM call, no network.
///
/// Examples:
///   "father John, mother Mary, sisters Anna and Bella"
///   "父亲 John，母亲 Mary，姐姐 Anna，哥哥 Bella"
///
/// What this does NOT do:
///    - Family role chains: "my mother's brother" is read as a brother;
///      the side prefix only changes grandparents, uncles and aunts.
/// </summary>
internal static class FamilyTreeParser
{
    private enum RelationCategory
    {
        Father,
        Mother,
        Sister,
        Brother,
        Son,
        Daughter,
        Spouse,
        Nephew,
        Niece,
        PaternalGrandfather,
        PaternalGrandmother,
        MaternalGrandfather,
        MaternalGrandmother,
        PaternalUncle,
        PaternalAunt,
        MaternalUncle,
        MaternalAunt,
        FatherInLaw,
        MotherInLaw,
        SpouseSibling,
        Cousin,
        Step,
    }

    private enum Side { None, Paternal, Maternal }

    /// <summary>Maps a recognised keyword token (word or Chinese string) to
    /// a relation category. OrdinalIgnoreCase covers "Father" / "FATHER" /
    /// "father"; CJK characters are case-irrelevant under ordinal.</summary>
    private static readonly Dictionary<string, RelationCategory> KeywordsByToken = new Dictionary<string, RelationCategory>(StringComparer.OrdinalIgnoreCase)
    {
        // English kinship vocabulary
        { "father", RelationCategory.Father },
        { "dad", RelationCategory.Father },
        { "daddy", RelationCategory.Father },
        { "papa", RelationCategory.Father },
        { "mother", RelationCategory.Mother },
        { "mom", RelationCategory.Mother },
        { "mommy", RelationCategory.Mother },
        { "mama", RelationCategory.Mother },
        { "sister", RelationCategory.Sister },
        { "sisters", RelationCategory.Sister },
        { "sis", RelationCategory.Sister },
        { "brother", RelationCategory.Brother },
        { "brothers", RelationCategory.Brother },
        { "bro", RelationCategory.Brother },
        { "son", RelationCategory.Son },
        { "sons", RelationCategory.Son },
        { "daughter", RelationCategory.Daughter },
        { "daughters", RelationCategory.Daughter },
        { "wife", RelationCategory.Spouse },
        { "spouse", RelationCategory.Spouse },
        { "husband", RelationCategory.Spouse },
        { "grandfather", RelationCategory.PaternalGrandfather },
        { "grandpa", RelationCategory.PaternalGrandfather },
        { "granddad", RelationCategory.PaternalGrandfather },
        { "grandmother", RelationCategory.PaternalGrandmother },
        { "grandma", RelationCategory.PaternalGrandmother },
        { "granny", RelationCategory.PaternalGrandmother },
        { "nana", RelationCategory.PaternalGrandmother },
        { "uncle", RelationCategory.PaternalUncle },
        { "uncles", RelationCategory.PaternalUncle },
        { "aunt", RelationCategory.PaternalAunt },
        { "aunts", RelationCategory.PaternalAunt },
        { "auntie", RelationCategory.PaternalAunt },
        { "father-in-law", RelationCategory.FatherInLaw },
        { "mother-in-law", RelationCategory.MotherInLaw },
        { "fatherinlaw", RelationCategory.FatherInLaw },
        { "motherinlaw", RelationCategory.MotherInLaw },
        { "cousin", RelationCategory.Cousin },
        { "cousins", RelationCategory.Cousin },
        { "stepfather", RelationCategory.Step },
        { "stepmother", RelationCategory.Step },
        { "stepbrother", RelationCategory.Step },
        { "stepsister", RelationCategory.Step },
        { "stepson", RelationCategory.Step },
        { "stepdaughter", RelationCategory.Step },

        // Chinese kinship — Simplified
        { "父亲", RelationCategory.Father }, { "爸爸", RelationCategory.Father }, { "爸", RelationCategory.Father },
        { "母亲", RelationCategory.Mother }, { "妈妈", RelationCategory.Mother }, { "妈", RelationCategory.Mother },
        { "姐姐", RelationCategory.Sister }, { "姐", RelationCategory.Sister }, { "妹妹", RelationCategory.Sister }, { "妹", RelationCategory.Sister },
        { "哥哥", RelationCategory.Brother }, { "哥", RelationCategory.Brother }, { "弟弟", RelationCategory.Brother }, { "弟", RelationCategory.Brother },
        { "儿子", RelationCategory.Son }, { "女儿", RelationCategory.Daughter },
        { "老婆", RelationCategory.Spouse }, { "妻子", RelationCategory.Spouse }, { "老公", RelationCategory.Spouse }, { "丈夫", RelationCategory.Spouse },
        { "侄子", RelationCategory.Nephew }, { "外甥", RelationCategory.Nephew },
        { "侄女", RelationCategory.Niece }, { "外甥女", RelationCategory.Niece },
        // Paternal grandparents
        { "祖父", RelationCategory.PaternalGrandfather }, { "爷爷", RelationCategory.PaternalGrandfather },
        { "祖母", RelationCategory.PaternalGrandmother }, { "奶奶", RelationCategory.PaternalGrandmother },
        // Maternal grandparents
        { "外公", RelationCategory.MaternalGrandfather }, { "外祖父", RelationCategory.MaternalGrandfather }, { "姥爷", RelationCategory.MaternalGrandfather },
        { "外婆", RelationCategory.MaternalGrandmother }, { "外祖母", RelationCategory.MaternalGrandmother }, { "姥姥", RelationCategory.MaternalGrandmother },
        // Paternal uncle/aunt (single-char forms like "伯", "叔" sit next to
        // their longer forms; FindKeywordStartingAt tries the longest match first.)
        { "伯", RelationCategory.PaternalUncle }, { "伯伯", RelationCategory.PaternalUncle }, { "伯父", RelationCategory.PaternalUncle },
        { "叔", RelationCategory.PaternalUncle }, { "叔叔", RelationCategory.PaternalUncle }, { "叔父", RelationCategory.PaternalUncle },
        { "姑", RelationCategory.PaternalAunt }, { "姑姑", RelationCategory.PaternalAunt }, { "姑妈", RelationCategory.PaternalAunt }, { "姑母", RelationCategory.PaternalAunt },
        // Maternal uncle/aunt
        { "舅", RelationCategory.MaternalUncle }, { "舅舅", RelationCategory.MaternalUncle }, { "舅父", RelationCategory.MaternalUncle },
        { "姨", RelationCategory.MaternalAunt }, { "阿姨", RelationCategory.MaternalAunt }, { "姨妈", RelationCategory.MaternalAunt }, { "姨母", RelationCategory.MaternalAunt },
        // Parents-in-law
        { "公公", RelationCategory.FatherInLaw }, { "岳父", RelationCategory.FatherInLaw }, { "岳丈", RelationCategory.FatherInLaw },
        { "婆婆", RelationCategory.MotherInLaw }, { "岳母", RelationCategory.MotherInLaw },
        // Spouse's siblings ('大/小' + '舅/姨/伯/叔/姑' + '子')
        { "大舅子", RelationCategory.SpouseSibling }, { "小舅子", RelationCategory.SpouseSibling },
        { "大姨子", RelationCategory.SpouseSibling }, { "小姨子", RelationCategory.SpouseSibling },
        { "大伯子", RelationCategory.SpouseSibling }, { "小叔子", RelationCategory.SpouseSibling },
        { "大姑子", RelationCategory.SpouseSibling }, { "小姑子", RelationCategory.SpouseSibling },
        // Cousins (Chinese paternal vs maternal distinction collapses)
        { "表哥", RelationCategory.Cousin }, { "表姐", RelationCategory.Cousin }, { "表弟", RelationCategory.Cousin }, { "表妹", RelationCategory.Cousin },
        { "堂哥", RelationCategory.Cousin }, { "堂姐", RelationCategory.Cousin }, { "堂弟", RelationCategory.Cousin }, { "堂妹", RelationCategory.Cousin },
        { "表兄", RelationCategory.Cousin }, { "堂兄", RelationCategory.Cousin },
        // Step-relations (Chinese)
        { "继父", RelationCategory.Step }, { "继母", RelationCategory.Step }, { "继兄", RelationCategory.Step }, { "继姐", RelationCategory.Step }, { "继弟", RelationCategory.Step }, { "继妹", RelationCategory.Step },

        // Chinese kinship — Traditional Chinese variants (繁體)
        // 父親 / 母親 / 兒子 / 女兒 differ from Simplified at the 親 / 兒 char.
        { "父親", RelationCategory.Father },
        { "母親", RelationCategory.Mother },
        { "兒子", RelationCategory.Son },
        { "女兒", RelationCategory.Daughter },
        { "侄兒", RelationCategory.Nephew },
        // Traditional variants of 爷爷 / 姥爷 / 姑妈 / 姨妈.
        { "爺爺", RelationCategory.PaternalGrandfather },
        { "姥爺", RelationCategory.MaternalGrandfather },
        { "姑媽", RelationCategory.PaternalAunt },
        { "姨媽", RelationCategory.MaternalAunt },
        // Step-relations — Traditional 繼 vs Simplified 继.
        { "繼父", RelationCategory.Step }, { "繼母", RelationCategory.Step }, { "繼兄", RelationCategory.Step },
        { "繼姐", RelationCategory.Step }, { "繼弟", RelationCategory.Step }, { "繼妹", RelationCategory.Step },

        // Chinese kinship — ordinal variants of the Sister / Brother
        // keywords. The bare tokens ("哥"/"弟"/"姐"/"妹") are also in the
        // table; the longest-match-first lookup picks these first.
        { "大哥", RelationCategory.Brother }, { "二哥", RelationCategory.Brother },
        { "三哥", RelationCategory.Brother }, { "四哥", RelationCategory.Brother }, { "小哥", RelationCategory.Brother },
        { "小弟", RelationCategory.Brother }, { "大弟", RelationCategory.Brother }, { "二弟", RelationCategory.Brother }, { "三弟", RelationCategory.Brother },
        { "大姐", RelationCategory.Sister }, { "二姐", RelationCategory.Sister }, { "三姐", RelationCategory.Sister },
        { "四姐", RelationCategory.Sister }, { "小姐", RelationCategory.Sister },
        { "大妹", RelationCategory.Sister }, { "小妹", RelationCategory.Sister },
        { "二妹", RelationCategory.Sister }, { "三妹", RelationCategory.Sister },
    };

    /// <summary>Filler words that commonly precede or follow a kinship
    /// keyword in spoken-style descriptions but carry no semantic content.
    ///   "my father John"           → father = John,  noise = [my]
    ///   "the father, John"         → father = John,  noise = [the]
    ///   "my older brother Tom"     → brother = Tom,  noise = [my, older]
    /// CJK 我 / 的 / 我的 sit in the table alongside English noise.
    /// </summary>
    private static readonly HashSet<string> NoiseWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "my", "the", "a", "an", "older", "elder", "younger", "youngest",
        "oldest", "little", "big", "half", "step",
        "我的", "我", "的",
    };

    /// <summary>Paternal / maternal modifier prefixes that translate a
    /// generic kinship keyword into its side-specific variant.
    ///
    ///   "maternal grandmother Mary"  → MaternalGrandmother
    ///   "mother's uncle John"        → MaternalUncle
    ///
    /// "uncle" / "aunt" / "grandfather" / "grandmother" alone resolve to
    /// the paternal side. Chinese carries the side as an attached prefix
    /// such as 母亲的 / 父亲的.
    ///
    /// Matching is OrdinalIgnoreCase for English (case-insensitive
    /// "Maternal" / "MATERNAL") and ordinal for CJK (the characters
    /// have no case).
    /// </summary>
    private static readonly Dictionary<string, Side> SidePrefixes = new Dictionary<string, Side>(StringComparer.OrdinalIgnoreCase)
    {
        { "paternal", Side.Paternal },
        { "father's", Side.Paternal }, { "fathers", Side.Paternal }, { "dad's", Side.Paternal },
        { "maternal", Side.Maternal },
        { "mother's", Side.Maternal }, { "mothers", Side.Maternal }, { "mom's", Side.Maternal },
        { "母亲的", Side.Maternal }, { "母親的", Side.Maternal },
        { "妈妈的", Side.Maternal }, { "媽媽的", Side.Maternal },
        { "父亲的", Side.Paternal }, { "父親的", Side.Paternal },
        { "爸爸的", Side.Paternal },
    };

    /// <summary>Possessive pronouns that make a following kinship keyword
    /// describe someone else's relative ("her son").</summary>
    private static readonly HashSet<string> EnglishPossessivePronouns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "his", "her", "their",
    };

    /// <summary>Spouse possessives that turn a following sibling keyword
    /// into a spouse's sibling ("wife's brother").</summary>
    private static readonly HashSet<string> EnglishSpousePrefixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "wife's", "husband's", "spouse's",
    };

    /// <summary>Applies a <see cref="Side"/> modifier to a base
    /// paternal-default relation category. The base categories model
    /// "uncle" / "aunt" / "grandfather" / "grandmother" without
    /// distinguishing which grandparent / uncle / aunt; passing Maternal
    /// swaps to the maternal counterpart; passing Paternal or None
    /// leaves the category unchanged.
    ///
    /// Effects are side-blind for kin who do not have a side (e.g.
    /// "maternal brother" is still a Brother — the prefix is dropped
    /// silently).
    /// </summary>
    private static RelationCategory ApplySide(RelationCategory cat, Side side)
    {
        if (side != Side.Maternal) return cat;
        switch (cat)
        {
            case RelationCategory.PaternalGrandfather:  return RelationCategory.MaternalGrandfather;
            case RelationCategory.PaternalGrandmother:  return RelationCategory.MaternalGrandmother;
            case RelationCategory.PaternalUncle:        return RelationCategory.MaternalUncle;
            case RelationCategory.PaternalAunt:         return RelationCategory.MaternalAunt;
            default:                                    return cat;
        }
    }

    /// <summary>Splits on commas (English / fullwidth), the Chinese
    /// enumeration comma, and standalone English "and" / "&amp;". The
    /// whitespace lookarounds prevent names that contain "and" as a
    /// substring (Alexander / Anderson / ...) from being chopped up.</summary>
    private static readonly Regex SplitRegex = new Regex(@"[,，、]|(?<=\s)and(?=\s)|(?<=\s)&(?=\s)", RegexOptions.IgnoreCase);

    /// <summary>Locates the first colon-like separator ("My family: X")
    /// near the start of the description, in English (":") or Chinese
    /// ("：") form. Only the lead-in slot (first 80 chars) counts, which
    /// keeps later colons unaffected.
    /// </summary>
    private static int FindLeadInColon(string s)
    {
        int a = s.IndexOf(':');
        int b = s.IndexOf('\uFF1A');
        // When only one separator exists the other index is -1, so Max picks the found one; when
        // both exist, Min picks the earlier.
        int idx = (a >= 0 && b >= 0) ? Math.Min(a, b) : Math.Max(a, b);
        // An index of 80 or more is ignored, so "My family: ..." is trimmed but a colon deep
        // inside the text is not.
        if (idx < 0 || idx >= 80) return -1;
        return idx;
    }

    /// <summary>Parses the free-text family description into a
    /// <see cref="ParsedFamily"/>. Returns a populated bucket set; empty
    /// fields for any role the user did not mention.</summary>
    public static ParsedFamily Parse(string description)
    {
        ParsedFamily result = new ParsedFamily();
        if (string.IsNullOrWhiteSpace(description)) return result;

        int colon = FindLeadInColon(description);
        // Everything up to and including the colon is dropped, so "My family" never reaches the
        // keyword scan.
        if (colon >= 0) description = description.Substring(colon + 1);

        IEnumerable<string> pieces = SplitRegex.Split(description)
            .Select(p => p.Trim())
            .Where(p => p.Length > 0);

        // Carries the last keyword's category forward, so "sisters Anna and Bella" splits into
        // "sisters Anna" and "Bella" and both land in Sisters.
        RelationCategory? last = null;
        foreach (string piece in pieces)
        {
            string[] words = piece.Split(new[] { ' ', '\t', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;

            RelationCategory? category = null;
            int keywordIdx = -1;
            Side modifier = Side.None;
            for (int i = 0; i < words.Length; i++)
            {
                // Noise is skipped before the side check, so "my maternal grandmother Mary" still
                // reaches the side prefix and keyword.
                if (NoiseWords.Contains(words[i])) continue;
                Side sMod = Side.None;
                if (SidePrefixes.TryGetValue(words[i], out sMod))
                {
                    // A later side word overwrites an earlier one; only the last one before the
                    // keyword applies.
                    modifier = sMod;
                    continue;
                }
                if (KeywordsByToken.TryGetValue(words[i], out RelationCategory cat))
                {
                    category = ApplySide(cat, modifier);
                    keywordIdx = i;
                    // Only the first keyword in a piece sets the category; later keywords end name
                    // collection instead.
                    break;
                }
            }

            if (category == null)
            {
                // A piece with no keyword and no earlier keyword is skipped entirely.
                if (last.HasValue) category = last.Value;
                else continue;
            }
            else last = category;

            // With no keyword in the piece, every non-noise word is taken as the name.
            int collectStart = keywordIdx >= 0 ? keywordIdx + 1 : 0;
            List<string> nameWords = new List<string>();
            for (int i = collectStart; i < words.Length; i++)
            {
                string w = words[i];
                if (NoiseWords.Contains(w)) continue;
                // Stops at a second keyword so "father John mother Mary" without commas yields
                // father = "John" and drops the rest of the piece.
                if (KeywordsByToken.ContainsKey(w)) break;
                nameWords.Add(w);
            }
            // A keyword with no name after it ("my father,") still updates last but adds nothing.
            if (nameWords.Count == 0) continue;

            string name = string.Join(" ", nameWords);
            // Single-valued roles (father, spouse, grandparents, in-laws) are overwritten by a
            // later mention; list roles append, so duplicates are possible.
            ApplyToFamily(result, category.Value, name);
        }

        return result;
    }

    /// <summary>
    /// Reconciles the buckets against the source text by scanning for
    /// kinship keywords and the name immediately following each one.
    ///
    ///   (1) Side prefixes ("maternal", "母亲的", ...) move grandparents,
    ///   uncles and aunts to the matching side; a spouse possessive
    ///   ("wife's brother") turns a sibling into a spouse's sibling.
    ///
    ///   (2) Possessive ownership — when a pronoun ("his", "her",
    ///   "their", 他, 她 — optionally followed by 的) precedes the
    ///   keyword, the relative belongs to someone else:
    ///     - Son/Daughter "her son"        → Nephew/Niece
    ///     - Sister/Brother "her sister"   → drop
    ///     - Spouse "his wife"             → drop
    ///
    ///   (3) Source-verbatim name — the name after the keyword is cut
    ///   back to the longest prefix already known in a bucket; a longer
    ///   "dirty" variant of that name is removed, and the name is moved
    ///   into the bucket of the keyword.
    /// </summary>
    public static void ReconcileWithSource(ParsedFamily fam, string source)
    {
        if (fam == null || string.IsNullOrWhiteSpace(source)) return;

        int i = 0;
        while (i < source.Length)
        {
            (string keyword, int keywordLen)? kw = FindKeywordStartingAt(source, i);
            // Advances one char at a time; an English keyword inside a longer word (e.g. "son"
            // inside "Johnson") is not matched.
            if (kw == null) { i++; continue; }

            string word = kw.Value.keyword;
            int len = kw.Value.keywordLen;
            int keywordEnd = i + len;

            RelationCategory cat = KeywordsByToken[word];
            // The side is read from the text before the keyword, so "母亲的舅舅" and "maternal uncle"
            // are both handled here even when Parse missed it.
            cat = ApplySide(cat, ReadSidePrefix(source, i));

            // "wife's brother" / "husband's sister": the sibling belongs
            // to the spouse, so it goes to the spouse-sibling bucket.
            if (HasRelativeSpousePrefix(source, i) &&
                (cat == RelationCategory.Brother || cat == RelationCategory.Sister))
            {
                cat = RelationCategory.SpouseSibling;
            }

            // The spouse-sibling check runs before the possessive one, so "her wife's brother" is
            // not reachable as a drop: HasRelativeSpousePrefix only looks one word back.
            string possessive = ReadPossessive(source, i);

            bool dropped = false;
            if (possessive != null)
            {
                Resolution res = ApplyPossessive(cat);
                dropped = res.Drop;
                if (!dropped) cat = res.Category;
            }

            if (dropped)
            {
                // The name after a dropped keyword is removed from every bucket, including under a
                // dirty longer form.
                string rawDrop = ExtractNameAt(source, keywordEnd);
                if (!string.IsNullOrEmpty(rawDrop))
                {
                    // Prefers the already-known shorter form so the removal matches the stored
                    // entry.
                    string drop = ShrinkToKnownAiName(fam, rawDrop) ?? rawDrop;
                    RemoveName(fam, drop);
                    string dropDirty = FindDirtyVersion(fam, drop);
                    if (dropDirty != null) RemoveName(fam, dropDirty);
                }
                i = keywordEnd;
                continue;
            }

            string name = ExtractNameAt(source, keywordEnd);
            if (string.IsNullOrEmpty(name)) { i = keywordEnd; continue; }

            // A stored name that the text spells out past a kinship character (e.g. a name
            // with 妹 in it) is taken whole, and the scan resumes after it.
            string known = FindKnownNameAt(fam, source, keywordEnd, name);
            if (known != null)
            {
                name = known;
                keywordEnd = source.IndexOf(known, keywordEnd, StringComparison.Ordinal) + known.Length;
            }

            // Falls back to the raw text when no stored name is a prefix of it; it may then be
            // added as a new entry.
            string correct = ShrinkToKnownAiName(fam, name) ?? name;

            // No known name was a prefix of the extracted text. If it
            // holds a character no name contains (的, 是, 这, ...), it is
            // a prose fragment rather than a name; skip it.
            if (correct == name && ContainsSuspiciousNonNameChar(correct))
            {
                i = keywordEnd;
                continue;
            }

            // E.g. stored "Anna 和" and clean "Anna": the dirty entry is removed before the clean
            // one is placed.
            string dirty = FindDirtyVersion(fam, correct);
            if (dirty != null) RemoveName(fam, dirty);

            RelationCategory? actual = GetCategoryOf(fam, correct);
            // A name already in the right bucket is left as is, so re-scanning the same text adds
            // no duplicates.
            if (actual == null || actual.Value != cat)
            {
                // Removal clears the name from every bucket, so a name stored under two roles ends
                // in only the keyword's bucket.
                if (actual != null) RemoveName(fam, correct);
                ApplyToFamily(fam, cat, correct);
            }

            i = keywordEnd;
        }
    }

    /// <summary>
    /// Locates the longest kinship keyword whose length fits at
    /// <paramref name="startIdx"/>. Tries 15 chars down to 1, so compound
    /// keywords ("father-in-law" vs "father") resolve to the right
    /// bucket. A keyword directly followed by an apostrophe (a possessive
    /// such as "father's") is skipped. Returns null when no keyword fits.
    /// </summary>
    private static (string keyword, int keywordLen)? FindKeywordStartingAt(string source, int startIdx)
    {
        // 15 bounds the scan at the longest keyword length checked; "father-in-law" is 13 chars,
        // so it wins over "father" at the same start.
        int maxLen = Math.Min(15, source.Length - startIdx);
        for (int len = maxLen; len >= 1; len--)
        {
            string candidate = source.Substring(startIdx, len);
            if (KeywordsByToken.ContainsKey(candidate))
            {
                int endExclusive = startIdx + len;

                // Skipping the apostrophe case lets "father's brother" be read as a brother with a
                // side prefix instead of a father named "'s".
                if (endExclusive < source.Length &&
                    source[endExclusive] == '\'')
                    continue;

                // An English keyword counts only as a whole word, so "Johnson" or "mothers" is
                // not read as "son" or "mother".
                if (IsWordChar(candidate[0]) &&
                    ((startIdx > 0 && IsWordChar(source[startIdx - 1])) ||
                     (endExclusive < source.Length && IsWordChar(source[endExclusive]))))
                    continue;

                return (candidate, len);
            }
        }
        return null;
    }

    /// <summary>
    /// Pull the name immediately following a keyword. Skips any
    /// leading whitespace, stops at the first boundary character (see
    /// <see cref="NameBoundaryChars"/>) or at the next kinship keyword.
    /// A single space between two word characters does not end the name.
    /// Length cap of 30 chars keeps a misparse from swallowing a whole
    /// prose run on a keyword followed by no boundary.
    /// </summary>
    private static string ExtractNameAt(string source, int startIdx)
    {
        while (startIdx < source.Length && IsWhitespace(source[startIdx]))
            startIdx++;
        if (startIdx >= source.Length) return null;

        // Caps the scan at 30 chars; a name longer than that is cut.
        int tail = Math.Min(source.Length, startIdx + 30);

        StringBuilder sb = new StringBuilder();
        for (int i = startIdx; i < tail; i++)
        {
            char c = source[i];
            // A single space between word characters stays, so "John Smith" keeps the surname.
            if (c == ' ' && i > startIdx && IsWordChar(source[i - 1]) &&
                i + 1 < tail && IsWordChar(source[i + 1]))
            {
                sb.Append(c);
                continue;
            }
            if (NameBoundaryChars.Contains(c)) break;
            // Each position is checked for a keyword, so a name such as "Tom" after "son" stops at
            // the next kinship word; a name that itself contains a keyword (e.g. a Chinese name
            // with 姐) is cut short at that character.
            if (FindKeywordStartingAt(source, i) != null) break;
            sb.Append(c);
        }
        // May return an empty string when a boundary comes first; callers treat that like null.
        return sb.ToString().Trim();
    }

    /// <summary>
    /// Characters that end a name: ASCII and fullwidth punctuation,
    /// quotes, whitespace, plus CJK conjunctions (及與与和跟另還还並并)
    /// and pronouns (我他她你) so a following clause cannot ride along
    /// as the tail of a name.
    /// </summary>
    private static readonly HashSet<char> NameBoundaryChars = new HashSet<char>
    {
        ',', '.', ';', ':', '!', '?', '(', ')', '[', ']', '"', '\'',
        '，', '。', '；', '：', '！', '？', '、', '（', '）', '「', '」',
        ' ', '\t', '\n', '\r', '\u3000',
        // CJK "and", "with", "also" and "me/him/her/you"
        '及', '與', '与', '和', '跟', '另', '還', '还', '並', '并',
        '我', '他', '她', '你',
    };

    /// <summary>
    /// Returns the longest name already in a bucket that the source text
    /// spells out in full at <paramref name="startIdx"/> (after leading
    /// whitespace) and that runs on past <paramref name="name"/> where the
    /// extraction stopped at a kinship character, or null.
    /// </summary>
    private static string FindKnownNameAt(ParsedFamily fam, string source, int startIdx, string name)
    {
        while (startIdx < source.Length && IsWhitespace(source[startIdx])) startIdx++;
        int cut = startIdx + name.Length;
        if (cut >= source.Length || NameBoundaryChars.Contains(source[cut])) return null;
        string best = null;
        foreach (string n in EnumerateAllNames(fam))
        {
            if (n == null || n.Length <= name.Length || (best != null && n.Length <= best.Length)) continue;
            if (GetCategoryOf(fam, n) == null) continue;
            if (startIdx + n.Length <= source.Length &&
                string.CompareOrdinal(source, startIdx, n, 0, n.Length) == 0)
                best = n;
        }
        return best;
    }

    private static bool IsWhitespace(char c)
    {
        return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\u3000';
    }

    /// <summary>
    /// Shortens <paramref name="source"/> one char at a time until the
    /// remaining prefix (at least 2 chars) is a name already present in
    /// one of <paramref name="fam"/>'s buckets, and returns it. Returns
    /// <c>null</c> when no known name is such a prefix.
    /// </summary>
    private static string ShrinkToKnownAiName(ParsedFamily fam, string source)
    {
        if (string.IsNullOrEmpty(source)) return null;
        int len = source.Length;
        // Stops at 2 chars, so a one-character known name is never matched by shrinking.
        for (int n = len; n >= 2; n--)
        {
            string head = source.Substring(0, n);
            // E.g. source "Anna是" with Anna stored returns "Anna" after one step.
            if (GetCategoryOf(fam, head) != null) return head;
        }
        return null;
    }

    /// <summary>
    /// True when the text contains a common Chinese function character
    /// (那/这/的/是/了 …) that does not occur in a name.
    /// </summary>
    private static bool ContainsSuspiciousNonNameChar(string name) =>
        name != null && name.Any(c => SuspiciousNonNameChars.Contains(c));

    private static readonly HashSet<char> SuspiciousNonNameChars = new HashSet<char>
    {
        '那', '这', '這', '邊', '边', '的', '是', '了', '在', '但',
        '而', '若', '如', '因', '由', '從', '从', '些', '另',
    };

    /// <summary>Finds the bucket the given name already lives in, or
    /// null when it is not in any bucket.</summary>
    private static RelationCategory? GetCategoryOf(ParsedFamily fam, string name)
    {
        // Checks run in this order, so for a name in several buckets the first listed one is
        // returned.
        if (fam.FatherName == name)           return RelationCategory.Father;
        if (fam.MotherName == name)           return RelationCategory.Mother;
        if (fam.SpouseName == name)           return RelationCategory.Spouse;
        if (fam.PaternalGrandfather == name)  return RelationCategory.PaternalGrandfather;
        if (fam.PaternalGrandmother == name)  return RelationCategory.PaternalGrandmother;
        if (fam.MaternalGrandfather == name)  return RelationCategory.MaternalGrandfather;
        if (fam.MaternalGrandmother == name)  return RelationCategory.MaternalGrandmother;
        if (fam.FatherInLaw == name)          return RelationCategory.FatherInLaw;
        if (fam.MotherInLaw == name)          return RelationCategory.MotherInLaw;
        if (fam.Sisters.Contains(name))       return RelationCategory.Sister;
        if (fam.Brothers.Contains(name))      return RelationCategory.Brother;
        if (fam.Sons.Contains(name))          return RelationCategory.Son;
        if (fam.Daughters.Contains(name))     return RelationCategory.Daughter;
        if (fam.PaternalUncles.Contains(name))  return RelationCategory.PaternalUncle;
        if (fam.PaternalAunts.Contains(name))   return RelationCategory.PaternalAunt;
        if (fam.MaternalUncles.Contains(name))  return RelationCategory.MaternalUncle;
        if (fam.MaternalAunts.Contains(name))   return RelationCategory.MaternalAunt;
        if (fam.SpouseSiblings.Contains(name))  return RelationCategory.SpouseSibling;
        if (fam.Nephews.Contains(name))         return RelationCategory.Nephew;
        if (fam.Nieces.Contains(name))          return RelationCategory.Niece;
        if (fam.Cousins.Contains(name))         return RelationCategory.Cousin;
        if (fam.StepRelations.Contains(name))   return RelationCategory.Step;
        return null;
    }

    /// <summary>
    /// Walks back from a keyword's start position to detect a
    /// possessive pronoun, which signals that the relative belongs to
    /// someone else rather than to the speaker. Markers recognised:
    ///
    ///   "her son Tom"  → "her" in EnglishPossessivePronouns
    ///   "他的父亲"      → 他 / 她, optionally followed by 的
    ///
    /// Returns the marker on a match or null otherwise ("the son",
    /// "my son", "我的父亲"). The caller only consumes the null /
    /// non-null distinction.
    /// </summary>
    private static string ReadPossessive(string source, int beforeIdx)
    {
        if (beforeIdx <= 0) return null;

        int i = beforeIdx - 1;

        // Chinese structural particle "的" between pronoun and keyword.
        if (i >= 0 && source[i] == '的')
        {
            // A leading 的 with nothing before it is no possessive.
            if (i == 0) return null;
            i--;
        }
        if (i < 0) return null;

        char c = source[i];

        // Chinese third-person pronouns 他 / 她.
        if (c == '他' || c == '她')
            return c.ToString();

        // English pronouns must be separated from the keyword by whitespace; "her-son" is not
        // matched.
        if (IsWhitespace(c))
        {
            var prev = ReadPrevWord(source, i);
            if (prev != null && EnglishPossessivePronouns.Contains(prev))
                return prev;
        }

        return null;
    }

    /// <summary>
    /// True when the word before the keyword is a spouse possessive
    /// ("wife's", "husband's", "spouse's").
    /// </summary>
    private static bool HasRelativeSpousePrefix(string source, int beforeIdx)
    {
        if (beforeIdx <= 0) return false;
        int i = beforeIdx - 1;
        // The prefixes are English words, so the char immediately before
        // the keyword must be whitespace (ReadPrevWord then reads the word).
        if (i < 0 || !IsWhitespace(source[i])) return false;
        var prev = ReadPrevWord(source, i);
        return prev != null && EnglishSpousePrefixes.Contains(prev);
    }

    /// <summary>
    /// Scans <paramref name="fam"/> for a bucket entry that is longer
    /// than <paramref name="cleanName"/>, starts with it, and continues
    /// with a boundary char right after it — a longer, dirty variant of
    /// the same name. Entries that merely share a prefix without a
    /// boundary are left alone. Returns the dirty entry, or null.
    /// </summary>
    private static string FindDirtyVersion(ParsedFamily fam, string cleanName)
    {
        if (string.IsNullOrEmpty(cleanName)) return null;
        foreach (string name in EnumerateAllNames(fam))
        {
            if (name == null || name == cleanName) continue;
            if (name.Length <= cleanName.Length) continue;
            if (!name.StartsWith(cleanName, StringComparison.Ordinal)) continue;
            char after = name[cleanName.Length];
            if (NameBoundaryChars.Contains(after)) return name;
        }
        return null;
    }

    private static IEnumerable<string> EnumerateAllNames(ParsedFamily fam)
    {
        yield return fam.FatherName;
        yield return fam.MotherName;
        yield return fam.SpouseName;
        // MyName is included for dirty-variant search and removal but GetCategoryOf never returns
        // it, so it is never reassigned by ReconcileWithSource.
        yield return fam.MyName;
        yield return fam.PaternalGrandfather;
        yield return fam.PaternalGrandmother;
        yield return fam.MaternalGrandfather;
        yield return fam.MaternalGrandmother;
        yield return fam.FatherInLaw;
        yield return fam.MotherInLaw;
        foreach (var n in fam.Sisters) yield return n;
        foreach (var n in fam.Brothers) yield return n;
        foreach (var n in fam.Sons) yield return n;
        foreach (var n in fam.Daughters) yield return n;
        foreach (var n in fam.PaternalUncles) yield return n;
        foreach (var n in fam.PaternalAunts) yield return n;
        foreach (var n in fam.MaternalUncles) yield return n;
        foreach (var n in fam.MaternalAunts) yield return n;
        foreach (var n in fam.SpouseSiblings) yield return n;
        foreach (var n in fam.Nephews) yield return n;
        foreach (var n in fam.Nieces) yield return n;
        foreach (var n in fam.Cousins) yield return n;
        foreach (var n in fam.StepRelations) yield return n;
    }

    /// <summary>
    /// Reads the word (ASCII letters, digits and apostrophes, as in
    /// "wife's") ending at or before <paramref name="endIdx"/>, skipping
    /// trailing whitespace. Returns null if nothing or a non-word char
    /// precedes.
    /// </summary>
    private static string ReadPrevWord(string source, int endIdx)
    {
        int i = endIdx;
        while (i >= 0 && IsWhitespace(source[i])) i--;
        if (i < 0) return null;

        int start = i;
        while (start > 0 && IsWordChar(source[start - 1])) start--;
        // Null when the char before the whitespace is not a word char, e.g. punctuation or CJK.
        if (!IsWordChar(source[start])) return null;
        return source.Substring(start, i - start + 1);
    }

    private static bool IsWordChar(char c)
    {
        return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') ||
               (c >= '0' && c <= '9') || c == '\'';
    }

    /// <summary>
    /// Returns the family side named right before a keyword. Supports
    /// English space-separated prefixes ("maternal grandmother") and
    /// Chinese attached prefixes of up to 3 chars ("母亲的姐姐").
    /// </summary>
    private static Side ReadSidePrefix(string source, int beforeIdx)
    {
        if (beforeIdx <= 0) return Side.None;
        // English prefixes need a separating space; "maternalgrandmother" is not recognised by
        // this branch.
        if (IsWhitespace(source[beforeIdx - 1]))
        {
            string prev = ReadPrevWord(source, beforeIdx - 1);
            if (prev != null && SidePrefixes.TryGetValue(prev, out Side s))
                return s;
        }
        // Longest first, so a 3-char prefix such as 母亲的 is tried before any shorter one.
        for (int len = 3; len >= 1; len--)
        {
            int start = beforeIdx - len;
            if (start < 0) continue;
            string tok = source.Substring(start, len);
            if (SidePrefixes.TryGetValue(tok, out Side s))
                return s;
        }
        return Side.None;
    }

    /// <summary>Outcome of the possessive resolution.</summary>
    private struct Resolution
    {
        /// <summary>
        /// Category is unused when Drop is true.
        /// </summary>
        public bool Drop;
        public RelationCategory Category;
        public static Resolution Of(RelationCategory c) => new Resolution { Category = c };
        public static Resolution Dropped() => new Resolution { Drop = true };
    }

    /// <summary>
    /// Applies the possessive-ownership correction to a category. When
    /// the keyword sits under a possessive pronoun, a son / daughter
    /// becomes a nephew / niece, while a sibling or spouse of someone
    /// else is dropped. Other categories are unchanged.
    /// </summary>
    private static Resolution ApplyPossessive(RelationCategory cat)
    {
        switch (cat)
        {
            case RelationCategory.Son:      return Resolution.Of(RelationCategory.Nephew);
            case RelationCategory.Daughter: return Resolution.Of(RelationCategory.Niece);
            case RelationCategory.Spouse:   return Resolution.Dropped();
            case RelationCategory.Sister:
            case RelationCategory.Brother:  return Resolution.Dropped();
            default:                        return Resolution.Of(cat);
        }
    }

    /// <summary>Removes name from every bucket it lives in.</summary>
    private static void RemoveName(ParsedFamily fam, string name)
    {
        if (fam.FatherName == name)           fam.FatherName = null;
        if (fam.MotherName == name)           fam.MotherName = null;
        if (fam.SpouseName == name)           fam.SpouseName = null;
        if (fam.MyName == name)               fam.MyName = null;
        if (fam.PaternalGrandfather == name)  fam.PaternalGrandfather = null;
        if (fam.PaternalGrandmother == name)  fam.PaternalGrandmother = null;
        if (fam.MaternalGrandfather == name)  fam.MaternalGrandfather = null;
        if (fam.MaternalGrandmother == name)  fam.MaternalGrandmother = null;
        if (fam.FatherInLaw == name)          fam.FatherInLaw = null;
        if (fam.MotherInLaw == name)          fam.MotherInLaw = null;
        fam.Sisters.RemoveAll(s           => s == name);
        fam.Brothers.RemoveAll(s          => s == name);
        fam.Sons.RemoveAll(s              => s == name);
        fam.Daughters.RemoveAll(s         => s == name);
        fam.PaternalUncles.RemoveAll(s    => s == name);
        fam.PaternalAunts.RemoveAll(s     => s == name);
        fam.MaternalUncles.RemoveAll(s    => s == name);
        fam.MaternalAunts.RemoveAll(s     => s == name);
        fam.SpouseSiblings.RemoveAll(s    => s == name);
        fam.Nephews.RemoveAll(s           => s == name);
        fam.Nieces.RemoveAll(s            => s == name);
        fam.Cousins.RemoveAll(s           => s == name);
        fam.StepRelations.RemoveAll(s    => s == name);
    }

    private static void ApplyToFamily(ParsedFamily fam, RelationCategory cat, string name)
    {
        switch (cat)
        {
            case RelationCategory.Father:           fam.FatherName = name; break;
            case RelationCategory.Mother:           fam.MotherName = name; break;
            case RelationCategory.Sister:           fam.Sisters.Add(name); break;
            case RelationCategory.Brother:          fam.Brothers.Add(name); break;
            case RelationCategory.Son:              fam.Sons.Add(name); break;
            case RelationCategory.Daughter:         fam.Daughters.Add(name); break;
            case RelationCategory.Spouse:           fam.SpouseName = name; break;
            case RelationCategory.Nephew:           fam.Nephews.Add(name); break;
            case RelationCategory.Niece:            fam.Nieces.Add(name); break;
            case RelationCategory.PaternalGrandfather: fam.PaternalGrandfather = name; break;
            case RelationCategory.PaternalGrandmother: fam.PaternalGrandmother = name; break;
            case RelationCategory.MaternalGrandfather: fam.MaternalGrandfather = name; break;
            case RelationCategory.MaternalGrandmother: fam.MaternalGrandmother = name; break;
            case RelationCategory.PaternalUncle:    fam.PaternalUncles.Add(name); break;
            case RelationCategory.PaternalAunt:     fam.PaternalAunts.Add(name); break;
            case RelationCategory.MaternalUncle:    fam.MaternalUncles.Add(name); break;
            case RelationCategory.MaternalAunt:     fam.MaternalAunts.Add(name); break;
            case RelationCategory.FatherInLaw:      fam.FatherInLaw = name; break;
            case RelationCategory.MotherInLaw:      fam.MotherInLaw = name; break;
            case RelationCategory.SpouseSibling:    fam.SpouseSiblings.Add(name); break;
            case RelationCategory.Cousin:           fam.Cousins.Add(name); break;
            case RelationCategory.Step:             fam.StepRelations.Add(name); break;
        }
    }
}
