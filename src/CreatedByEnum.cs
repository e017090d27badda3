/// <summary>
/// Who created a game, with fixed values: Client 0, Paired 1, Tournament 2.
/// </summary>
public enum CreatedByEnum
{
    Client = 0,
    Paired = 1,
    Tournament = 2
}
