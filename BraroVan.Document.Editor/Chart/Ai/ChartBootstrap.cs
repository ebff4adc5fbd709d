/*
 * Builds a family tree from a family description, either as a preview text or as stored folders.
 * Every public method starts with BuildParsedFamily. It reads schema fields straight from the JSON
 * result when any are present; otherwise it hands the description text to FamilyTreeParser. Either
 * way, the result is then reconciled against the description. RenderPreview prints that result one
 * generation at a time. ApplyBootstrap inserts a root folder, one folder per person with a member
 * row for the name, and "union" folders that link couples. Each generation is anchored under the
 * union above it, else under a single parent, else under the root.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.Json;

namespace BraroVan.Document.Editor.Chart.Ai
{
    /// <summary>
    /// Holds no instance state and all helpers are static, so each public call rebuilds its
    /// ParsedFamily from the JSON it is given.
    /// </summary>
    public sealed class ChartBootstrap : IFolderTypeBootstrap
    {
        // Handcrafted system prompt for the family parser.
        //
        // Few-shot example uses generic placeholder names (no real names from
        // any user's family) so the prompt doesn't leak unrelated family data.
        private const string AiSystemPrompt =
            "You extract family relationships from free-text descriptions. " +
            "Return ONLY a JSON object with these fields (omit any that aren't mentioned):\n" +
            "{\n" +
            "  \"fatherName\": string, \"motherName\": string,\n" +
            "  \"sisters\": [string], \"brothers\": [string],\n" +
            "  \"sons\": [string], \"daughters\": [string],\n" +
            "  \"spouseName\": string, \"myName\": string,\n" +
            "  \"paternalGrandfather\": string, \"paternalGrandmother\": string,\n" +
            "  \"maternalGrandfather\": string, \"maternalGrandmother\": string,\n" +
            "  \"paternalUncles\": [string], \"paternalAunts\": [string],\n" +
            "  \"maternalUncles\": [string], \"maternalAunts\": [string],\n" +
            "  \"fatherInLaw\": string, \"motherInLaw\": string,\n" +
            "  \"spouseSiblings\": [string],\n" +
            "  \"nephews\": [string], \"nieces\": [string],\n" +
            "  \"cousins\": [string], \"stepRelations\": [string]\n" +
            "}\n\n" +
            "RULES\n" +
            "1. Speaker is 'Me'; their name (if given) goes in myName.\n" +
            "2. 'Grandfather/grandmother/uncle/aunt' alone defaults to PATERNAL. " +
            "Distinguish maternal only when the user does (e.g. 'maternal " +
            "grandfather', 'mother's brother', 外公, 外婆, 舅舅, 阿姨, 小姨).\n" +
            "3. Side-specific Chinese tokens MUST keep their side: 祖父/祖母/爺爺/奶奶 = " +
            "paternal; 外公/外婆/姥爺/姥姥/外祖父/外祖母 = maternal. Never map 祖母 to " +
            "maternalGrandmother or 小姨 to maternalUncle.\n" +
            "4. Possessive 他/她/他的/她的 BEFORE a relation word means it belongs to " +
            "someone ELSE, not the speaker:\n" +
            "   - 他兒子 / 她兒子 → nephews (the relation is to the speaker's sibling, " +
            "not to Me)\n" +
            "   - 他女兒 / 她女兒 → nieces\n" +
            "   - 她老公 / 他老婆 → SibilingSpouse — schema has no field, DROP it\n" +
            "5. 兒子/女兒 with NO possessive prefix (or prefixed by 我/我的) → speaker's " +
            "son/daughter.\n" +
            "6. 小舅子/大舅子/小姨子/大姨子 (spouse's siblings) → spouseSiblings. NOT " +
            "brothers, NOT cousins, NOT nephews.\n" +
            "7. 姐夫/妹夫/嫂子/弟妹 (your sibling's spouse) → schema has no field, DROP " +
            "it.\n\n" +
            "DROP (do NOT force-fit into any field) — these have no schema slot yet:\n" +
            "  - 姐夫/妹夫/嫂子/弟妹 (sibling-in-law via your sibling's marriage)\n" +
            "  - great-grandparents, great-aunts/uncles, second cousins, descendants past " +
            "grandchildren\n" +
            "  - friends, pets, neighbours, colleagues\n" +
            "  - non-family names mentioned in passing\n" +
            "If unsure, OMIT rather than guess.\n\n" +
            "EXAMPLE INPUT:\n" +
            "從祖父李欣開始，有祖母招新，爸爸李三，母親王妮，我有哥哥李玩和他兒子lilies，弟弟李夭，姐姐李彬和她老公疲勞，我老婆萬麗，我小舅子萬事，兒子李克，女兒李白，母親那邊有小姨王石，岳父網上，岳母趙麗。\n" +
            "EXAMPLE OUTPUT:\n" +
            "{\n" +
            "  \"paternalGrandfather\": \"李欣\",\n" +
            "  \"paternalGrandmother\": \"招新\",\n" +
            "  \"fatherName\": \"李三\",\n" +
            "  \"motherName\": \"王妮\",\n" +
            "  \"brothers\": [\"李玩\", \"李夭\"],\n" +
            "  \"sisters\": [\"李彬\"],\n" +
            "  \"nephews\": [\"lilies\"],\n" +
            "  \"spouseName\": \"萬麗\",\n" +
            "  \"spouseSiblings\": [\"萬事\"],\n" +
            "  \"sons\": [\"李克\"],\n" +
            "  \"daughters\": [\"李白\"],\n" +
            "  \"maternalAunts\": [\"王石\"],\n" +
            "  \"fatherInLaw\": \"網上\",\n" +
            "  \"motherInLaw\": \"趙麗\"\n" +
            "}\n" +
            "(Note: 疲勞 — sister 李彬's husband — has no schema slot, so it was DROPPED.)";

        /// <summary>
        /// The same localized marker is used as the folder label of the Me person in ApplyBootstrap
        /// and as the suffix of the Me line in RenderPreview, so changing it changes both.
        /// </summary>
        private static string MeMarker
        {
            get { return Properties.Strings.FamilyBootstrap_MeMarker; }
        }

        public BootstrapDescriptor GetBootstrapDescriptor()
        {
            // The JSON field names in SystemPrompt must match StructuredKeyHints and the keys read
            // in ParseStructuredShape; a field renamed in only one of these places stops being
            // read.
            return new BootstrapDescriptor
            {
                FolderTypeDisplayName        = Properties.Strings.FamilyBootstrap_DisplayName,
                DescriptionPlaceholder       = Properties.Strings.FamilyBootstrap_DescriptionHint,
                InputHint                    = Properties.Strings.FamilyBootstrap_InputHint,
                ExamplesPlaceholder          = "",
                UsesAi                       = false,
                FallbackToAi                 = true,
                SystemPrompt                 = AiSystemPrompt,
                MatchClassId                 = "addFamily",
                GenerateButtonLabel          = Properties.Strings.FamilyBootstrap_GenerateButton,
                ShowExamplesField            = false,
            };
        }

        /// <summary>
        /// Runs the full parse, the same work RenderPreview does, and reports whether
        /// ParsedFamily.HasAnyPerson finds anyone in the result.
        /// </summary>
        public bool HasParsedContent(JsonElement aiResult)
        {
            ParsedFamily parsed = BuildParsedFamily(aiResult);
            return parsed.HasAnyPerson();
        }

        public string RenderPreview(JsonElement aiResult)
        {
            ParsedFamily parsed = BuildParsedFamily(aiResult);
            // With nobody parsed, only the no-family text is returned and no header is written.
            if (!parsed.HasAnyPerson()) return Properties.Strings.FamilyBootstrap_NoFamily;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Properties.Strings.FamilyBootstrap_PreviewHeader);
            sb.AppendLine();

            // For example, MyName "Ann" gives "Ann " followed by the marker, while a null or empty
            // name gives the marker alone.
            string meLabel = string.IsNullOrEmpty(parsed.MyName)
                ? MeMarker
                : parsed.MyName + " " + MeMarker;

            // Top-down: paternal grandparent couple first, then maternal.
            AppendCouple(sb,
                parsed.PaternalGrandfather, parsed.PaternalGrandmother,
                Properties.Strings.FamilyBootstrap_PaternalGrandparentsBoth,
                Properties.Strings.FamilyBootstrap_PaternalGrandfatherOnly,
                Properties.Strings.FamilyBootstrap_PaternalGrandmotherOnly);
            // Each AppendCouple call writes at most one line, and nothing at all when both names
            // are empty.
            AppendCouple(sb,
                parsed.MaternalGrandfather, parsed.MaternalGrandmother,
                Properties.Strings.FamilyBootstrap_MaternalGrandparentsBoth,
                Properties.Strings.FamilyBootstrap_MaternalGrandfatherOnly,
                Properties.Strings.FamilyBootstrap_MaternalGrandmotherOnly);
            // Aunts/uncles follow the grandparent generation — they're adult
            // relatives one generation up from Me.
            AppendList(sb, parsed.PaternalUncles, Properties.Strings.FamilyBootstrap_PaternalUncles);
            AppendList(sb, parsed.PaternalAunts,  Properties.Strings.FamilyBootstrap_PaternalAunts);
            AppendList(sb, parsed.MaternalUncles, Properties.Strings.FamilyBootstrap_MaternalUncles);
            AppendList(sb, parsed.MaternalAunts,  Properties.Strings.FamilyBootstrap_MaternalAunts);

            // Parents (if any): one line for the couple, or one for whichever
            // parent is given.
            if (!string.IsNullOrEmpty(parsed.FatherName) && !string.IsNullOrEmpty(parsed.MotherName))
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_ParentsBoth,
                    parsed.FatherName, parsed.MotherName));
            else if (!string.IsNullOrEmpty(parsed.FatherName))
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_FatherOnly,
                    parsed.FatherName));
            else if (!string.IsNullOrEmpty(parsed.MotherName))
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_MotherOnly,
                    parsed.MotherName));

            // Names are comma-joined into the format's single placeholder, so ["A", "B"] is
            // printed as "A, B".
            if (parsed.Sisters.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_Sisters,
                    string.Join(", ", parsed.Sisters)));

            if (parsed.Brothers.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_Brothers,
                    string.Join(", ", parsed.Brothers)));

            // The Me line is always written, even with no name, because meLabel falls back to the
            // marker.
            sb.AppendLine(string.Format(Properties.Strings.FamilyBootstrap_MeNode, meLabel));

            // Spouse gets its own line with the same framing as Father/Mother.
            if (!string.IsNullOrEmpty(parsed.SpouseName))
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_Spouse,
                    parsed.SpouseName));

            // 岳父/岳母 form the spouse-side couple one generation above
            // 妻子 — they mirror the Me-side grandparents (祖父/祖母) above.
            // 妻的兄姊弟妹 (小舅子/大舅子/小姨子/大姨子) follow them.
            AppendCouple(sb,
                parsed.FatherInLaw, parsed.MotherInLaw,
                Properties.Strings.FamilyBootstrap_InLawsBoth,
                Properties.Strings.FamilyBootstrap_FatherInLawOnly,
                Properties.Strings.FamilyBootstrap_MotherInLawOnly);
            // Spouse siblings come right after the in-law couple, the same order ApplyBootstrap
            // uses to anchor them.
            AppendList(sb, parsed.SpouseSiblings, Properties.Strings.FamilyBootstrap_SpouseSiblings);

            // Sons, then daughters, close the direct line below Me and the spouse.
            if (parsed.Sons.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_Sons,
                    string.Join(", ", parsed.Sons)));

            if (parsed.Daughters.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_Daughters,
                    string.Join(", ", parsed.Daughters)));

            // Collateral relatives are not placed automatically; they are
            // listed with a manual-placement hint.
            bool hasCollateralUnhandled = parsed.Nephews.Count > 0
                || parsed.Nieces.Count > 0
                || parsed.Cousins.Count > 0
                || parsed.StepRelations.Count > 0;
            // Each collateral group gets its own line, but hasCollateralUnhandled was computed
            // first so the hint below is written once, after all four groups.
            if (parsed.Nephews.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_NephewsManual,
                    string.Join(", ", parsed.Nephews)));
            if (parsed.Nieces.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_NiecesManual,
                    string.Join(", ", parsed.Nieces)));
            if (parsed.Cousins.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_CousinsManual,
                    string.Join(", ", parsed.Cousins)));
            if (parsed.StepRelations.Count > 0)
                sb.AppendLine(string.Format(
                    Properties.Strings.FamilyBootstrap_StepManual,
                    string.Join(", ", parsed.StepRelations)));
            // The hint appears only when at least one nephew, niece, cousin or step relation was
            // listed.
            if (hasCollateralUnhandled)
                sb.AppendLine(Properties.Strings.FamilyBootstrap_ManualHint);

            return sb.ToString();
        }

        /// <summary>
        /// Picks one of three formats: both names fill {0} and {1}; a single name fills {0} of its
        /// own format; with no names nothing is appended.
        /// </summary>
        private static void AppendCouple(StringBuilder sb,
                                         string fatherName, string motherName,
                                         string bothFmt, string fatherOnlyFmt, string motherOnlyFmt)
        {
            bool hasFather = !string.IsNullOrEmpty(fatherName);
            bool hasMother = !string.IsNullOrEmpty(motherName);
            if (hasFather && hasMother)
                sb.AppendLine(string.Format(bothFmt, fatherName, motherName));
            else if (hasFather)
                sb.AppendLine(string.Format(fatherOnlyFmt, fatherName));
            else if (hasMother)
                sb.AppendLine(string.Format(motherOnlyFmt, motherName));
        }

        /// <summary>
        /// Precondition: names must not be null. An empty list writes nothing, so headings never
        /// appear without names.
        /// </summary>
        private static void AppendList(StringBuilder sb, List<string> names, string fmt)
        {
            if (names.Count == 0) return;
            sb.AppendLine(string.Format(fmt, string.Join(", ", names)));
        }

        /// <summary>
        /// Inserts in dependency order: grandparents first, because their ids anchor uncles, aunts
        /// and parents; then parents before siblings and Me; then Me before the spouse, because the
        /// spouse union needs meId; children last. Returns the new root folder id.
        /// </summary>
        public int ApplyBootstrap(int projectId, int parentId, string folderName, string folderDesc, JsonElement aiResult)
        {
            ParsedFamily parsed = BuildParsedFamily(aiResult);

            // The root folder takes the caller's name and description and the "family" type, and
            // every person folder below nests under it.
            int familyRootId = InsertFolder(projectId, parentId, folderName, folderDesc, "family");

            int? paternalGrandfatherId, paternalGrandmotherId;
            int? paternalGpChildAnchor = InsertGrandparents(projectId, familyRootId,
                parsed.PaternalGrandfather, parsed.PaternalGrandmother,
                Properties.Strings.FamilyBootstrap_Tag_PaternalGrandfather,
                Properties.Strings.FamilyBootstrap_Tag_PaternalGrandmother,
                out paternalGrandfatherId, out paternalGrandmotherId);
            // Fallback example: with only a grandmother, InsertGrandparents returns null and
            // grandfatherId is null, so the grandmother's own folder becomes the anchor.
            int paternalGrandparentParent = paternalGpChildAnchor ?? paternalGrandfatherId ?? paternalGrandmotherId ?? familyRootId;

            int? maternalGrandfatherId, maternalGrandmotherId;
            int? maternalGpChildAnchor = InsertGrandparents(projectId, familyRootId,
                parsed.MaternalGrandfather, parsed.MaternalGrandmother,
                Properties.Strings.FamilyBootstrap_Tag_MaternalGrandfather,
                Properties.Strings.FamilyBootstrap_Tag_MaternalGrandmother,
                out maternalGrandfatherId, out maternalGrandmotherId);
            // The maternal side uses the same chain, so the maternal relatives end up under the
            // root when neither maternal grandparent is named.
            int maternalGrandparentParent = maternalGpChildAnchor ?? maternalGrandfatherId ?? maternalGrandmotherId ?? familyRootId;

            // 伯叔姑姨 (uncles/aunts) are the grandparents' children. Each
            // side anchors under that side's couple union (when both
            // grandparents exist), else under the side's first extant
            // grandparent, else under the family root.
            int paternalAdultParent = paternalGrandparentParent;
            foreach (string name in parsed.PaternalUncles)
                InsertPerson(projectId, paternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_PaternalUncle, name);
            foreach (string name in parsed.PaternalAunts)
                InsertPerson(projectId, paternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_PaternalAunt, name);

            int maternalAdultParent = maternalGrandparentParent;
            foreach (string name in parsed.MaternalUncles)
                InsertPerson(projectId, maternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_MaternalUncle, name);
            foreach (string name in parsed.MaternalAunts)
                InsertPerson(projectId, maternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_MaternalAunt, name);

            // Parents: 父親 is the PRIMARY adult on the paternal side; 母親
            // sits on the maternal side. When both are given they form a
            // 夫婦 couple and get a single union row linking them.
            int? parentsUnionId = null;
            // Holds the folder id of whichever parent was inserted, which is the mother when no
            // father is named, or -1 when neither is.
            int fatherIdForChildren;
            if (!string.IsNullOrEmpty(parsed.FatherName))
            {
                int fatherId = InsertPerson(projectId, paternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_Father, parsed.FatherName);
                if (!string.IsNullOrEmpty(parsed.MotherName))
                {
                    // The mother is placed on the maternal side, so she and the father can sit
                    // under different anchors; her id is used only for the union and not kept
                    // afterwards.
                    int motherId = InsertPerson(projectId, maternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_Mother, parsed.MotherName);
                    // The father is the union's primary, so the union folder sits under the father
                    // and the siblings placed under it nest beneath him.
                    parentsUnionId = InsertUnionRow(projectId, fatherId, motherId, familyRootId);
                }
                fatherIdForChildren = fatherId;
            }
            else if (!string.IsNullOrEmpty(parsed.MotherName))
            {
                // No father to anchor a union, so the mother stays
                // standalone on the maternal side and anchors the siblings.
                fatherIdForChildren = InsertPerson(projectId, maternalAdultParent, Properties.Strings.FamilyBootstrap_Tag_Mother, parsed.MotherName);
            }
            else
            {
                // The > 0 tests below read -1 as "no parent" and fall back to the family root.
                fatherIdForChildren = -1;
            }

            // Sisters and brothers go under the parents' union. Without a
            // union, fall back to the parent person or, finally, the family
            // root.
            int siblingAnchor = parentsUnionId
                ?? (fatherIdForChildren > 0 ? fatherIdForChildren : familyRootId);
            // Sisters and brothers share one anchor, in list order.
            foreach (string name in parsed.Sisters)
                InsertPerson(projectId, siblingAnchor, Properties.Strings.FamilyBootstrap_Tag_Sister, name);
            foreach (string name in parsed.Brothers)
                InsertPerson(projectId, siblingAnchor, Properties.Strings.FamilyBootstrap_Tag_Brother, name);

            // Me (the user, identified via MyName) sits beside the siblings.
            int meParent = parentsUnionId ?? (fatherIdForChildren > 0 ? fatherIdForChildren : familyRootId);
            // A missing MyName is stored as an empty member name; the folder label is always
            // MeMarker.
            int meId = InsertPerson(projectId, meParent, MeMarker, parsed.MyName ?? "");

            // 岳父/岳母 (spouse's parents) form the spouse-side couple one
            // generation above 妻子 — the mirror of the Me-side grandparents
            // above. Their union (else 岳父, else 岳母) anchors the spouse and
            // the spouse-side siblings (小舅子 etc.). Without in-laws the
            // spouse falls back to Me's parent and the siblings to the
            // family root.
            int? fatherInLawId, motherInLawId;
            // In-laws are inserted under the family root, the same way as grandparents, so they do
            // not sit under Me or the spouse.
            int? inLawChildAnchor = InsertGrandparents(projectId, familyRootId,
                parsed.FatherInLaw, parsed.MotherInLaw,
                Properties.Strings.FamilyBootstrap_Tag_FatherInLaw,
                Properties.Strings.FamilyBootstrap_Tag_MotherInLaw,
                out fatherInLawId, out motherInLawId);
            int spouseParent = inLawChildAnchor ?? fatherInLawId ?? motherInLawId ?? meParent;
            // Uses the same chain as spouseParent and differs only in the last fallback: the
            // family root instead of meParent.
            int spouseSiblingParent = inLawChildAnchor ?? fatherInLawId ?? motherInLawId ?? familyRootId;
            foreach (string name in parsed.SpouseSiblings)
                InsertPerson(projectId, spouseSiblingParent, Properties.Strings.FamilyBootstrap_Tag_SpouseSibling, name);

            // Spouse: linked to Me through a union row, so Sons/Daughters
            // anchor under the union. Without a spouse the children go
            // under Me.
            int? spouseUnionId = null;
            if (!string.IsNullOrEmpty(parsed.SpouseName))
            {
                // The spouse folder lives under the in-law anchor and is reached from Me only
                // through the union's PartnerFolderId.
                int spouseId = InsertPerson(projectId, spouseParent, Properties.Strings.FamilyBootstrap_Tag_Spouse, parsed.SpouseName);
                // Me is the union's primary, so the union folder is created under Me.
                spouseUnionId = InsertUnionRow(projectId, meId, spouseId, meParent);
            }

            // Children nest under the Me–spouse union when there is one, otherwise directly under
            // Me.
            int childrenParent = spouseUnionId ?? meId;
            foreach (string name in parsed.Sons)
                InsertPerson(projectId, childrenParent, Properties.Strings.FamilyBootstrap_Tag_Son, name);
            foreach (string name in parsed.Daughters)
                InsertPerson(projectId, childrenParent, Properties.Strings.FamilyBootstrap_Tag_Daughter, name);

            // Callers get the root, not Me, so the whole new tree hangs from that id.
            return familyRootId;
        }

        // Insert up to two grandparent persons (PF + PM) and return their
        // SHARED 夫婦 union id, plus the grandfather/grandmother display_ids
        // via out params. The union acts as the 祖父母 "couple".
        // Returns null when at most one grandparent exists; in that case the
        // surviving grandparent (or `familyRootId` for both-missing) is the
        // child anchor and the caller falls back to it.
        private static int? InsertGrandparents(
            int projectId, int familyRootId,
            string grandfatherName, string grandmotherName,
            string grandfatherTag, string grandmotherTag,
            out int? grandfatherId, out int? grandmotherId)
        {
            // Both out values must be set before any return; the callers' fallback chains read
            // them even when no name was given.
            grandfatherId = null;
            grandmotherId = null;

            if (!string.IsNullOrEmpty(grandfatherName))
                grandfatherId = InsertPerson(projectId, familyRootId, grandfatherTag, grandfatherName);
            if (!string.IsNullOrEmpty(grandmotherName))
                grandmotherId = InsertPerson(projectId, familyRootId, grandmotherTag, grandmotherName);

            // A union is created only when both persons were inserted. The grandfather is its
            // primary, so the union sits under him; with one person or none the result is null.
            if (grandfatherId.HasValue && grandmotherId.HasValue)
                return InsertUnionRow(projectId, grandfatherId.Value, grandmotherId.Value, familyRootId);
            return null;
        }

        /// <summary>
        /// A person is a "family" folder labelled with the relation tag and an empty description,
        /// plus one member row carrying the actual name.
        /// </summary>
        private static int InsertPerson(int projectId, int parentFolderId, string folderLabel, string memberName)
        {
            int personId = InsertFolder(projectId, parentFolderId, folderLabel, "", "family");
            InsertMember(personId, memberName);
            return personId;
        }

        /// <summary>
        /// Null names and descriptions become empty strings, and FolderDate is the local time of
        /// insertion. Callers use the returned int as the new folder's id.
        /// </summary>
        private static int InsertFolder(int projectId, int parentFolderId, string folderName, string folderDesc, string folderType)
        {
            System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"FolderName", folderName ?? ""},
                {"FolderDesc", folderDesc ?? ""},
                {"FolderDate", DateTime.Now},
                {"FolderType", folderType},
                {"ProjectId", projectId},
                {"ParentFolder", parentFolderId}
            };

            return Common.BusinessClass.Instance.TableFolder.Insert(data, true);
        }

        private static void InsertMember(int folderId, string memberName)
        {
            System.Collections.Generic.Dictionary<string, object> memData = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"FolderId", folderId},
                {"MemberName", memberName ?? ""},
                {"RegisterDate", DateTime.Now},
                {"Status", "Member"}
            };
            // Any exception from the member insert is caught and dropped. The person folder then
            // stays without a member row, and the rest of the tree is still built.
            try { Common.BusinessClass.Instance.TableMember.Insert(memData, true); }
            catch { }
        }

        // Insert a 夫婦 union row linking the primary adult and a partner.
        // The union row lives as a CHILD of the primary adult
        // (ParentFolder=primary), and PartnerFolderId points to the partner.
        private static int InsertUnionRow(int projectId, int primaryAdultId, int partnerId, int sharedParentFolderId)
        {
            // A union folder has no name or description; ParentFolder ties it to the primary adult
            // and PartnerFolderId to the other partner.
            System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"FolderName", ""},
                {"FolderDesc", ""},
                {"FolderDate", DateTime.Now},
                {"FolderType", "union"},
                {"ProjectId", projectId},
                {"ParentFolder", primaryAdultId},
                {"PartnerFolderId", partnerId}
            };
            return Common.BusinessClass.Instance.TableFolder.Insert(data, true);
        }

        // Pull a plain-text description from any AI result shape. Returns ""
        // when the result carries no description.
        private static string ExtractDescription(JsonElement root)
        {
            // Arrays, strings and other non-object results yield "".
            if (root.ValueKind != JsonValueKind.Object) return "";
            JsonElement descEl;
            if (!root.TryGetProperty("description", out descEl)) return "";
            // A JSON null description makes GetString return null, which becomes "".
            return descEl.GetString() ?? "";
        }

        // BuildParsedFamily: two code paths:
        //   1. Structured. If the result carries one of the
        //      StructuredKeyHints, its fields are read directly; a
        //      description, if also present, is used to reconcile them.
        //   2. Description-only. The raw text is parsed by
        //      FamilyTreeParser.Parse, then reconciled against the source
        //      text by FamilyTreeParser.ReconcileWithSource.
        private static ParsedFamily BuildParsedFamily(JsonElement aiResult)
        {
            // The ValueKind check must come first, because TryGetProperty throws
            // InvalidOperationException on an element that is not an object.
            if (aiResult.ValueKind == JsonValueKind.Object && LooksLikeStructured(aiResult))
            {
                ParsedFamily structured = ParseStructuredShape(aiResult);
                // Even structured fields are reconciled against the description text when one is
                // present.
                string desc = ExtractDescription(aiResult);
                if (!string.IsNullOrEmpty(desc))
                    FamilyTreeParser.ReconcileWithSource(structured, desc);
                return structured;
            }

            // Reached for non-object results and for objects with no schema key, such as one that
            // carries only "description".
            string description = ExtractDescription(aiResult);
            ParsedFamily parsed = FamilyTreeParser.Parse(description);
            if (!string.IsNullOrEmpty(description))
                FamilyTreeParser.ReconcileWithSource(parsed, description);
            return parsed;
        }

        /// <summary>
        /// Every schema key is a hint, so a result carrying any one schema field is detected as
        /// structured.
        /// </summary>
        private static readonly string[] StructuredKeyHints = new string[]
        {
            "fatherName", "motherName",
            "sisters", "brothers",
            "sons", "daughters",
            "spouseName", "myName",
            "paternalGrandfather", "maternalGrandfather",
            "paternalGrandmother", "maternalGrandmother",
            "paternalUncles", "maternalUncles",
            "paternalAunts", "maternalAunts",
            "nephews", "nieces",
            "fatherInLaw", "motherInLaw",
            "spouseSiblings",
            "cousins", "stepRelations",
        };

        private static bool LooksLikeStructured(JsonElement root)
        {
            // Stops at the first key found. Presence alone counts, so {"sons": []} is treated as
            // structured and then yields no people.
            foreach (string key in StructuredKeyHints)
            {
                JsonElement tmp;
                if (root.TryGetProperty(key, out tmp)) return true;
            }
            return false;
        }

        private static ParsedFamily ParseStructuredShape(JsonElement root)
        {
            // Each scalar field goes through GetStr, so a missing, non-string or blank value is
            // left null.
            ParsedFamily parsed = new ParsedFamily
            {
                FatherName         = GetStr(root, "fatherName"),
                MotherName         = GetStr(root, "motherName"),
                SpouseName         = GetStr(root, "spouseName"),
                MyName             = GetStr(root, "myName"),
                PaternalGrandfather = GetStr(root, "paternalGrandfather"),
                PaternalGrandmother = GetStr(root, "paternalGrandmother"),
                MaternalGrandfather = GetStr(root, "maternalGrandfather"),
                MaternalGrandmother = GetStr(root, "maternalGrandmother"),
                FatherInLaw         = GetStr(root, "fatherInLaw"),
                MotherInLaw         = GetStr(root, "motherInLaw")
            };
            // Items are appended to the lists ParsedFamily already holds rather than replacing
            // them.
            GetList(root, "sisters",          parsed.Sisters);
            GetList(root, "brothers",         parsed.Brothers);
            GetList(root, "sons",             parsed.Sons);
            GetList(root, "daughters",        parsed.Daughters);
            GetList(root, "paternalUncles",   parsed.PaternalUncles);
            GetList(root, "paternalAunts",    parsed.PaternalAunts);
            GetList(root, "maternalUncles",   parsed.MaternalUncles);
            GetList(root, "maternalAunts",    parsed.MaternalAunts);
            GetList(root, "spouseSiblings",   parsed.SpouseSiblings);
            GetList(root, "nephews",          parsed.Nephews);
            GetList(root, "nieces",           parsed.Nieces);
            GetList(root, "cousins",          parsed.Cousins);
            GetList(root, "stepRelations",    parsed.StepRelations);
            return parsed;
        }

        /// <summary>
        /// Example: "  Ann " gives "Ann"; "   ", a number or a missing key give null.
        /// </summary>
        private static string GetStr(JsonElement root, string key)
        {
            JsonElement value;
            if (!root.TryGetProperty(key, out value)) return null;
            if (value.ValueKind != JsonValueKind.String) return null;
            string s = value.GetString();
            return string.IsNullOrWhiteSpace(s) ? null : s.Trim();
        }

        /// <summary>
        /// Non-array values are ignored, and non-string or blank items are skipped; for example
        /// ["A", 3, " ", " B "] adds "A" and "B".
        /// </summary>
        private static void GetList(JsonElement root, string key, List<string> dest)
        {
            JsonElement value;
            if (!root.TryGetProperty(key, out value)) return;
            if (value.ValueKind != JsonValueKind.Array) return;
            foreach (JsonElement el in value.EnumerateArray())
                if (el.ValueKind == JsonValueKind.String)
                {
                    string s = el.GetString();
                    if (!string.IsNullOrWhiteSpace(s)) dest.Add(s.Trim());
                }
        }
    }
}
