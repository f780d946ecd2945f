// Parts that several scenes hold.
using Utilities.Localization;
using static Host.SceneKit;

namespace Host
{
    public static class Shared
    {
        /// <summary>The Localizer with the languages de and en, German by default.</summary>
        public static Localizer Localizer()
        {
            var localizer = Obj("Localizer").AddComponent<Localizer>();
            Set(localizer,
                "Languages", ArrayFor(localizer, "Languages",
                    Make(Field(typeof(Localizer), "Languages").FieldType.GetElementType(), "Language", "de", "LanguageJson", Text("Utilities/Localization/de.json")),
                    Make(Field(typeof(Localizer), "Languages").FieldType.GetElementType(), "Language", "en", "LanguageJson", Text("Utilities/Localization/en.json"))),
                "DefaultLanguage", "de");
            return localizer;
        }
    }
}
