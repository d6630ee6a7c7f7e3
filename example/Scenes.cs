// The scenes' content, as the game's scene files would hold it: objects with the game's own components and
// the values set on them in the editor. The Animators get the state tables of their controllers.
using System;
using System.Linq;
using Calretro.Game.Adverts;
using Calretro.Game.ControlPad;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.Options;
using Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions;
using Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected;
using Calretro.Game.Gui.Units;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Languages;
using Calretro.Game.Music;
using Calretro.Game.SaveDatas;
using Calretro.Game.SaveDatas.Achieve;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Gui.Single;
using Calretro.Game.SteamAchievements;
using Calretro.Game.UIDialog;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Level_1 and level_2 are built by the same Level builder, so the two scenes get the same
        /// content. Store and gun/foe levels each get their own builder.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("menu_main", MenuMain);
            Engine.RegisterScene("level_1", Level);
            Engine.RegisterScene("level_2", Level);
            RegisterMultiplayer();
            Engine.RegisterScene(StoreHouseScene, StoreHouse);
            Engine.RegisterScene("level_foes", LevelFoes);
            Engine.RegisterScene("level_guns", LevelGuns);
            RegisterBosses();
        }

        /// <summary>
        /// A null parent leaves the object at the scene root. Otherwise SetParent with false keeps
        /// the default local transform under the parent rather than the world one. Components are
        /// added in the order given, so a RectTransform listed first turns the Transform into a
        /// RectTransform before the UI components go on.
        /// </summary>
        public static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// The Text's object is a RectTransform child of parent. A LangText carrying the id is
        /// added only when languageId is not null.
        /// </summary>
        static Text Label(string name, Transform parent, string text, string languageId = null)
        {
            var t = Obj(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            t.text = text;
            if (languageId != null) t.gameObject.AddComponent<LangText>().id = languageId;
            return t;
        }

        /// <summary>
        /// The caption is a child named "Text" built by Label, with the same optional languageId.
        /// The Button is returned so callers can wire its onClick.
        /// </summary>
        static Button ButtonWith(string name, Transform parent, string text, string languageId = null)
        {
            var b = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            Label("Text", b.transform, text, languageId);
            return b;
        }

        // A sprite asset with a blank 1x1 picture.
        static UnityEngine.Sprite Blank(string name)
        {
            // Uses a new 1x1 texture, the full 1x1 rect, and a pivot at its centre. The name is
            // the only thing that tells these sprites apart.
            var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // An EventTrigger's entry, as set in the Inspector.
        static EventTrigger.Entry On(EventTriggerType id, UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            // The listener is added at runtime to the entry's own callback. Callers put the entry
            // into an EventTrigger's triggers list.
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(call);
            return entry;
        }

        // The persistent managers the first scene holds; each keeps itself across scenes.
        static void Managers()
        {
            // Every manager is made at the root (null parent), each on its own object.
            Obj("Preferency", null, typeof(Preferency));
            Obj("LanguageManager", null, typeof(LanguageManager));
            Obj("ControlPadManager", null, typeof(ControlPadManager));
            Obj("InputControl", null, typeof(InputControl));
            var loader = Obj("FxLoaderView", null, typeof(FxLoaderView));
            // The loader's "show" child is made inactive from the start.
            Obj("show", loader.transform).SetActive(false);
            var music = Obj("MusicManager", null, typeof(MusicManager)).GetComponent<MusicManager>();
            // One unit named "level" with a 1 second fade. Its clip has 44100 samples, one channel
            // at 44100 Hz, so it is one second long, and it is not streamed.
            music.units = new[] { new MusicManager.Unit { name = "level", fadeTime = 1f, type = MusicManager.Type.level,
                music = AudioClip.Create("level", 44100, 1, 44100, false) } };
            MusicUnits(music);
            Obj("MapManager", null, typeof(MapManager));
            Obj("SaveDatasManager", null, typeof(SaveDatasManager));
            Obj("ShopManager", null, typeof(ShopManager));
            Obj("AchieveLocal", null, typeof(AchieveLocal));
            Obj("SteamAchieveManager", null, typeof(SteamAchieveManager));
            // StoreHouseAds picks the AdvertAdmob with Last() over FindObjectsOfType, so it has to
            // run after this line has built that manager.
            Obj("AdvertAdmob", null, typeof(AdvertAdmob)).GetComponent<AdvertAdmob>().isDontShowInterstitial = false;
            StoreHouseAds();
        }

        // Lays the children out top to bottom, as the menu's layout group does.
        static void Column(Transform panel)
        {
            // Child i is put at y = -120 * i and x = 0, replacing any earlier local position; e.g.
            // the fourth child (i = 2 counts from zero, so i = 3) sits at y = -360. Children added
            // after the call are not placed.
            for (int i = 0; i < panel.childCount; i++) panel.GetChild(i).localPosition = new Vector3(0, -120 * i, 0);
        }

        static Menu MenuPanel(string name, Transform canvas)
        {
            // Every menu panel gets the same component set and the same Closed/Open table, driven
            // by the IsOpen parameter.
            var go = Obj(name, canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(Animator), typeof(Menu));
            go.GetComponent<Animator>().SetStateTable("Closed", ("IsOpen", true, "Open"), ("IsOpen", false, "Closed"));
            return go.GetComponent<Menu>();
        }

        // The zone/level picker: a zone's level buttons load their level through the menu's fade.
        static Menu Levels(Transform canvas)
        {
            // Panel children in order are back, left, right and the zone. Column on the panel
            // therefore puts Zone1 at y = -360.
            var menu = MenuPanel("Levels", canvas);
            var panel = Obj("Panel", menu.transform, typeof(RectTransform));
            var picker = panel.AddComponent<StateSelected>();
            ButtonWith("ButtonBack", panel.transform, "Back").onClick.AddListener(picker.OnButtonBack);
            picker.buttonLeft = ButtonWith("ButtonLeft", panel.transform, "<");
            picker.buttonLeft.onClick.AddListener(picker.OnButtonZoneLeft);
            picker.buttonRight = ButtonWith("ButtonRight", panel.transform, ">");
            picker.buttonRight.onClick.AddListener(picker.OnButtonZoneRight);
            var zone = Obj("Zone1", panel.transform, typeof(RectTransform)).AddComponent<Zone>();
            var buttons = Obj("buttons", zone.transform, typeof(RectTransform)).transform;
            LevelDetailInfo previous = null;
            foreach (var level in new[] { "level_1", "level_2" })
            {
                // Names drop the underscore, e.g. "level_1" becomes "level1".
                var button = ButtonWith(level.Replace("_", ""), buttons, level);
                // The foreach variable is fresh in each pass, so each lambda keeps its own level
                // name.
                button.onClick.AddListener(() => zone.OnButtonLevel(level));
                // Only the first level's button starts interactable. Each earlier LevelDetailInfo
                // gets the following button as nextLevel (level_1's detail holds level2's button).
                button.interactable = previous == null;
                var detail = button.gameObject.AddComponent<LevelDetailInfo>();
                detail.levelName = level;
                if (previous != null) previous.nextLevel = button;
                // The completed mark, the gun pair and the prints counter all start inactive.
                Obj("completed", button.transform).SetActive(false);
                var gun = Obj("coll_gun", button.transform);
                gun.SetActive(false);
                Obj("gun_off", gun.transform);
                Obj("gun_on", gun.transform);
                var prints = Obj("coll_prints", button.transform);
                prints.SetActive(false);
                Label("print_count", prints.transform, "");
                previous = detail;
            }
            // Buttons are laid out inside "buttons" first; panel-level layout follows once the
            // zone is listed in the picker.
            Column(buttons);
            picker.zones = new[] { zone };
            Column(panel.transform);
            return menu;
        }

        // A level's "fade_start" Animator reaches "Fade_start" when the level's fade-in has played.
        static void FadeStart()
        {
            var fade = Obj("fade_start", null, typeof(Animator));
            fade.tag = "fade_start";
            fade.GetComponent<Animator>().SetStateTable("fade");
            fade.GetComponent<Animator>().AddTimedTransition("fade", 1f, "Fade_start");
        }

        static void Level()
        {
            FadeStart();

            // The HUD canvas with the dialog box, and the level's opening dialog.
            var hud = Obj("HUD", null, typeof(RectTransform), typeof(Canvas)).transform;
            // The dialog box and its face and text live under the HUD canvas.
            var dialog = Obj("UIDialog", hud, typeof(RectTransform), typeof(UIDialog));
            var box = Obj("dialogbox", dialog.transform, typeof(RectTransform), typeof(Animator));
            box.GetComponent<Animator>().SetStateTable("Dialog_out", ("show", true, "Dialog_wait"), ("show", false, "Dialog_out"));
            Obj("facebox", box.transform, typeof(RectTransform), typeof(Image));
            Label("textbox", box.transform, "");
            // The activator's single dialog uses DialogIDs.empty.
            Obj("DialogStart", null, typeof(UIDialogActivator)).GetComponent<UIDialogActivator>().dialogs =
                new[] { new DialogText { txtID = DialogIDs.empty } };
            // LevelContent receives the same HUD transform.
            LevelContent(hud);
        }

        static void MenuMain()
        {
            // Managers are built first, before any menu object, and StoreHouseAds runs inside this
            // call.
            Managers();
            var canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;
            var menus = Obj("MenuManager", canvas, typeof(RectTransform)).AddComponent<MenuManager>();
            // FADE_IN_menu is a child of MenuManager. Its table has only the off-to-on move on
            // "start".
            var fade = Obj("FADE_IN_menu", menus.transform, typeof(Animator)).GetComponent<Animator>();
            fade.SetStateTable("fade_in_menu_off", ("start", true, "fade_in_menu_on"));
            // The keyboard input mode sits on the EventSystem object and is given the MenuManager
            // built above.
            var input = Obj("EventSystem", null, typeof(EventSystem)).AddComponent<KeyboardInputMode>();
            input.menuManager = menus;

            var main = MenuPanel("MainMenu", canvas);
            var central = main.gameObject.AddComponent<CentralOptions>();
            var start = ButtonWith("ButtonStart", main.transform, "Start", "menu_start");
            var resume = ButtonWith("ButtonContinue", main.transform, "Continue", "menu_continue");
            // Continue starts disabled; its click goes to the ContinueSavePoint added to the same
            // button.
            resume.interactable = false;
            resume.onClick.AddListener(resume.gameObject.AddComponent<ContinueSavePoint>().OnContinue);
            var toOptions = ButtonWith("ButtonOptions", main.transform, "Options", "menu_options");
            // Store passes the store house's registered scene name to the central options.
            ButtonWith("ButtonStore", main.transform, "Store", "menu_store").onClick.AddListener(() => central.OnButtonStoreHouse(StoreHouseScene));
            MultiplayerButtons(main.transform, canvas, central, menus);
            ButtonWith("ButtonExit", main.transform, "Exit", "menu_exit").onClick.AddListener(central.OnButtonExit);
            // Column runs before the title is added, so the title stays out of the column and
            // keeps its own y of 150.
            Column(main.transform);
            // The title above the buttons: a picture for each language the game's texts are in (blank placeholders).
            var title = Obj("Title", main.transform, typeof(RectTransform), typeof(Image));
            title.transform.localPosition = new Vector3(0, 150, 0);
            // Two entries are made, English and Polish, each with a blank sprite named "title_"
            // plus the enum name, e.g. "title_Polish".
            title.AddComponent<LanguageImgUI>().units = new[] { SystemLanguage.English, SystemLanguage.Polish }
                .Select(lang => new LanguageImgUI.LangImg { lang = lang, img = Blank("title_" + lang) }).ToArray();
            var levels = Levels(canvas);
            // Start is wired only once the Levels panel exists, because the lambda hands that
            // panel to OnButtonStartCampain.
            start.onClick.AddListener(() => central.OnButtonStartCampain(levels));
            // The main panel is the current menu, and Start is the first selected object.
            menus.currentMenu = main;
            menus.firstSelected = start.gameObject;

            var options = MenuPanel("Options", canvas);
            var back = ButtonWith("ButtonBack", options.transform, "Back");
            // This creates the panel's Options component. The Controls back button later finds it
            // with GetComponent, so this line must run first.
            back.onClick.AddListener(options.gameObject.AddComponent<Calretro.Game.Gui.MobileGUI.MainMenu.Options.Options>().OnButtonBack);
            // One click runs both listeners: one opens the options panel, the other selects its
            // Back button.
            toOptions.onClick.AddListener(() => central.OnButtonOptions(options));
            toOptions.onClick.AddListener(() => menus.SelectedButton(back.gameObject));
            Label("FullscreenLabel", options.transform, "Fullscreen", "menu_fullscreen");
            var full = ButtonWith("ButtonFullscreen", options.transform, "?");
            full.onClick.AddListener(full.gameObject.AddComponent<UIFullscreen>().ChangeFullScreen);
            // The resolution row: while selected, left/right change it (its navigation is up/down only); submit sets it.
            var res = Obj("Resolution", options.transform, typeof(RectTransform), typeof(Selectable));
            res.GetComponent<Selectable>().navigation = new Navigation { mode = Navigation.Mode.Vertical };
            Label("Text", res.transform, "?");
            Obj("left", res.transform, typeof(RectTransform), typeof(Image));
            Obj("right", res.transform, typeof(RectTransform), typeof(Image));
            var resLabel = res.AddComponent<UIUnitLabelRes>();
            var resSet = res.AddComponent<UIUnitSetRes>();
            // The setter is linked to the same object's resolution label, the one Submit confirms.
            resSet.labelResolution = resLabel;
            var resEvents = res.AddComponent<EventTrigger>().triggers;
            resEvents.Add(On(EventTriggerType.Select, e => resSet.CanChangeResolution()));
            resEvents.Add(On(EventTriggerType.Deselect, e => resSet.StopChane()));
            resEvents.Add(On(EventTriggerType.Submit, e => resLabel.ConfirmSelected()));
            var music = Obj("MusicVolume", options.transform, typeof(RectTransform), typeof(Slider), typeof(UIMusic));
            // The slider's value v is ignored; UIMusic is looked up on each change and asked to
            // update. The sound slider and the touch-pad toggle work the same way.
            music.GetComponent<Slider>().onValueChanged.AddListener(v => music.GetComponent<UIMusic>().OnChangeVolume());
            var sound = Obj("SoundVolume", options.transform, typeof(RectTransform), typeof(Slider), typeof(UISound));
            sound.GetComponent<Slider>().onValueChanged.AddListener(v => sound.GetComponent<UISound>().OnChangeVolume());
            var vsync = ButtonWith("ButtonVSync", options.transform, "?");
            vsync.onClick.AddListener(vsync.gameObject.AddComponent<UIVSync>().ChangeVSync);
            var pad = Obj("AlwaysShowTouchPad", options.transform, typeof(RectTransform), typeof(Toggle), typeof(UIVControlAlwayCheck));
            pad.GetComponent<Toggle>().onValueChanged.AddListener(v => pad.GetComponent<UIVControlAlwayCheck>().OnChangeVisible());
            var toControls = ButtonWith("ButtonControls", options.transform, "Controls", "menu_controls");
            Column(options.transform);

            // The key remap screen: a canvas for each keyboard profile and one for the pad.
            var controls = MenuPanel("Controls", canvas);
            var controlsBack = ButtonWith("ButtonBack", controls.transform, "Back");
            // Back on the Controls screen calls the options panel's OnButtonBack rather than a
            // handler of its own.
            controlsBack.onClick.AddListener(options.GetComponent<Calretro.Game.Gui.MobileGUI.MainMenu.Options.Options>().OnButtonBack);
            toControls.onClick.AddListener(() => central.OnButtonOptions(controls));
            toControls.onClick.AddListener(() => menus.SelectedButton(controlsBack.gameObject));
            // There are four keyboard profiles with seven fields each, and a Joy profile with only
            // shoot, jump and throw.
            foreach (var profile in new[] { "Key1", "Key2", "Key3", "Key4", "Joy" })
            {
                var fields = Obj(profile, controls.transform, typeof(RectTransform)).transform;
                bool joy = profile == "Joy";
                var names = joy ? new[] { "Input_SHOOT", "Input_JUMP", "Input_THROW" }
                    : new[] { "Input_UP", "Input_DOWN", "Input_LEFT", "Input_RIGHT", "Input_SHOOT", "Input_JUMP", "Input_THROW" };
                for (int i = 0; i < names.Length; i++)
                {
                    var field = ButtonWith(names[i], fields, "?").gameObject;
                    field.AddComponent(joy ? typeof(UIManagerInputJoy) : typeof(UIManagerInputKey));
                    // Fields run left to right at 150 * i. Input_THROW is at x = 900 in a keyboard
                    // profile and at x = 300 in Joy.
                    field.transform.localPosition = new Vector3(150 * i, 0, 0);
                }
            }
            // UIManagerInput is added last, after every profile and field exists. For an active
            // object, Unity runs Awake as soon as the component is added.
            controls.gameObject.AddComponent<UIManagerInput>();
            // The column places Back at 0 and the five profiles from y = -120 down to y = -600. It
            // leaves the fields' x positions inside each profile as they are.
            Column(controls.transform);
        }
    }
}
