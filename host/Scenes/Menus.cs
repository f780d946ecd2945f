// The menu parts the builds share (chattool, fair, adventure, designer): main menu with its entry prefab,
// designer, options, help with the info page, privacy notice, popup, backgrounds and UI sounds, built as
// the Unity scenes would hold them.
using System.Linq;
using CALMENO;
using GalroLio.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Hosting;
using UnityEngine.UI;
using Utilities.Localization;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Static builders that each add one part under the canvas of the Parts they get; Common must
    /// run first because it makes that canvas.
    /// </summary>
    public static class Menus
    {
        /// <summary>What every menu scene holds; the parts a build needs are passed on.</summary>
        public sealed class Parts
        {
            /// <summary>
            /// The root canvas that every UI builder in these files hangs its objects on.
            /// </summary>
            public Canvas Canvas;
            public CameraRig CameraRig;
            /// <summary>
            /// The colour source for menu icons, portraits, booths, designer controls and the
            /// character prefab built from it.
            /// </summary>
            public ColorTheme Theme;
            public Character CharacterPrefab;
            /// <summary>
            /// One mixer for music and one for sounds; each audio output set up in these files gets
            /// its own new group on one of them.
            /// </summary>
            public AudioMixer MusicMixer, SoundMixer;
            /// <summary>
            /// A single click sound shared by all sound buttons and toggles, and also used as the
            /// phase change clip in rooms.
            /// </summary>
            public SimpleAudioClip ClickSound;
        }

        public static Parts Common()
        {
            // The localizer is set up before any menu exists.
            Shared.Localizer();
            // Unity UI needs an EventSystem in the scene to route pointer input to buttons,
            // toggles and fields.
            Obj("EventSystem").AddComponent<EventSystem>();
            var parts = new Parts
            {
                Theme = Avatars.Theme(),
                MusicMixer = new AudioMixer { name = "Music" },
                SoundMixer = new AudioMixer { name = "Sound" },
            };
            // Needs parts.Theme, and C# does not let the initializer above refer to parts, so this
            // assignment has to follow it.
            parts.CharacterPrefab = Avatars.CharacterPrefab(parts.Theme);
            parts.ClickSound = ScriptableObject.CreateInstance<SimpleAudioClip>();
            parts.ClickSound.name = "Click";
            // The single clip comes from the Resources asset named click.
            parts.ClickSound.Clips.Add(Resources.Load<AudioClip>("click"));
            // The click sound is routed through a new group on the sound mixer rather than
            // straight to the output.
            parts.ClickSound.OutputMixer = new AudioMixerGroup(parts.SoundMixer);

            var rig = Obj("CameraRig");
            var camera = Obj("Camera", rig.transform).AddComponent<Camera>();
            // The MainCamera tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            parts.CameraRig = Add<CameraRig>(rig, "_camera", camera);

            var music = Obj("Music").AddComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("music");
            // The music loops and goes through a group on the music mixer, kept apart from the UI
            // sounds.
            music.loop = true;
            music.outputAudioMixerGroup = new AudioMixerGroup(parts.MusicMixer);
            music.gameObject.AddComponent<VoiceChatMusic>();

            // Made last with no parent, so the canvas is a scene root that every later menu Ui
            // call can parent to.
            parts.Canvas = Ui("Canvas", null).AddComponent<Canvas>();
            return parts;
        }

        /// <summary>The localised labels of the menus' buttons and toggles, by the control's name.</summary>
        static readonly System.Collections.Generic.Dictionary<string, string> LabelIDs = new System.Collections.Generic.Dictionary<string, string>
        {
            ["AcceptButton"] = StrID.UILabel_Okay, ["CancelButton"] = StrID.UILabel_Back, ["DesignButton"] = StrID.Designer_Customize,
            ["RandomButton"] = StrID.Designer_Random, ["GenerateCodeButton"] = StrID.Designer_Look, ["AcceptDesignButton"] = StrID.UILabel_Okay,
            ["ToggleVoice_High"] = StrID.Designer_VoiceHigh, ["ToggleVoice_Low"] = StrID.Designer_VoiceDeep,
            ["ToggleCategoryHead"] = StrID.Designer_Head, ["ToggleCategoryBody"] = StrID.Designer_Body, ["CategoryHair"] = StrID.Designer_HeadCover,
            ["CategoryEyebrows"] = StrID.Designer_Eyebrows, ["CategoryFacial"] = StrID.Designer_Features, ["CategoryNose"] = StrID.Designer_Nose,
            ["CategoryBeard"] = StrID.Designer_Beard, ["CategoryGlasses"] = StrID.Designer_Glasses, ["CategoryShirt"] = StrID.Designer_ClothingUpper,
            ["CategoryPants"] = StrID.Designer_ClothingLower, ["CategoryShoes"] = StrID.Designer_Shoes, ["CategorySkin"] = StrID.Designer_Skintone,
            ["CreateMeetingButton"] = StrID.UILabel_CreateMeeting, ["ToggleCategory_General"] = StrID.UILabel_General,
            ["ToggleCategory_Graphics"] = StrID.UILabel_Graphics, ["ToggleHalfRes"] = StrID.Menu_LowQuality, ["ToggleWindowed"] = StrID.UILabel_Windowmode,
            ["BackToMenuButton"] = StrID.Menu_BackToMainmenu, ["CloseOptionsButton"] = StrID.UILabel_Okay, ["InputHint"] = StrID.Designer_FillIn,
            ["GlobalClockHint"] = StrID.Hint_GlobalTimeIsAboutOver, ["UnmuteHint"] = StrID.Hint_UseMuteButton,
            ["RetryButton"] = StrID.UILabel_Retry, ["BackButton"] = StrID.UILabel_Back, ["EnterButton"] = StrID.Join_Enter,
        };

        /// <summary>Gives the labels of the known controls under the canvas a LocalizeThis with their string ID.</summary>
        public static void LocalizeLabels(Parts parts)
        {
            // Inactive children are included, so hidden panels such as the graphics options also
            // get their labels.
            foreach (var text in parts.Canvas.GetComponentsInChildren<TextMeshProUGUI>(true))
            {
                // A text named Label belongs to its parent control: the Label child that Toggle
                // adds under ToggleHalfRes resolves to ToggleHalfRes and so to Menu_LowQuality,
                // while a text named InputHint is looked up by its own name.
                var owner = text.name == "Label" ? text.transform.parent.name : text.name;
                // Names without an entry, such as DeclineButton, are skipped and keep their raw
                // text; several names share one ID, for example AcceptButton and
                // CloseOptionsButton both map to UILabel_Okay.
                if (LabelIDs.TryGetValue(owner, out var id)) Add<LocalizeThis>(text.gameObject, "_strID", id);
            }
        }

        /// <summary>A button that plays the click sound through the SimpleAudioManager.</summary>
        public static Button SoundButton(Parts parts, string name, Transform parent, string label = null) =>
            Button(name, parent, label).Also(b => Add<SimpleAudioButton>(b.gameObject, "ClipOnClick", parts.ClickSound));

        /// <summary>
        /// Each toggle gets an Image and a child text named Label that shows its own name, which is
        /// the form LocalizeLabels maps through the parent's name.
        /// </summary>
        static Toggle Toggle(string name, Transform parent, ToggleGroup group, bool on = false)
        {
            var toggle = Add<Toggle>(Ui(name, parent).Also(g => g.AddComponent<Image>()));
            Label("Label", toggle.transform, name);
            // A null group, as for the half resolution and windowed toggles, leaves the toggle
            // independent of the others.
            toggle.group = group;
            toggle.isOn = on;
            return toggle;
        }

        /// <summary>
        /// Makes AMOUNT_OF_HAIRSTYLES + 1 rects side by side across the texture, each 0.04 wide and
        /// full height; rect i starts at u = i * 0.04, so rect 5 starts at 0.2.
        /// </summary>
        static Rect[] UvRects() => Enumerable.Range(0, CharacterLook.AMOUNT_OF_HAIRSTYLES + 1).Select(i => new Rect(i * 0.04f, 0, 0.04f, 1)).ToArray();

        /// <summary>Fills every Rect[] field (the look icons' texture rects).</summary>
        static T WithUvRects<T>(T component) where T : Component
        {
            // Only non-public instance fields whose type is exactly Rect[] are filled, each with
            // its own new array from UvRects.
            foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Rect[])))
                f.SetValue(component, UvRects());
            return component;
        }

        /// <summary>A look portrait with its images and the question mark of an empty look.</summary>
        public static CharacterPortrait Portrait(Parts parts, string name, Transform parent)
        {
            var go = Ui(name, parent);
            // The portrait gets the theme and a "?" label before Wire, and its Rect[] fields are
            // filled after Wire.
            return WithUvRects(Wire(Add<CharacterPortrait>(go, "_colorTheme", parts.Theme, "_questionMark", Label("QuestionMark", go.transform, "?"))));
        }

        /// <summary>
        /// Bundles the entry type, the label string ID and the icon colour of one menu entry.
        /// </summary>
        static MainMenu.EntryData Entry(MainMenuEntry.EntryType type, string label, Color color) =>
            new MainMenu.EntryData { EntryType = type, LabelStrID = label, IconColor = color };

        public static MainMenu MainMenu(Parts parts, MenuType menuType, PrivacyNotice privacyNotice)
        {
            // The Image, the Button and the click sound share the prefab root, with the icon,
            // label and hint as its children.
            var entryPrefab = Engine.Prefab("MainMenuEntry", go =>
            {
                go.AddComponent<RectTransform>();
                var button = go.AddComponent<Image>().gameObject.AddComponent<Button>();
                Add<SimpleAudioButton>(go, "ClipOnClick", parts.ClickSound);
                Add<MainMenuEntry>(go, "_button", button, "_icon", Ui("Icon", go.transform).AddComponent<Image>(),
                    "_label", Label("Label", go.transform), "_hint", Label("Hint", go.transform));
            }).GetComponent<MainMenuEntry>();

            var go = Ui("MainMenu", parts.Canvas.transform);
            // The portrait and the language button are built first so that MainMenu can be given
            // them and the button's label text.
            var portrait = Portrait(parts, "Portrait", go.transform);
            var languageButton = SoundButton(parts, "LanguageButton", go.transform);
            var join = MainMenuEntry.EntryType.Join;
            // All three entry lists and all logos are filled whatever menuType is passed: the
            // chattool and fair lists have six entries each and differ in the first one, and the
            // adventure list has five, without the privacy entry.
            var menu = Add<MainMenu>(go, "_portrait", portrait, "_menuEntryPrefab", entryPrefab, "_cameraRig", parts.CameraRig,
                "_menuType", menuType, "_privacyNotice", privacyNotice, "_languageButton", languageButton,
                "_languageButtonLabel", languageButton.GetComponentInChildren<TextMeshProUGUI>(),
                "_logo_ChatTool", Resources.Load<Sprite>("logo_chattool"), "_logo_Fair", Resources.Load<Sprite>("logo_fair"),
                "_logo_Adventure", Resources.Load<Sprite>("logo_adventure"),
                "_entryData_ChatTool", new[]
                {
                    Entry(join, StrID.Menu_JoinMeeting, parts.Theme.Green), Entry(MainMenuEntry.EntryType.Designer, StrID.Menu_CharacterDesigner, parts.Theme.Yellow),
                    Entry(MainMenuEntry.EntryType.Settings, StrID.Menu_Settings, parts.Theme.LightGrey), Entry(MainMenuEntry.EntryType.Help, StrID.Menu_Help, parts.Theme.LightGrey),
                    Entry(MainMenuEntry.EntryType.PrivacySettings, StrID.Menu_ImprintAndPrivacy, parts.Theme.LightGrey), Entry(MainMenuEntry.EntryType.Exit, StrID.Menu_Exit, parts.Theme.Red),
                },
                "_entryData_Fair", new[]
                {
                    Entry(MainMenuEntry.EntryType.StartGame, StrID.Menu_JoinFair, parts.Theme.Green), Entry(MainMenuEntry.EntryType.Designer, StrID.Menu_CharacterDesigner, parts.Theme.Yellow),
                    Entry(MainMenuEntry.EntryType.Settings, StrID.Menu_Settings, parts.Theme.LightGrey), Entry(MainMenuEntry.EntryType.Help, StrID.Menu_Help, parts.Theme.LightGrey),
                    Entry(MainMenuEntry.EntryType.PrivacySettings, StrID.Menu_ImprintAndPrivacy, parts.Theme.LightGrey), Entry(MainMenuEntry.EntryType.Exit, StrID.Menu_Exit, parts.Theme.Red),
                },
                "_entryData_Adventure", new[]
                {
                    Entry(MainMenuEntry.EntryType.StartGame, StrID.Menu_StartGame, parts.Theme.Green), Entry(MainMenuEntry.EntryType.Designer, StrID.Menu_CharacterDesigner, parts.Theme.Yellow),
                    Entry(MainMenuEntry.EntryType.Settings, StrID.Menu_Settings, parts.Theme.LightGrey), Entry(MainMenuEntry.EntryType.Help, StrID.Menu_Help, parts.Theme.LightGrey),
                    Entry(MainMenuEntry.EntryType.Exit, StrID.Menu_Exit, parts.Theme.Red),
                });
            // Each button's object name is the field name without the underscore and with a
            // capital first letter, so _fullscreenButton becomes FullscreenButton and
            // _createMeetingButton becomes CreateMeetingButton, which LabelIDs localises.
            foreach (var link in new[] { "_fullscreenButton", "_createMeetingButton", "_button_link_kiss", "_button_link_valrodex", "_button_link_cc" })
                Set(menu, link, SoundButton(parts, char.ToUpper(link.TrimStart('_')[0]) + link.TrimStart('_').Substring(1), go.transform));
            Wire(menu);
            Set(menu, "_menuEntriesTransform", Ui("MenuEntries", go.transform).transform);
            return menu;
        }

        /// <summary>
        /// The notice is built once and handed to MainMenu by the callers.
        /// </summary>
        public static PrivacyNotice PrivacyNotice(Parts parts) => Wire(Ui("PrivacyNotice", parts.Canvas.transform).AddComponent<PrivacyNotice>());

        public static OptionsPanel Options(Parts parts)
        {
            var go = Ui("OptionsPanel", parts.Canvas.transform);
            // The two category toggles share this group, so only one is on at a time, and General
            // starts on.
            var categories = go.AddComponent<ToggleGroup>();
            var general = Ui("CategoryGeneral", go.transform);
            var graphics = Ui("CategoryGraphics", go.transform, false);
            var options = Add<OptionsPanel>(go, "_mixerMusic", parts.MusicMixer, "_mixerSound", parts.SoundMixer,
                "_categoryGeneral", general, "_categoryGraphics", graphics,
                "_toggleCategory_General", Toggle("ToggleCategory_General", go.transform, categories, true),
                "_toggleCategory_Graphics", Toggle("ToggleCategory_Graphics", go.transform, categories),
                "_toggleHalfRes", Toggle("ToggleHalfRes", graphics.transform, null), "_toggleWindowed", Toggle("ToggleWindowed", graphics.transform, null),
                "_resolutionDropdown", Ui("ResolutionDropdown", graphics.transform).AddComponent<TMP_Dropdown>(),
                "_closeOptionsButton", SoundButton(parts, "CloseOptionsButton", go.transform), "_backToMenuButton", SoundButton(parts, "BackToMenuButton", go.transform));
            Wire(options, general.transform);
            return options;
        }

        /// <summary>An information page (help, booths, stands): headline, text, two image slots, links and a close button.</summary>
        public static DynamicInformation_Page InfoPage(Transform parent)
        {
            // The link prefab is a text with hyperlink opening and a TMP_TextEventCheck that is
            // handed to DynamicInformation_Link.
            var linkPrefab = Engine.Prefab("Link", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<TextMeshProUGUI>();
                go.AddComponent<OpenHyperlink>();
                Add<DynamicInformation_Link>(go, "_TMP_TextEventCheck", go.AddComponent<TMP_TextEventCheck>());
            }).GetComponent<DynamicInformation_Link>();
            var go = Ui("InfoPage", parent, false);
            var content = Ui("Content", go.transform);
            // Two image slots whose ImageID equals their index in the array: Image0 has ID 0 and
            // Image1 has ID 1.
            var images = Enumerable.Range(0, 2).Select(i =>
            {
                var image = Ui("Image" + i, content.transform);
                return Add<DynamicInformation_Image>(image, "_image", image.AddComponent<RawImage>(), "_layoutElement", image.AddComponent<LayoutElement>(), "ImageID", i);
            }).ToArray();
            var page = Add<DynamicInformation_Page>(go, "_content", content.transform, "_images", images, "_linkPrefab", linkPrefab,
                "_headline", Label("Headline", content.transform), "_text", Label("Text", content.transform).Also(l => l.gameObject.AddComponent<OpenHyperlink>()).Also(l => l.rectTransform.sizeDelta = new Vector2(800, 600)));
            return Wire(page);
        }

        public static HelpPanel Help(Parts parts)
        {
            var go = Ui("HelpPanel", parts.Canvas.transform);
            // Starts with help.json; the fair build overwrites this field with its own file.
            return Add<HelpPanel>(go, "_infoPage", InfoPage(go.transform), "_helpJsonURL", "help.json");
        }

        public static Popup Popup(Parts parts)
        {
            var go = Ui("Popup", parts.Canvas.transform);
            var buttons = Ui("ButtonArea", go.transform);
            var accept = SoundButton(parts, "AcceptButton", buttons.transform);
            var decline = SoundButton(parts, "DeclineButton", buttons.transform);
            // Both label references are found among the buttons' children; AcceptButton is
            // localised to UILabel_Okay, while DeclineButton has no entry.
            return Wire(Add<Popup>(go, "_buttonArea", buttons, "_acceptButton", accept, "_declineButton", decline,
                "_acceptButtonLabel", accept.GetComponentInChildren<TextMeshProUGUI>(), "_declineButtonLabel", decline.GetComponentInChildren<TextMeshProUGUI>()));
        }

        /// <summary>The darkening and blur backgrounds behind popups and panels, and the letterbox bars inside rooms.</summary>
        public static void Backgrounds(Parts parts)
        {
            // The blur part gets a Canvas of its own, nested under the main canvas.
            var blur = Ui("PopupBackgroundBlur", parts.Canvas.transform).Also(g => g.AddComponent<Canvas>());
            Add<PopupBackgroundBlur>(blur, "_blurBackground", Ui("BlurBackground", blur.transform).Also(g => g.AddComponent<Image>()));
            var darken = Ui("PopupBackgroundDarken", parts.Canvas.transform);
            Add<PopupBackgroundDarken>(darken, "_darkenBackground", Ui("DarkenBackground", darken.transform).Also(g => g.AddComponent<Image>()));
            var letterbox = Ui("LetterboxBars", parts.Canvas.transform);
            var bars = Ui("Bars", letterbox.transform);
            // Both bars use the same letterbox sprite and are passed in the order Top, then
            // Bottom.
            Image Bar(string name) => Ui(name, bars.transform).AddComponent<Image>().Also(i => i.sprite = Resources.Load<Sprite>("letterbox"));
            Add<LetterboxBars>(letterbox, "_bars", bars, "_barImages", new[] { Bar("Top"), Bar("Bottom") });
        }

        /// <summary>The designer: data entry, code and design panels, the designer controls with their part and colour toggles, and a Character.</summary>
        public static CharacterDesigner Designer(Parts parts, MenuType menuType)
        {
            var go = Ui("CharacterDesigner", parts.Canvas.transform);
            // The designer character stands at z 3, turned 180 degrees about y, so its front faces
            // -z.
            var character = Object.Instantiate(parts.CharacterPrefab, new Vector3(0, 0, 3), Quaternion.Euler(0, 180, 0));
            character.name = "DesignerCharacter";

            var dataEntry = Ui("DataEntryPanel", go.transform);
            var voice = dataEntry.AddComponent<ToggleGroup>();
            var high = Toggle("ToggleVoice_High", dataEntry.transform, voice);
            // The voice group keeps one toggle on at a time, and the low voice starts selected.
            var low = Toggle("ToggleVoice_Low", dataEntry.transform, voice, true);
            // Both toggles play the click sound whether they are turned on or off.
            foreach (var toggle in new[] { high, low })
                Add<SimpleAudioToggle>(toggle.gameObject, "ClipOnToggleOn", parts.ClickSound, "ClipOnToggleOff", parts.ClickSound);
            var buttons = Ui("DataEntryButtonsPanel", go.transform).Also(g => g.AddComponent<CanvasGroup>());
            var code = Ui("LookDefinitionPanel", go.transform);
            // The designer controls are built before CharacterDesigner so that they can be passed
            // in and can host the accept design button.
            var controls = DesignerControls(parts, go.transform);

            // The same controls object fills both _designerControls and _designPanel.
            var designer = Add<CharacterDesigner>(go, "_character", character, "_cameraRig", parts.CameraRig,
                "_designerControls", controls, "_designPanel", controls, "_menuType", menuType,
                "_dataEntryPanel", dataEntry, "_dataEntryButtonsPanel", buttons, "_lookDefinitionPanel", code,
                "_toggleVoice_High", high, "_toggleVoice_Low", low, "_inputHint", Label("InputHint", dataEntry.transform).gameObject,
                "_acceptDesignButton", SoundButton(parts, "AcceptDesignButton", controls.transform));
            // The names drop the underscore and capitalise the next letter, so _generateCodeButton
            // becomes GenerateCodeButton, a LabelIDs key; the buttons go in DataEntryButtonsPanel.
            foreach (var name in new[] { "_acceptButton", "_cancelButton", "_designButton", "_randomButton", "_generateCodeButton" })
                Set(designer, name, SoundButton(parts, char.ToUpper(name[1]) + name.Substring(2), buttons.transform));
            Wire(designer, dataEntry.transform);
            // After Wire, these four fields are read back by reflection and moved under
            // LookDefinitionPanel with their local layout kept; each must hold a Component by
            // then, or the cast or the transform access throws.
            foreach (var name in new[] { "_lookDefinitionInputField", "_closeLookDefinitionButton", "_copyToClipboardButton", "_copyToClipboardLabel" })
                ((Component)Field(typeof(CharacterDesigner), name).GetValue(designer)).transform.SetParent(code.transform, false);
            return designer;
        }

        static CharacterDesignerControls DesignerControls(Parts parts, Transform parent)
        {
            var go = Ui("DesignPanel", parent);
            // The head and body tabs built at the end share this group, and the head tab starts
            // on.
            var tabs = go.AddComponent<ToggleGroup>();
            var heads = Ui("TogglePanelHeads", go.transform);
            var bodies = Ui("TogglePanelBodies", go.transform, false);
            ToggleGroup headGroup = heads.AddComponent<ToggleGroup>(), bodyGroup = bodies.AddComponent<ToggleGroup>();
            var categories = new[] { "Hair", "Eyebrows", "Facial", "Nose", "Beard", "Glasses", "Shirt", "Pants", "Shoes", "Skin" };
            // The first six categories, Hair to Glasses, go in the heads panel and the rest, Shirt
            // to Skin, in the bodies panel, each panel with its own group; Hair (i = 0) and Shirt
            // (i = 6) start on, and each toggle's Value is its index, so Shoes is 8.
            for (int i = 0; i < categories.Length; i++)
                Add<AttributeHolderInt>(Toggle("Category" + categories[i], (i < 6 ? heads : bodies).transform, i < 6 ? headGroup : bodyGroup, i == 0 || i == 6).gameObject, "Value", i);

            // Named parts_ because parts is already the parameter.
            var parts_ = Ui("ContentParts", go.transform);
            var partsGroup = parts_.AddComponent<ToggleGroupPublicToggles>();
            // One LookPartToggle per rect that UvRects makes, AMOUNT_OF_HAIRSTYLES + 1 in all,
            // each with its Rect[] fields filled.
            var lookPartToggles = Enumerable.Range(0, CharacterLook.AMOUNT_OF_HAIRSTYLES + 1).Select(i =>
            {
                var toggle = Toggle("Part" + i, parts_.transform, partsGroup);
                return WithUvRects(Wire(toggle.gameObject.AddComponent<LookPartToggle>()));
            }).ToArray();
            var colors = Ui("ContentColors", go.transform);
            var colorGroup = colors.AddComponent<ToggleGroup>();
            // One colour toggle per clothes tone, in a group separate from the part toggles.
            var colorToneToggles = Enumerable.Range(0, CharacterLook.AMOUNT_OF_CLOTHESTONES).Select(i =>
                Wire(Toggle("Color" + i, colors.transform, colorGroup).gameObject.AddComponent<ColorToneToggle>())).ToArray();
            var sliders = Ui("PartsSliderArea", go.transform);
            // The sliders run from 0 to the given maximum in whole steps; for example, body size
            // runs from 0 to MAX_BODY_SIZE.
            Slider Slider(string name, int max) => Ui(name, sliders.transform).AddComponent<Slider>().Also(s => { s.minValue = 0; s.maxValue = max; s.wholeNumbers = true; });

            return Wire(Add<CharacterDesignerControls>(go, "_togglePanelHeads", heads, "_togglePanelBodies", bodies,
                "_toggleCategoryHead", Toggle("ToggleCategoryHead", go.transform, tabs, true), "_toggleCategoryBody", Toggle("ToggleCategoryBody", go.transform, tabs),
                "_partsSliderArea", sliders, "_contentParts", parts_.transform, "_contentColors", colors.transform,
                "_colorsTopRow", Ui("ColorsTopRow", colors.transform).transform, "_colorsBottomRow", Ui("ColorsBottomRow", colors.transform).transform,
                "_toggleGroup_Parts", partsGroup, "_lookPartToggles", lookPartToggles, "_colorToneToggles", colorToneToggles, "_colorTheme", parts.Theme,
                "_sliderBodySize", Slider("SliderBodySize", CharacterLook.MAX_BODY_SIZE), "_sliderBodyWeight", Slider("SliderBodyWeight", CharacterLook.MAX_BODY_WEIGHT)));
        }
    }
}
