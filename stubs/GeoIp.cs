// Stand-in for the geo-IP lookup service: nothing is known about where the browser is.
namespace ZendeNex
{
    public static class GeoIp
    {
        public static GeoInfo Lookup() => new GeoInfo { ip = "", city = "", region_name = "", country_name = "" };
    }
}
