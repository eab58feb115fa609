/*
 * Wraps a short language code in a Language object and serves one character string per code from a
 * shared static table. The Chars getter looks up the instance's code in LanguageChars on each
 * read, and isLanguage compares codes, so the predefined instances and any new one use the same
 * table.
 */
using System.Collections.Generic;
namespace Syreza
{
    public sealed class Language
    {
        /// <summary>
        /// This code is the key for LanguageChars lookups and isLanguage comparisons, and it is
        /// fixed at construction.
        /// </summary>
        public readonly string value;

        public Language(string value)
        {
            this.value = value;
        }

        public string Chars
        {
            // An unknown code throws KeyNotFoundException, e.g. new Language("xx").Chars, and a
            // null code throws ArgumentNullException.
            get => LanguageChars[value];
			set { }
        }

        public bool isLanguage(string language)
        {
            // The match is ordinal and case-sensitive, so "de" matches GERMAN but "DE" does not. A
            // null argument gives false, while a null value throws.
            return value.Equals(language);
        }

        /// <summary>
        /// Every predefined instance's code has an entry in LanguageChars, so Chars succeeds for
        /// each of them.
        /// </summary>
        public static readonly Language GERMAN = new Language("de");

        public static readonly Language SPANISH = new Language("es");

        public static readonly Language FINNISH = new Language("fi");

        public static readonly Language FRENCH = new Language("fr");

        public static readonly Language ITALIAN = new Language("it");

        public static readonly Language DUTCH = new Language("nl");

        public static readonly Language POLISH = new Language("pl");

        public static readonly Language RUSSIAN = new Language("ru");

        public static readonly Language SWEDISH = new Language("sv");

        public static readonly Language TURKISH = new Language("tr");

        public static readonly Language DANISH = new Language("da");

        public static readonly Language GREEK = new Language("el");

        public static readonly Language ENGLISH = new Language("en");

        public static readonly Language NORWEIGAN = new Language("nb");

        public static readonly Language PORTUGUESE = new Language("pt");

        /// <summary>
        /// The field is public, static and mutable, so entries added or changed here show up in
        /// Chars on every instance.
        /// </summary>
        public static Dictionary<string, string> LanguageChars = new Dictionary<string, string>(){
            {
                "da", "DEFGÉABCÅLMNOÆHIJKUTVØPSRYZXQW"
            },{
                "de", "DEFGABCLMÄNOHIJKÜUTWVQPSRÖYXZß"
            },{
                "el", "μνξοθικλδεζηαβγέάίήΙϊωψώύόσςρπχφυτ"
            },{
                "en", "DEFGABCLMNOHIJKUTWVQPSRYXZ"
            },{
                "es", "DÍEFGÉABCLMNOÁHIJUTVQPÚSRYXÑZÓKWÜ"
            },{
                "fi", "DEFGABLMÄNOHIJKUTVPSRÖY"
            },{
                "fr", "DEÏFÎGÉAÈËBÊCLMÇNOHIJKÂUTWVQPSRÔYXZœÛ"
            },{
                "it", "DEFGABCLMNOHIÀKUTVQPÙSRYZJXW"
            },{
                "nb", "DEFGÉABCLÅMNOÆHIJKUTVØPSRYXZQW"
            },{
                "nl", "DEFGABCLMNOHIJKUTWVPSRYXZQÜ"
            },{
                "pl", "DEFGABCLMNOĘHŚIJKUTWĆŃPĄSRŁYÓZŹŻ"
            },{
                "pt", "ÍDEFGÉABÊCLMNÇOHÁIÃJKÂUTVQPÚSRÔÕYXÓZ"
            },{
                "ru", "CЙИЛКНМПОБАГВЕДЗЖЫШЩЮЯЬЭТУРСЦЧФХ"
            },{
                "sv", "DEFGÉABCÅLMÄNOHIJKUTWVQPSRÖYXZ"
            },{
                "tr", "DEFGABCLMŞNÇOHIĞJKUÜTVPSRÖYZı"
            }
        };
    }
}
