/*
 * Declares a three-value gender enumeration; Unknown is its default zero value.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
