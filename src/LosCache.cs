/// <summary>
/// Holds a single Hit flag and has no other behavior.
/// </summary>
public class LOSCache
{
    public bool Hit;

    public LOSCache ()
    {
    }
}
