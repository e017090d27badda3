/// <summary>
/// Names two tools, Map and Item, with Map as the default.
/// </summary>
public enum ToolEnum
{
    Map,
    Item
}
