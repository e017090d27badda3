/// <summary>
/// Game phases, listed as purchase, deploy, order, activation and supply.
/// </summary>
public enum Phase 
{
    PURCHASE,
    DEPLOY,
    ORDER,
    ACTIVATION,
    SUPPLY
}
