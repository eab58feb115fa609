namespace Fenlera {
    /// <summary>string.IsNullOrEmpty as an extension, safe on a null string.</summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
