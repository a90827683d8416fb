// The host: it plays Unity's part for FlipChart's scripts. It builds the objects that the scenes held, wired as
// the scenes wire them, runs the engine's frames and turns each command into the user's input. Art is blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.LowLevel;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UI.Extensions;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps the objects that commands reach by name. The constructor builds what every scene shares,
/// and Load adds one scene on top of it. Run then turns each text command into a field write, a
/// click, a drag or engine frames run through PlayerLoop.RunFrame.
/// </summary>
public class Host
{
    // The objects a user can click, type into or slide, by name.
    readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Parent of the templates that later code finds by name, such as "ListElement" in
    /// LoadParticipant and "Confidence Slider", or copies with Instantiate. It is made with Root
    /// and never activated here, so its children stay inactive in the hierarchy.
    /// </summary>
    readonly Transform resources;
    /// <summary>
    /// Kept so LoadModerator and LoadTester can change the player template and hand the manager to
    /// their controllers.
    /// </summary>
    readonly NewNetworkManager network;
    /// <summary>
    /// Set only by LoadUploader; an "upload" command before "load uploader" throws
    /// NullReferenceException, which Run reports as "failed: ...".
    /// </summary>
    QuestionUploader uploader;

    // What every scene holds: the network manager with its HUD, the audio source and the prefabs and assets.
    public Host()
    {
        resources = Root("Resources").transform;

        // The list tile template: each ListElement field points at one of its own children, and
        // LoadParticipant gives this component to both list controllers as their
        // listElementPrefab.
        var tile = Make("ListElement", resources);
        var element = tile.AddComponent<ListElement>();
        element.frontLabel = Text("Front Label", tile.transform);
        element.backLabel = Text("Back Label", tile.transform);
        element.frontRank = Text("Front Rank", tile.transform);
        element.backRank = Text("Back Rank", tile.transform);
        element.effectLabel = Text("Effect Label", tile.transform);
        element.arrowReadout = Text("Arrow Readout", tile.transform);
        element.arrowParent = (RectTransform)Make("Arrows", tile.transform).transform;
        element.flipAnimations = tile.AddComponent<Animation>();
        element.flipSound = new AudioClip();
        tile.AddComponent<Image>();
        tile.AddComponent<ReorderableListElement>();

        // Each spawnable template carries a NetworkIdentity, because NetworkServer.Spawn stores
        // the identity it finds, and an owned spawn writes connectionToClient on it; without one,
        // connecting a local client would throw.
        var player = Make("Player", resources);
        player.AddComponent<Mirror.NetworkIdentity>();
        player.AddComponent<Player>();
        player.AddComponent<Messager>();
        var database = Make("DatabaseAccessor", resources);
        database.AddComponent<Mirror.NetworkIdentity>();
        database.AddComponent<DatabaseAccessor>();
        var gameState = Make("GameStateInterface", resources);
        gameState.AddComponent<Mirror.NetworkIdentity>();
        gameState.AddComponent<GameStateInterface>();
        foreach (var asset in new[] { "Arrow", "Tick", "Move Icon", "Progress Point", "Confidence Slider" })
            Make(asset, resources).AddComponent<Image>();
        // The slider template also gets the Knob that DragKnob later looks up by type.
        resources.Find("Confidence Slider").gameObject.AddComponent<Knob>();

        // The prefabs are assigned before the manager is activated. Start, which reads
        // NetworkSettings.Instance, runs only on a later frame, and by then the settings object
        // below is active too.
        var manager = Root("New NetworkManager");
        network = manager.AddComponent<NewNetworkManager>();
        network.playerPrefab = player;
        network.databaseAccessorPrefab = database;
        network.gameStateInterfacePrefab = gameState;
        manager.AddComponent<NetworkHUD>();
        manager.SetActive(true);
        // The same source goes to the mute button and is found again by name in Show.
        var audioSource = Root("Audio Source").AddComponent<AudioSource>();
        audioSource.gameObject.SetActive(true);

        var settings = Root("Network Settings");
        settings.AddComponent<NetworkSettings>().context = NetworkContext.Local;
        settings.SetActive(true);
        var status = Root("Connection Status");
        status.AddComponent<ConnectionStatusController>().secondsBetweenConnectionAttempts = 5;
        status.AddComponent<Animation>();
        Text("Status Text", status.transform);
        status.SetActive(true);
        var connectingBar = Root("Connecting Bar");
        connectingBar.AddComponent<ConnectingBarController>();
        Text("Connecting Text", connectingBar.transform, "Connecting to the server...");
        connectingBar.SetActive(true);
        var muteButton = Root("Mute Button");
        var mute = muteButton.AddComponent<MuteButton>();
        mute.text = Text("Sound", muteButton.transform, "Sound");
        mute.bell = Make("Bell", muteButton.transform).AddComponent<Image>();
        mute.cross = Make("Cross", muteButton.transform).AddComponent<Image>();
        mute.audioSource = audioSource;
        mute.mutedColor = new Color(0.5f, 0.5f, 0.5f);
        // Registered by hand because it is not made through Button; Click finds no Button
        // component on it and falls back to its IPointerClickHandler.
        named["Mute Button"] = muteButton;
        muteButton.SetActive(true);
    }

    /// <summary>
    /// Splits on spaces, dropping empty entries, and the first word picks the command. For "drag
    /// Front Label 3", words is [drag, Front, Label, 3], so rest is "Front Label 3", allButLast is
    /// "Front Label" and last is "3". Any exception is logged and returned as "failed: " plus its
    /// message.
    /// </summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        string rest = string.Join(" ", words.Skip(1));
        // With one word, Take(-1) yields nothing, so allButLast is "" instead of throwing.
        string allButLast = string.Join(" ", words.Skip(1).Take(words.Length - 2));
        string last = words.Last();
        try
        {
            switch (words[0])
            {
                // A missing scene name throws IndexOutOfRangeException, which the catch reports.
                // Every scene except the uploader ignores the file part, so "load participant"
                // passes "".
                case "load": return Load(words[1], string.Join(" ", words.Skip(2)));
                // Runs one frame after setting the flag, so the uploader gets a frame to act on it
                // before the command returns.
                case "upload": uploader.uploadNextFrame = true; PlayerLoop.RunFrame(); return "";
                case "hud": return Hud(rest);
                case "address": return TypeAddress(rest);
                // The "Name Field" entry exists only after "load participant"; before that the
                // lookup throws KeyNotFoundException.
                case "type": named["Name Field"].GetComponent<TMP_InputField>().text = rest; return "";
                case "click": return Click(rest);
                case "drag": return DragTile(allButLast, int.Parse(last));
                // For example, "slide Top Slider 0.7" sets 0.7 on the registered "Top Slider". The
                // setter raises onValueChanged only when the value actually changes.
                case "slide": named[allButLast].GetComponent<Slider>().value = float.Parse(last); return "";
                // "knob 2 0.4" drags the second knob to the position of scaled rank 0.4.
                case "knob": return DragKnob(int.Parse(words[1]), float.Parse(last));
                // int.Parse(rest) is evaluated on each pass; "frames 0" runs no frame, and a
                // non-number fails on the first check.
                case "frames": for (int i = 0; i < int.Parse(rest); i++) PlayerLoop.RunFrame(); return "";
                case "show": return Show();
                default: return "unknown command: " + words[0];
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return "failed: " + e.Message;
        }
    }

    string Load(string scene, string file)
    {
        switch (scene)
        {
            case "uploader": LoadUploader(file); return "";
            case "participant": LoadParticipant(); return "";
            case "moderator": LoadModerator(); return "";
            case "tester": LoadTester(); return "";
            default: return "unknown scene: " + scene;
        }
    }

    /// <summary>
    /// Builds its own DatabaseAccessor outside the network manager and reads the question set from
    /// a JSON file. The path is resolved by File.ReadAllText against the working directory.
    /// </summary>
    void LoadUploader(string file)
    {
        var database = Root("DatabaseAccessor");
        database.AddComponent<Mirror.NetworkIdentity>();
        var root = Root("Question Uploader");
        uploader = root.AddComponent<QuestionUploader>();
        uploader.database = database.AddComponent<DatabaseAccessor>();
        uploader.questionSet = JsonConvert.DeserializeObject<SessionSettings>(File.ReadAllText(file));
        // Activated last, so QuestionUploader wakes with its database and question set already
        // assigned.
        root.SetActive(true);
    }

    /// <summary>
    /// Builds the profile canvas and the question screen. The question screen stays inactive as a
    /// Root until SubmitUsername activates the controller's object, so its children wake only after
    /// a name is submitted.
    /// </summary>
    void LoadParticipant()
    {
        var profile = Root("Profile Canvas");
        var questionScreen = Root("QuestionScreen");
        var flipChart = questionScreen.AddComponent<FlipChartController>();
        questionScreen.AddComponent<Animator>();
        var profileScreen = profile.AddComponent<ProfileScreenController>();
        profileScreen.flipChart = flipChart;
        profileScreen.usernameField = Make("Name Field", profile.transform).AddComponent<TMP_InputField>();
        named["Name Field"] = profileScreen.usernameField.gameObject;
        // SubmitUsername reads NetworkClient.localPlayer, so a client must be connected first,
        // through the HUD. Otherwise the click throws and Run reports the failure.
        var submit = Button("Submit", profile.transform, profileScreen.SubmitUsername);
        var begin = Button("Begin", profile.transform, () => flipChart.LoadQuestion(0));
        begin.interactable = false;

        var q = questionScreen.transform;
        var roundCounter = Make("Round Counter", q).AddComponent<RoundCounterController>();
        roundCounter.frontText = Text("Round Front", roundCounter.transform);
        roundCounter.backText = Text("Round Back", roundCounter.transform);
        var instructions = Make("Instructions", q).AddComponent<InstructionController>();
        instructions.topInstructionText = Text("Instruction Text", instructions.transform);

        var scrollView = Make("Scroll View", q);
        scrollView.AddComponent<ScrollRect>();
        var reorderableList = scrollView.AddComponent<ReorderableList>();
        var list = Make("FlipChart Scroll View", scrollView.transform).AddComponent<ListController>();
        list.listElementPrefab = resources.Find("ListElement").GetComponent<ListElement>();
        // Each dropped tile calls list.LogMoveNextFrame.
        reorderableList.OnElementDropped.AddListener(list.LogMoveNextFrame);
        var counter = Make("Move Counter", q).AddComponent<CounterController>();
        Text("Moves Remaining", counter.transform);
        counter.tickParent = Make("Ticks", counter.transform);
        list.counter = counter;
        var timer = Make("Timer", Make("Timer Panel", q).transform).AddComponent<TimerController>();
        timer.timerText = timer.gameObject.AddComponent<TMP_Text>();

        flipChart.questionFrontText = Text("Question Front Text", q);
        flipChart.questionBackText = Text("Question Back Text", q);
        // Starts inactive because its Update dereferences the game state, which only
        // WaitScreenController.SetActive assigns.
        var waitScreen = Make("Wait Screen", q, false).AddComponent<WaitScreenController>();
        waitScreen.waitText = waitScreen.gameObject.AddComponent<TMP_Text>();
        var buttons = Make("Buttons", q).AddComponent<ButtonController>();
        buttons.undoButton = Button("Undo", buttons.transform, list.Undo);
        buttons.submitRankingButton = Button("Submit Ranking", buttons.transform, flipChart.SubmitRanking);
        buttons.showAnimationButton = Button("Show Animation", buttons.transform, flipChart.ShowExampleReorder);
        buttons.getStartedButton = Button("Get Started", buttons.transform, flipChart.GetStartedOnNewRound);
        buttons.seeGroupButton = Button("See Group", buttons.transform, flipChart.ShowGroupRanking);
        buttons.beginButton = begin;
        buttons.submitButton = submit;
        list.undoButton = buttons.undoButton;
        instructions.buttonController = buttons;
        instructions.flipChartScrollView = (RectTransform)scrollView.transform;

        var progressBar = Make("Progress Bar", q).AddComponent<ProgressBarController>();
        progressBar.completedProgress = (RectTransform)Make("Completed", progressBar.transform).transform;
        progressBar.completedProgress.gameObject.AddComponent<Image>();
        progressBar.progressLine = (RectTransform)Make("Line", progressBar.transform).transform;
        progressBar.progressLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 600);
        progressBar.finalProgressPoint = Make("Final Point", progressBar.transform).AddComponent<Image>();

        var followUp = Make("Follow Up Screen", q, false).AddComponent<FollowUpScreenController>();
        followUp.questionContainer = (RectTransform)Make("Question Container", followUp.transform).transform;
        // Registers "Top Slider" and "Bottom Slider" in named for the slide command.
        followUp.topQuestion = FollowUpQuestion("Top Question", followUp.questionContainer);
        followUp.botQuestion = FollowUpQuestion("Bottom Question", followUp.questionContainer);
        followUp.scaledRanking = Make("Scaled Ranking", followUp.questionContainer, false).AddComponent<ScaledRankingController>();
        followUp.scaledRanking.minRankingDifference = 0.05f;
        var scaledList = Make("Scaled List", followUp.scaledRanking.transform).AddComponent<ReorderableList>();
        // Shares the tile template with the main list, so Show prints the tiles of both lists.
        Make("Scaled List Content", scaledList.transform).AddComponent<ListController>().listElementPrefab = list.listElementPrefab;
        followUp.scaledRanking.slideArea = (RectTransform)Make("Slide Area", followUp.scaledRanking.transform).transform;
        followUp.scaledRanking.slideArea.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 500);
        followUp.scaledRanking.sliderParent = Make("Slider Parent", followUp.scaledRanking.transform).transform;
        followUp.flipchartView = (RectTransform)scrollView.transform;
        followUp.reorderableList = reorderableList;
        Button("Submit Confidence", followUp.transform, flipChart.SubmitConfidencePage);

        var endPanel = Root("End Panel");
        Text("End Text", endPanel.transform, "The session is over. Thank you for taking part!");

        // One round of 3 flips over 5 objects, with the order the example should reach given just
        // below.
        flipChart.exampleQuestion = new QuestionSettings
        {
            text = "Rank these animals by weight, heaviest first",
            flipsPerRound = new List<int> { 3 },
            objects = new List<string> { "Cat", "Elephant", "Mouse", "Horse", "Dog" },
        };
        flipChart.exampleQuestionDesiredOrder = new List<string> { "Elephant", "Horse", "Dog", "Cat", "Mouse" };
        flipChart.listController = list;
        flipChart.arrowCounter = counter;
        flipChart.timer = timer;
        flipChart.endPanel = endPanel;
        flipChart.waitScreen = waitScreen;
        flipChart.scrollViewTransform = scrollView.transform;
        flipChart.buttonController = buttons;
        flipChart.newRoundScreen = Make("New Round Screen", q).AddComponent<NewRoundScreenController>();
        flipChart.groupCursor = Make("Group Cursor", q).AddComponent<GroupCursorController>();
        flipChart.disableUIScreen = Make("Disable UI", q);
        flipChart.followUpScreen = followUp;
        flipChart.flipSound = new AudioClip();
        flipChart.glassPane = Make("Glass Pane", q).AddComponent<GlassPaneController>();
        flipChart.progressBar = progressBar;
        // Activated last, once everything it and its buttons refer to is wired.
        profile.SetActive(true);
    }

    // The moderator's and the tester's players take no rankings.
    void LoadModerator()
    {
        // Set on the template, so only players instantiated afterwards copy it. It has to happen
        // before a server or client starts, because players already spawned keep their old value.
        network.playerPrefab.GetComponent<Player>().inactive = true;
        var detail = Make("Question Detail", resources);
        detail.AddComponent<QuestionDetailViewController>();
        Text("Question Text", detail.transform);
        var details = Make("Details", detail.transform).transform;
        // Each field gets its own child named "Value" for its text.
        foreach (var field in new[] { "Question ID", "Round ID", "Page", "Responses" })
            Text("Value", Make(field, details).transform);

        var root = Root("Moderator");
        var moderator = root.AddComponent<ModeratorController>();
        moderator.network = network;
        moderator.questionDetailViewPrefab = detail;
        moderator.listContentParent = Make("List Content", root.transform).transform;
        moderator.subheader = Text("Subheader", root.transform);
        root.SetActive(true);
    }

    void LoadTester()
    {
        network.playerPrefab.GetComponent<Player>().inactive = true;
        var root = Root("Aggregation Tester");
        var tester = root.AddComponent<AggregationTester>();
        tester.numUsers = 10;
        tester.n = network;
        root.AddComponent<GameSpeedController>();
        root.SetActive(true);
    }

    FollowUpQuestionController FollowUpQuestion(string name, Transform parent)
    {
        var question = Make(name, parent, false).AddComponent<FollowUpQuestionController>();
        // Names the slider after the first word: "Top Question" gives "Top Slider" and "Bottom
        // Question" gives "Bottom Slider". The slider object itself is active while its question
        // starts inactive.
        var slider = Make(name.Split(' ')[0] + " Slider", question.transform).AddComponent<Slider>();
        slider.onValueChanged.AddListener(question.SetReadout);
        named[slider.name] = slider.gameObject;
        Text("Title", question.transform);
        Text("Readout", question.transform);
        return question;
    }

    /// <summary>
    /// Sets the label to be clicked and runs one frame. The command succeeds only if that frame
    /// drew a button recorded as "[label]" in GUILayout.drawn.
    /// </summary>
    string Hud(string label)
    {
        GUILayout.clicked = label;
        PlayerLoop.RunFrame();
        return GUILayout.drawn.Contains("[" + label + "]") ? "" : "no HUD button: " + label;
    }

    // Types into the HUD's address field, which shows while no client or server runs.
    string TypeAddress(string address)
    {
        GUILayout.typed = address;
        PlayerLoop.RunFrame();
        // The drawn field consumes the typed text and clears it to null, so a value still set
        // after the frame means no field was drawn.
        bool shown = GUILayout.typed == null;
        // Cleared either way, so the text is not typed into a field that appears on a later frame.
        GUILayout.typed = null;
        return shown ? "" : "the address field is not shown";
    }

    string Click(string name)
    {
        if (!named.TryGetValue(name, out var target))
            return "nothing to click named " + name;
        var button = target.GetComponent<Button>();
        if (button == null)
            target.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData());
        else if (!button.interactable)
            return name + " is not interactable";
        else
            button.onClick.Invoke();
        return "";
    }

    // A pointer drag of the tile to the slot of that rank in the list shown.
    string DragTile(string item, int rank)
    {
        // Matches the first active tile whose object name equals the item text.
        var tile = Object.FindObjectsOfType<ListElement>().FirstOrDefault(o => o.name == item);
        if (tile == null)
            return "no tile " + item;
        Vector3 content = tile.transform.parent.position;
        // Rank 1 is the list content's own height, and each further rank is one SlotHeight lower.
        // For rank 3 the target is two slot heights below the content.
        Drag(tile.gameObject, new Vector2(content.x, content.y - (rank - 1) * ReorderableListElement.SlotHeight));
        return "";
    }

    // Drags knob n (from 1) of the scaled ranking to the position of that scaled rank.
    string DragKnob(int n, float rank)
    {
        // Single throws unless exactly one active scaled ranking exists, so "knob" works only
        // while the follow-up screen shows one.
        var scaledRanking = Object.FindObjectsOfType<ScaledRankingController>().Single();
        // Picks the knob by its place in what FindObjectsOfType returns, counting from 1.
        // Knob.OnDrag then clamps the target between the positions of its allowed ranks.
        Drag(Object.FindObjectsOfType<Knob>()[n - 1].gameObject, scaledRanking.GetLocationFromRank(rank));
        return "";
    }

    static void Drag(GameObject target, Vector2 position)
    {
        // Begin, drag and end all receive the same pointer at one position. The null checks skip
        // handlers an object lacks, such as Knob, which implements only IDragHandler.
        var pointer = new PointerEventData { position = position };
        target.GetComponent<IBeginDragHandler>()?.OnBeginDrag(pointer);
        target.GetComponent<IDragHandler>()?.OnDrag(pointer);
        target.GetComponent<IEndDragHandler>()?.OnEndDrag(pointer);
    }

    // The active texts in hierarchy order, the tiles of each list, the active buttons, the sound and what OnGUI drew.
    string Show()
    {
        var lines = new List<string>();
        // Skips empty texts and texts inside tiles, since tiles are listed separately in order.
        // Each text is prefixed with its parent's name, and newlines become " / ".
        foreach (var text in Object.FindObjectsOfType<TMP_Text>())
            if (text.text != "" && text.GetComponentInParent<ListElement>() == null)
                lines.Add((text.transform.parent == null ? "" : text.transform.parent.name + "/") + text.name + ": " + text.text.Replace("\n", " / "));
        foreach (var list in Object.FindObjectsOfType<ListController>())
            lines.Add("tiles in " + list.name + ": " + string.Join(" | ", list.GetCurrentOrder()));
        lines.Add("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name + (b.interactable ? "" : " (not interactable)"))));
        // GameObject.Find sees only active objects; the constructor activates "Audio Source".
        lines.Add("sound: " + (GameObject.Find("Audio Source").GetComponent<AudioSource>().mute ? "muted" : "on"));
        lines.Add("gui: " + string.Join(" ", GUILayout.drawn));
        return string.Join("\n", lines);
    }

    // A new root, inactive until its scene is wired, as a scene's objects wake only once it is loaded.
    static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        var made = new GameObject(name);
        made.SetActive(active);
        // worldPositionStays false keeps the new object's local values under its parent.
        made.transform.SetParent(parent, false);
        return made;
    }

    static TMP_Text Text(string name, Transform parent, string text = "")
    {
        var made = Make(name, parent).AddComponent<TMP_Text>();
        made.text = text;
        return made;
    }

    Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Make(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        // A later button with the same name replaces the earlier one in named, so Click reaches
        // only the most recent.
        named[name] = button.gameObject;
        return button;
    }
}
