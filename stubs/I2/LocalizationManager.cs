// Replacement for the localization package's LocalizationManager: no language data ships, so a term translates to itself.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTranslation(string Term) { return Term; }
    }
}
