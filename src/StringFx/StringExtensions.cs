/*
 * String helpers shared by the logging code.
 */
namespace syntax.StringFx
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns null for a null or empty string, else the string itself, so a lookup can fall
        /// through to the next source with ??.
        /// </summary>
        public static string AsNullIfEmptyString(this string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
