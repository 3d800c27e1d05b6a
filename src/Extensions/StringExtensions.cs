/*
 * Strips one exact occurrence of a given string from the start, the end or both ends of a word.
 * The word is returned unchanged whenever the affix is absent or either input is blank.
 */
namespace CC4000Loader.Extensions
{
    public static class StringExtensions
    {
        public static string TrimLeft(this string wordToWorkOn, string toRemove)
        {
            if (string.IsNullOrWhiteSpace(wordToWorkOn) || string.IsNullOrWhiteSpace(toRemove)) return wordToWorkOn;
            // An affix at least as long as the word is never removed, so "ab".TrimLeft("ab") stays
            // "ab" and does not become empty.
            if (toRemove.Length >= wordToWorkOn.Length) return wordToWorkOn;
            if (wordToWorkOn.Substring(0, toRemove.Length) != toRemove) return wordToWorkOn;

            return wordToWorkOn.Substring(toRemove.Length);
        }

        public static string TrimRight(this string wordToWorkOn, string toRemove)
        {
            if (string.IsNullOrWhiteSpace(wordToWorkOn) || string.IsNullOrWhiteSpace(toRemove)) return wordToWorkOn;
            if (toRemove.Length >= wordToWorkOn.Length) return wordToWorkOn;

            var wordToCheck = wordToWorkOn.Substring(wordToWorkOn.Length - toRemove.Length);
            if (wordToCheck != toRemove) return wordToWorkOn;

            return wordToWorkOn.Substring(0, wordToWorkOn.Length - wordToCheck.Length);
        }

        /// <summary>
        /// TrimLeft runs first. For example, "xax".TrimBoth("x") goes from "xax" to "ax" and then
        /// to "a".
        /// </summary>
        public static string TrimBoth(this string wordToWorkOn, string toRemove) =>
          wordToWorkOn.TrimLeft(toRemove).TrimRight(toRemove);
    }
}
