/*
 * Shape of an error reply: a list of messages, each tagged with a language code.
 */
using System.Collections.Generic;

namespace CC4000Loader.Models
{
    public class BadRequest
    {
        public List<BadRequestError> Errors { get; set; }
    }

    public class BadRequestError
    {
        public string LanguageCode { get; set; }
        public string Text { get; set; }
    }
}
