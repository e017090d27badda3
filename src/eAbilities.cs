/// <summary>
/// Unit abilities, with fireonthemove split into levels 0 to 2 and firelimit into 4 and 7; NONE is
/// last, so the default value is destruction.
/// </summary>
public enum eAbilities 
{
    destruction, 
    spreadfire, 
    suppressfire, 
    fireonthemove0, 
    fireonthemove1, 
    fireonthemove2, 
    ambush, 
    opportunity, 
    perforante, 
    assault,  
    orders, 
    firelimit4,  
    firelimit7,  
    tripod, 
    recon, 
    normalfire, 
    grenade, 
    ammo ,
    positivewaves,
    NONE
};
