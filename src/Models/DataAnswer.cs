/*
 * An Answer that also carries a typed payload in Data.
 */
namespace CC4000Loader.Models
{
    public class DataAnswer<T> : Answer
    {
        public T Data { get; set; }
    }
}
