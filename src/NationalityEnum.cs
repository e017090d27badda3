/// <summary>
/// Nationalities, with NONE first, so a default-initialised value means no nationality.
/// </summary>
public enum NationalityEnum 
{
    NONE,
    GER,
    GE2,
    USA,
    ENG
}
