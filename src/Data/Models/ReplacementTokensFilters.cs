/*
 * Holds four optional text filters for site, language, key and value.
 */
namespace Ralmevan.ReplacementTokens.Data.Models
{
    public class ReplacementTokensFilters
    {
        public string Site { get; set; }
        public string Language { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
