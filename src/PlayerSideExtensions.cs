/// <summary>
/// Returns the other side: value 0 gives 1 and value 1 gives 0.
/// </summary>
public static class PlayerSideExtensions 
{
    public static PlayerSide Enemy(this PlayerSide n)
    {
        return (PlayerSide)(((int)n + 1) % 2);
    }

}
