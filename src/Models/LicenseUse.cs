/*
 * Pairs a licence key with the user of that licence.
 */
namespace CC4000Loader.Models
{
    public class LicenseUse
    {
        public string LicenseUser { get; set; }
        public string LicenseKey { get; set; }
    }
}
