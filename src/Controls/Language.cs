/*
 * Plain data holder pairing a language's name, code and value as strings.
 */
namespace MarketingMobileApp.Controls
{
    public class Language
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Value { get; set; }
    }
}
