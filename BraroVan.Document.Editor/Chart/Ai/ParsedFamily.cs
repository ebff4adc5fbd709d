using System.Collections.Generic;
using System.Linq;

namespace BraroVan.Document.Editor.Chart.Ai;

/// <summary>The relatives read from a family description, one bucket per role; lists are never null.</summary>
public sealed class ParsedFamily
{
    public string MyName { get; set; }
    public string FatherName { get; set; }
    public string MotherName { get; set; }
    public string SpouseName { get; set; }
    public string PaternalGrandfather { get; set; }
    public string PaternalGrandmother { get; set; }
    public string MaternalGrandfather { get; set; }
    public string MaternalGrandmother { get; set; }
    public string FatherInLaw { get; set; }
    public string MotherInLaw { get; set; }
    /// <summary>
    /// The lists are get-only and start empty, so callers add to them and never get null.
    /// </summary>
    public List<string> Sisters { get; } = new List<string>();
    public List<string> Brothers { get; } = new List<string>();
    public List<string> Sons { get; } = new List<string>();
    public List<string> Daughters { get; } = new List<string>();
    public List<string> PaternalUncles { get; } = new List<string>();
    public List<string> PaternalAunts { get; } = new List<string>();
    public List<string> MaternalUncles { get; } = new List<string>();
    public List<string> MaternalAunts { get; } = new List<string>();
    public List<string> SpouseSiblings { get; } = new List<string>();
    public List<string> Nephews { get; } = new List<string>();
    public List<string> Nieces { get; } = new List<string>();
    public List<string> Cousins { get; } = new List<string>();
    public List<string> StepRelations { get; } = new List<string>();

    /// <summary>True when any relative is named; MyName alone would give a tree with only the Me line.</summary>
    public bool HasAnyPerson()
    {
        // MyName is left out on purpose, because a tree holding only the Me line is not worth
        // building.
        string[] singles = { FatherName, MotherName, SpouseName, PaternalGrandfather, PaternalGrandmother,
                             MaternalGrandfather, MaternalGrandmother, FatherInLaw, MotherInLaw };
        // Whitespace-only names count as absent.
        if (singles.Any(s => !string.IsNullOrWhiteSpace(s))) return true;
        // List entries are not checked for blank text; a list with any entry counts.
        return new[] { Sisters, Brothers, Sons, Daughters, PaternalUncles, PaternalAunts, MaternalUncles, MaternalAunts,
                       SpouseSiblings, Nephews, Nieces, Cousins, StepRelations }.Any(l => l.Count > 0);
    }
}
