/*
 * Connection details for one database, plus a company name and the build id expected for it.
 */
namespace CC4000Loader.Models
{
    public class DatabaseConnectionInfo
    {
        public string DatabaseName { get; set; }
        public string ServerLocation { get; set; }
        public string UserName { get; set; }
        public string DatabasePassword { get; set; }
        public string CompanyName { get; set; }
        public int ExpectedBuildId { get; set; }
    }
}
