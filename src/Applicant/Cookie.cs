/*
 * Keeps three static cookie containers, one per site, shared across the whole program.
 */
using System.Net;

namespace ValreVio.Applicant
{
    public static class Cookie
    {
        public static CookieContainer SaraminCookie { get; set; }
        public static CookieContainer JobKoreaCookie { get; set; }
        public static CookieContainer IncruitCookie { get; set; }
    }

}
