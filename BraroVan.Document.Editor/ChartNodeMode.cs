namespace BraroVan.Document.Editor
{
    /// <summary>What FormChartNodeDetail does with the node it is opened for.</summary>
    public enum ChartNodeMode { Update, InsertBranchUnder, InsertBranchUp, AddPartner }

    /// <summary>The kind of chart a branch belongs to.</summary>
    public enum BranchType { OrgChart, FamilyTree }
}
