/// <summary>
/// Order check results: OK is 0, and values 1 to 7 each name a missing or excess kind of order.
/// </summary>
public enum OrderActionValidation
{
    OK = 0,
    MISSING_ORDER = 1,
    MISSING_BLUFF_ORDER = 2,
    MISSING_SPECIAL_ORDER = 3,
    MISSING_PERSONAL_ORDER = 4,
    TOO_MANY_ORDERS = 5,
    TOO_MANY_SPECIAL_ORDERS = 6,
    TOO_MANY_BLUFF_ORDERS = 7
}
