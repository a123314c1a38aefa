/// <summary>
/// Ad-network settings. REMOVEADS is the ad-removal purchase flag; the billing service answers
/// unpaid, so nothing in the game sets it.
/// </summary>
public static class IronSourceManager
{
    public static bool REMOVEADS = false;
}
