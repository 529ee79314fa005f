// Replacement for the localization package's LocalizationManager: a term translates to its text in the game's
// language data (Resources/Localization.json), and any term that holds no text there to itself.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> texts;

        public static string GetTranslation(string Term)
        {
            if (texts == null) texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Localization").text);
            return texts.TryGetValue(Term, out var text) ? text : Term;
        }
    }
}
