/*
 * One downloadable build: its id, program version and SHA-256 checksum.
 */
namespace CC4000Loader.Models
{
    public class Build
    {
        public int BuildId { get; set; }
        public int ProgramVersion { get; set; }
        public string Sha256 { get; set; }
    }
}
