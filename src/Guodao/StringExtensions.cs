/*
 * Extension methods that test a string for null or empty, as a pair whose results are always
 * opposite.
 */
namespace Guodao
{
    public static class StringExtensions
    {
        /// <summary>
        /// Empty means null or "".
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
