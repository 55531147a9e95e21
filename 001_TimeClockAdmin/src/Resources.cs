/*
 * Exposes named strings from the running application's resource dictionary, each property looking
 * up its key again on every read through GetResource.
 */
using System.Windows;

namespace TimeClockAdmin
{
    /// <summary>
    /// localizable part of resources
    /// </summary>
    public static class Resources
    {
        public static string AboutLink => GetResource("AboutLink");
        public static string ContactUsLink => GetResource("ContactUsLink");
        public static string FeatureRequestLink => GetResource("FeatureRequestLink");
        public static string HeaderTitle => GetResource("HeaderTitle");
        public static string HelpLink => GetResource("HelpLink");
        public static string ManagerType => GetResource("ManagerType");
        public static string NetworkLabel => GetResource("NetworkLabel");
        public static string ProductMainSiteLink => GetResource("ProductMainSiteLink");
        public static string PromoSiteLink => GetResource("PromoSiteLink");
        public static string UpdateLink => GetResource("UpdateLink");
        public static string MtcLink => GetResource("MtcLink");
        /// <summary>
        /// The key here is lowercase "promo", unlike the property name, so it must match that
        /// spelling in the resources.
        /// </summary>
        public static string Promo => GetResource("promo");

        private static string GetResource(string key)
        {
            try
            {
                // A non-string resource yields its ToString text, not a cast value.
                string value = Application.Current.Resources[key].ToString();
                return value;
            }
            catch
            {
                // A missing key gives null and so throws on ToString, as does having no current
                // Application; either case returns an empty string.
                return string.Empty;
            }

        }
    }
}
