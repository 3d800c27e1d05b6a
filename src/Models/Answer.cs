/*
 * Result message plus a success flag that starts true until set.
 */
namespace CC4000Loader.Models
{
    public class Answer
    {
        public string ResultMsg { get; set; }
        public bool Success { get; set; }

        public Answer()
        {
            Success = true;
        }
    }
}
