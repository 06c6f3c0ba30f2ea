// The start: does the engine's part and no more. It builds the three scenes in code as Unity's scene load would,
// runs the frames in real time, and takes typed lines as the user's hands and eyes.
// Usage: Example [MONGO_URL]; then type lines: type NAME TEXT | click NAME | show | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DrabeLix.Scripts.ToolMenu;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WeldeRen.DrabeLix.AuthMenu;
using WeldeRen.MongoDB;
using WeldeRen.Scripts.Image;
using WeldeRen.Scripts.Logos;
using WeldeRen.Scripts.Music;
using WeldeRen.Scripts.Scene;

namespace Example
{
    public static class App
    {
        public static void Main(string[] args)
        {
            // With no argument, the Mongo settings point at a server on the local default port
            // 27017.
            Register(args.Length > 0 ? args[0] : "mongodb://127.0.0.1:27017");
            // This only marks build index 0, the first registered scene, as pending; the Engine
            // builds it at the end of the first Step, so Register has to run before that.
            SceneManager.LoadScene(0);
            var lines = new ConcurrentQueue<string>();
            // Console.ReadLine blocks, so input is read on its own thread and handed to the frame
            // loop through the concurrent queue; as a background thread it does not keep the
            // process alive once Main returns.
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                    lines.Enqueue(line);
                // End of input, such as a closed pipe, ends the app the way a typed quit does.
                lines.Enqueue("quit");
            }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            // Each pass runs all queued lines, then one frame, then sleeps about 15 ms.
            for (var last = 0f;; Thread.Sleep(15))
            {
                while (lines.TryDequeue(out var line))
                {
                    if (line.Trim() == "quit")
                        return;
                    // Commands run between frames, never inside a Step, so the next Step's Start
                    // and Update calls see what they changed.
                    Console.Write(Command(line));
                }
                // The step is the real time since the last frame, so a slow frame or sleep jitter
                // gives a larger deltaTime; the first step covers the time since the stopwatch
                // started.
                var now = (float)clock.Elapsed.TotalSeconds;
                Engine.Step(now - last);
                last = now;
            }
        }

        public static void Register(string mongoUrl)
        {
            // Registration order sets the build indexes: Splash 0, Link 1, ToolMenu 2. The lambda
            // keeps mongoUrl, so each load of scene 0 builds its settings from it.
            Engine.AddScene("Splash", () => Splash(mongoUrl));
            Engine.AddScene("Link", Link);
            Engine.AddScene("ToolMenu", Tools);
        }

        // Scene 0: the logo, and the persistent MongoController, CustomScene and PulseMusicPlayer.
        static void Splash(string mongoUrl)
        {
            // Set writes a field by name through reflection, private ones included, and returns
            // its target, so the calls chain the way the Inspector's values would be applied at
            // scene load.
            var settings = ScriptableObject.CreateInstance<MongoSettings>().Set("url", mongoUrl).Set("password", "").Set("databaseName", "");
            Add<MongoController>("MongoController").Set("mongoSettings", settings);
            Add<CustomScene>("CustomScene");
            var music = new GameObject("PulseMusicPlayer");
            // The player gets two separate AudioSources on the same object, one as audioEffect and
            // one as audioMusic.
            music.AddComponent<PulseMusicPlayer>().Set("audioEffect", music.AddComponent<AudioSource>()).Set("audioMusic", music.AddComponent<AudioSource>());
            var logoFinished = new UnityEvent();
            // CustomScene.Instance is read when the event fires, after the logo finishes, not
            // while this scene is built.
            logoFinished.AddListener(() => CustomScene.Instance.LoadLevel(1));
            var logo = Add<WeldeRenLogo>("Logo");
            logo.Set("logoFinished", logoFinished).Set("pulseClip", Clip("LogoClip")).Set("logo", logo.transform).Set("transformSpeed", 4f).Set("cancelDistance", .05f);
        }

        // Scene 1: the link form.
        static void Link()
        {
            var auth = Add<AuthMenuController>("AuthMenu");
            // Each field is a child of the auth object, and selecting it calls ClickInputField;
            // the auth controller's fields get the CustomInputField wrapper, whose inputText
            // points at the TMP_InputField.
            CustomInputField Field(string name)
            {
                var field = Add<TMP_InputField>(name, auth.transform);
                field.onSelect.AddListener(_ => auth.ClickInputField());
                var custom = field.gameObject.AddComponent<CustomInputField>();
                custom.inputText = field;
                return custom;
            }
            auth.Set("inputFieldClip", Clip("InputClip")).Set("buttonClickError", Clip("ErrorClip")).Set("buttonClickSuccess", Clip("SuccessClip"))
                .Set("playerUUID", Field("PlayerID")).Set("servername", Field("ServerName")).Set("linkCode", Field("LinkCode")).Set("sceneNumber", 2);
            Button("Link", auth.transform, auth.LinkButton);
        }

        // Scene 2: the tool menu with its panels, the player controls, the command sender and the image download.
        static void Tools()
        {
            var menu = Add<ToolMenu>("ToolMenu");
            GameObject Panel(string name) => new GameObject(name).Parent(menu.transform);
            GameObject playerList = Panel("PlayerList"), controls = Panel("ControlButtons"), messages = Panel("MessageHistory"),
                actions = Panel("ActionHistory"), commands = Panel("CommandHistory"), reports = Panel("ReportHistory");
            // Engine.Prefab puts the object outside every scene, so Engine.Objects, and with it
            // Find and show, never list it.
            var tab = Engine.Prefab("PlayerTab");
            tab.AddComponent<DrabeLix.Scripts.PlayerTab.PlayerTab>().Set("buttonManagerBasic", tab.AddComponent<ButtonManagerBasic>()).Set("profileImage", tab.AddComponent<Image>());
            menu.Set("playerList", playerList).Set("controlButtons", controls).Set("messageHistory", messages).Set("actionHistory", actions)
                .Set("commandHistory", commands).Set("reportHistory", reports).Set("playerTabPrefab", tab)
                .Set("onlinePlayersText", Add<TextMeshProUGUI>("OnlinePlayersText", playerList.transform)).Set("onlinePlayers", new GameObject("OnlinePlayers").Parent(playerList.transform).transform)
                .Set("offlinePlayersText", Add<TextMeshProUGUI>("OfflinePlayersText", playerList.transform)).Set("offlinePlayers", new GameObject("OfflinePlayers").Parent(playerList.transform).transform)
                .Set("liveReportsText", Add<TextMeshProUGUI>("LiveReportsText", reports.transform)).Set("liveReports", new GameObject("LiveReports").Parent(reports.transform).transform);

            var playerControls = Add<PlayerControls>("PlayerControls");
            // Each history prefab gets its item component plus one named TextMeshProUGUI child per
            // field, built by Prefab<T>.
            playerControls.Set("playerName", Add<TextMeshProUGUI>("PlayerName", controls.transform))
                .Set("messageHistoryPrefab", Prefab<PlayerMessage>("PlayerMessage", "messageDate", "messageTrail", "messageType", "messageContent"))
                .Set("messageHistorySpawn", new GameObject("MessageList").Parent(messages.transform).transform)
                .Set("actionHistoryPrefab", Prefab<PlayerActionPrefab>("PlayerAction", "actionDate", "actionType", "actionLoc", "actionData"))
                .Set("actionHistorySpawn", new GameObject("ActionList").Parent(actions.transform).transform)
                .Set("commandHistoryPrefab", Prefab<CommandHistory>("CommandHistory", "commandDate", "ranCommand"))
                .Set("commandHistorySpawn", new GameObject("CommandList").Parent(commands.transform).transform);
            Button("Messages", controls.transform, playerControls.MessageHistory);
            Button("Actions", controls.transform, playerControls.ActionHistory);
            Button("Commands", controls.transform, playerControls.CommandHistory);
            Button("Reports", controls.transform, playerControls.ReportHistory);

            var sender = Add<CommanderSender>("CommanderSender");
            var commandField = Add<TMP_InputField>("CommandField", controls.transform);
            // The lambda reads commandField.text when Send is clicked, so text put into
            // CommandField with type is what BuildCommand receives.
            Button("Send", controls.transform, () => sender.BuildCommand(commandField.text));
            // Back and Disconnect have no parent, so they are scene roots outside the control
            // panel.
            Button("Back", null, menu.ToggleControlButtons);
            Button("Disconnect", null, menu.Disconnect);

            var blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
            Add<ImageDownload>("ImageDownload").Set("defaultImage", blank);
        }

        /// <summary>
        /// With worldPositionStays false, the local values are kept as they are; a null parent
        /// leaves the object a root. Returning the object lets creation, parenting and AddComponent
        /// chain.
        /// </summary>
        static GameObject Parent(this GameObject gameObject, Transform parent)
        {
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        /// <summary>
        /// Each helper-made component sits on its own new GameObject carrying the given name, and
        /// that is the name click and type match.
        /// </summary>
        static T Add<T>(string name, Transform parent = null) where T : Component => new GameObject(name).Parent(parent).AddComponent<T>();

        static void Button(string name, Transform parent, UnityAction click) => Add<Button>(name, parent).onClick.AddListener(click);

        // Placeholder art: a PulseClip with a blank AudioClip.
        static PulseClip Clip(string name) => ScriptableObject.CreateInstance<PulseClip>().Set("audioClip", new AudioClip { name = name });

        /// <summary>
        /// For each name in texts, the prefab gets a child TextMeshProUGUI of that name, stored in
        /// T's field of the same name; PlayerMessage, for example, gets messageDate, messageTrail,
        /// messageType and messageContent.
        /// </summary>
        static GameObject Prefab<T>(string name, params string[] texts) where T : Component
        {
            var prefab = Engine.Prefab(name);
            var item = prefab.AddComponent<T>();
            foreach (var text in texts)
                item.Set(text, Add<TextMeshProUGUI>(text, prefab.transform));
            return prefab;
        }

        // One typed line: type NAME TEXT, click NAME (object name or shown text), show.
        public static string Command(string line)
        {
            // The line splits into at most three parts, so type keeps the spaces in its text:
            // "type LinkCode ab cd" gives type, LinkCode and "ab cd".
            var words = line.Trim().Split(' ', 3);
            // For click, the target is everything after "click ", so a shown text with spaces can
            // be clicked whole; for other commands it is the second word, and a one-word line has
            // no target.
            var target = words.Length > 1 ? Find(words[0] == "click" ? line.Trim()[6..] : words[1]) : null;
            switch (words[0])
            {
                // The field is first selected, as a user's focus would do, which on the link form
                // calls ClickInputField; then its text is replaced, or emptied when no text
                // follows the name.
                case "type" when target?.GetComponent<TMP_InputField>() is { } field:
                    field.onSelect.Invoke(field.text);
                    field.text = words.Length > 2 ? words[2] : "";
                    return "";
                // A Button is tried before an input field, so an object with both is clicked as a
                // button.
                case "click" when target?.GetComponent<Button>() is { } button:
                    button.onClick.Invoke();
                    return "";
                // Clicking an input field only selects it and leaves its text alone.
                case "click" when target?.GetComponent<TMP_InputField>() is { } field:
                    field.onSelect.Invoke(field.text);
                    return "";
                case "show":
                    var shown = new StringBuilder();
                    // The walk starts only at roots and Show descends from each, so every object
                    // is printed once, under its parent.
                    foreach (var root in Engine.Objects.Where(g => g.transform.parent == null))
                        Show(root.transform, 0, shown);
                    return shown.ToString();
                default:
                    // Unknown commands, and a type or click whose target is missing, inactive or
                    // of the wrong kind, come back with a question mark.
                    return "? " + line + "\n";
            }
        }

        /// <summary>
        /// Only objects active in the hierarchy match, so controls under a hidden panel can't be
        /// typed into or clicked; when several match, the first that Engine.Objects lists wins.
        /// </summary>
        static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && (g.name == name || Shown(g) == name));

        /// <summary>
        /// A button label comes first, then a TextMeshProUGUI text, then an input field's text; an
        /// object with none of these gives null and can only be found by its name.
        /// </summary>
        static string Shown(GameObject g) =>
            g.GetComponent<ButtonManagerBasic>()?.buttonText ?? g.GetComponent<TextMeshProUGUI>()?.text ?? g.GetComponent<TMP_InputField>()?.text;

        static void Show(Transform transform, int depth, StringBuilder shown)
        {
            // An inactive object is skipped together with its whole subtree, which matches what
            // Find can reach.
            if (!transform.gameObject.activeSelf)
                return;
            var text = Shown(transform.gameObject);
            // Two spaces of indent per level, then the name and, if the object shows text, ":
            // text"; a LinkCode field holding ab at depth 1 prints "  LinkCode: ab".
            shown.Append(' ', depth * 2).Append(transform.gameObject.name).AppendLine(text == null ? "" : ": " + text);
            for (var i = 0; i < transform.childCount; i++)
                Show(transform.GetChild(i), depth + 1, shown);
        }
    }
}
