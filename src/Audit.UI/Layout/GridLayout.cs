/*
 * Pairs a string key with a DevExpress grid's persistent layout.
 */
using DevExpress.Blazor;

public class GridLayout
{
    public GridLayout(){}

    public string LayoutKey { get; set; }

    public GridPersistentLayout Layout { get; set; }
}
