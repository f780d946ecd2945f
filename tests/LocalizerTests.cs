/*
 * Checks the scene's localizer: German by default, a switch to English, an unknown language that
 * keeps the loaded one, and lookups of missing, null, added and cleared keys.
 */
using Utilities.Localization;
using Xunit;

namespace Tests
{
    public class LocalizerTests
    {
        [Fact]
        public void TheSceneLocalizerSpeaksGermanAndSwitchesToEnglish()
        {
            Fresh.Start("chattool");
            // Without a loaded language file the scene's strings come out in German.
            Assert.Equal("Willkommen!", StrID.PopupWelcome_Headline.Localize());

            Localizer.Instance.LoadLanguageJson("en");
            Assert.Equal("Welcome!", Localizer.Instance[StrID.PopupWelcome_Headline]);

            // An unknown language keeps the loaded one.
            Localizer.Instance.LoadLanguageJson("fr");
            Assert.Equal("Welcome!", Localizer.Instance[StrID.PopupWelcome_Headline]);
        }

        [Fact]
        public void MissingNullAndAddedKeys()
        {
            Fresh.Start("chattool");
            // A missing key returns the key itself, and a null key returns a fixed message.
            Assert.Equal("No_Such_Key", Localizer.Instance["No_Such_Key"]);
            Assert.Equal("LocaStringIdentifier is null", Localizer.Instance[null]);

            // Added strings create new keys and override loaded ones.
            Localizer.Instance.AddLocalizedStrings("{\"No_Such_Key\":\"now there\",\"PopupWelcome_Headline\":\"Hallo\"}");
            Assert.Equal("now there", Localizer.Instance["No_Such_Key"]);
            Assert.Equal("Hallo", Localizer.Instance["PopupWelcome_Headline"]);

            // After clearing, every lookup falls back to returning its key.
            Localizer.Instance.ClearDictionary();
            Assert.Equal(0, Localizer.Instance.Count);
            Assert.Equal("PopupWelcome_Headline", Localizer.Instance["PopupWelcome_Headline"]);
        }
    }
}
