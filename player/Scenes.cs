/*
 * Builds the two scenes' object trees in code. Each builder creates GameObjects with Make, adds
 * the game's components and fills their public fields with the children, templates and materials
 * those scripts read, under names that the console player's paths reach. BuildStart makes either
 * the Android update UI or a PC notice panel, plus a loading circle. BuildJigsaw makes the global
 * managers, hidden templates, the world with its plan and camera, and the UI panels, in an order
 * the scripts' Awake depends on. Settings is filled from command-line options before a scene loads
 * and is read while building.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part of loading a scene: the objects of "Start" and "Jigsaw" made in code and wired as
/// the scenes wire them. Prefabs live under the inactive root "Prefabs".
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Filled by Main's switches: Embedded from --embedded, RangeFinder from --rangefinder, Url
    /// from --url. No option sets Previews, the number of outline choices and preview renders the
    /// survey gets.
    /// </summary>
    public class Options
    {
        public bool Embedded;
        public bool RangeFinder;
        public string Url;
        public int Previews = 4;
    }

    public static Options Settings = new Options();

    /// <summary>
    /// Ten room names. The room menu's name toggles and the survey's function toggles are both made
    /// in this order, and the lists are copied into AreaNames and NameText, so labels and stored
    /// names line up by index.
    /// </summary>
    public static readonly string[] RoomNames = { "客厅", "主卧", "次卧", "书房", "餐厅", "厨房", "卫生间", "阳台", "楼梯", "花园" };

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject g = new GameObject(name);
        // worldPositionStays false keeps the child at local origin under its parent, whatever the
        // parent's placement.
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        // Returns the new component; its object is reached through gameObject.
        return Make(name, parent, active).AddComponent<T>();
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        UILabel l = Make<UILabel>(name, parent);
        l.text = text;
        return l;
    }

    /// <summary>A panel that fades in and out: its widget starts hidden.</summary>
    static UIWidget Panel(string name, Transform parent)
    {
        // Starts inactive as well as at alpha 0. Player's Report counts a panel shown only above
        // alpha 0.5, so it stays silent until a script fades the panel in.
        UIWidget w = Make<UIWidget>(name, parent, false);
        w.alpha = 0f;
        return w;
    }

    /// <summary>An NGUI button: sprite, collider and the "Icon" and "Name" children.</summary>
    static UIButton Button(string name, Transform parent, string text = "")
    {
        // The "Icon" and "Name" child names matter: BuildJigsaw fetches the Edit and Delete
        // buttons' icon and label with FindChild by these names, and the text becomes the Name
        // label that "show" prints.
        UIButton b = Make<UIButton>(name, parent);
        b.gameObject.AddComponent<UISprite>();
        b.gameObject.AddComponent<BoxCollider>();
        Make<UISprite>("Icon", b.transform);
        Label("Name", b.transform, text);
        return b;
    }

    /// <summary>
    /// group ties the toggles of one list together: chart rows use 1, room menu names 2, survey
    /// outlines 3, survey functions 4.
    /// </summary>
    static UIToggle Toggle(string name, Transform parent, int group, string text = "")
    {
        UIToggle t = Make<UIToggle>(name, parent);
        t.group = group;
        t.gameObject.AddComponent<BoxCollider>();
        t.gameObject.AddComponent<SetToggle>();
        Label("Name", t.transform, text);
        return t;
    }

    /// <summary>
    /// Each call makes a separate material; fields meant to match share one instance, as door0
    /// serves EgDoor0, EgDoor1 and plan.Door0Mat.
    /// </summary>
    static Material Mat(string name) { return new Material(name); }

    static LineRenderer Line(string name, Transform parent, Material mat, bool active = true)
    {
        LineRenderer l = Make<LineRenderer>(name, parent, active);
        l.sharedMaterial = mat;
        return l;
    }

    /// <summary>The first scene: the update check on Android, the licence check elsewhere.</summary>
    public static void BuildStart()
    {
        // The platform comes from --platform. On Android the update object and its progress slider
        // are wired; elsewhere a notice panel marked IsPc is made.
        bool android = Application.platform == RuntimePlatform.Android;
        GameObject root = Make("Start", null);
        TheAuthentication auth = root.AddComponent<TheAuthentication>();
        // The UI is a second root beside "Start", so paths to its objects begin with "UI/".
        Transform ui = Make("UI", null).transform;
        Make<Camera>("UICamera", ui);
        if (android)
        {
            TheUpdateControl update = root.AddComponent<TheUpdateControl>();
            update.TheUpdataUI = Make("Update", ui);
            update.Progress = Make<UISlider>("Progress", update.TheUpdataUI.transform);
        }
        else
        {
            NoticePanel notice = Notice(ui);
            notice.IsPc = true;
        }
        // The loading circle exists on every platform, with its mask as a sibling under UI rather
        // than under Loading.
        CircleLoading loading = Make<CircleLoading>("Loading", ui);
        loading.TheRoundPic = Make<UISprite>("Round", loading.transform).transform;
        loading.TheLabel = Label("Label", loading.transform, "加载中...").gameObject;
        loading.BgMask = Make<UIWidget>("BgMask", ui).gameObject;
        // The licence check starts with the scene.
        if (!android) auth.Invoke("StartForPc", 0f);
    }

    static NoticePanel Notice(Transform ui)
    {
        // The dialog tree Report reads: Notice/Panel with Title, Text and an OK button labelled
        // "确定". Both scenes build it here.
        NoticePanel notice = Make<NoticePanel>("Notice", ui);
        notice.OffsetPanel = Panel("Panel", notice.transform);
        notice.NoticeTitle = Label("Title", notice.OffsetPanel.transform);
        notice.NoticeText = Label("Text", notice.OffsetPanel.transform);
        Button("OK", notice.OffsetPanel.transform, "确定");
        return notice;
    }

    /// <summary>The main scene.</summary>
    public static void BuildJigsaw()
    {
        // Settings is read once; options changed after this do not affect the scene being built.
        Options o = Settings;
        // Materials, as the scripts compare them by reference and by name.
        Material defaultMat = Mat("DefaultMat"), crossHide = Mat("CrossHideMat"), crossShow = Mat("CrossShowMat");
        // Each name gets its own instance, so Door0Mat and Door01Mat never compare equal by
        // reference.
        Material choose = Mat("ChooseMat"), roundWall = Mat("RoundWallMat"), door0 = Mat("Door0Mat"), door01 = Mat("Door01Mat");

        // Awake order: the global control first, as the scene has it.
        GameObject global = Make("Global", null);
        // --rangefinder sets this flag on the global control.
        TheGlobalControl gc = global.AddComponent<TheGlobalControl>();
        gc.HasRangeFiderForTest = o.RangeFinder;
        global.AddComponent<UmengManager>();
        // The Bluetooth, audio and audio source components share the Global object with
        // DataManager, which holds references to them.
        DataManager data = global.AddComponent<DataManager>();
        data.TheBlueT = global.AddComponent<BluetoothManager>();
        data.TheAudio = global.AddComponent<AudioManager>();
        data.TheAudio.audioSource = global.AddComponent<AudioSource>();
        global.AddComponent<TheTagMoveControl>();
        // Temp is a child of Global and is reached through gc.TheTemp.
        gc.TheTemp = Make("Temp", global.transform).transform;

        // Prefabs.
        Transform prefabs = Make("Prefabs", null, false).transform;
        // Point templates go under the inactive Prefabs root. Each has a LineRenderer as
        // TheRenderer, whose width ThePoint's setters write, and an inactive "cire" child.
        ThePoint Point(string name)
        {
            ThePoint p = Make<ThePoint>(name, prefabs);
            p.TheRenderer = p.gameObject.AddComponent<LineRenderer>();
            Make("cire", p.transform, false);
            return p;
        }
        // Wall templates start with an empty ThingsList rather than null.
        TheWall Wall(string name)
        {
            TheWall w = Make<TheWall>(name, prefabs);
            w.TheRenderer = w.gameObject.AddComponent<LineRenderer>();
            w.ThingsList = new List<LineRenderer>();
            return w;
        }
        // The area template's lists all start empty, so scripts can add to them without a null
        // check.
        TheArea area = Make<TheArea>("EgArea", prefabs);
        area.LocalPoints = new List<Vector2>();
        area.LocalCenterPos = new List<Vector2>();
        area.CenterPoints = new List<ThePoint>();
        area.AreaWalls = new List<TheWall>();
        area.AdsorbAreas = new List<TheArea>();
        area.BeAdsorbedAreas = new List<TheArea>();

        // The UI wakes before the world, whose SaveRender reads the UI's state in Awake.
        Transform ui = Make("UI", null).transform;

        // The world: the plan, its compass and total, the camera that draws it.
        GameObject world = Make("World", null);
        // All of the plan's templates below live under Prefabs, not under Plan; only the total and
        // the compass sit in World.
        PlanController plan = Make<PlanController>("Plan", world.transform);
        plan.EgArea = area;
        plan.EgWall = Wall("EgWall");
        plan.KneeWall = Wall("KneeWall");
        plan.ScaleWall = Wall("ScaleWall");
        plan.EgPoint = Point("EgPoint");
        plan.KneePonit = Point("KneePonit");
        plan.ScalePoint = Point("ScalePoint");
        // The Ruler is part of the ScalePoint template, so it comes along with every copy of it.
        Make("Ruler", plan.ScalePoint.transform);
        plan.EgText = Make<TextMesh>("EgText", prefabs);
        plan.ScaleText = Make<TextMesh>("ScaleText", prefabs);
        // Both door templates share door0, the same instance as plan.Door0Mat.
        plan.EgDoor0 = Line("EgDoor0", prefabs, door0);
        plan.EgDoor1 = Line("EgDoor1", prefabs, door0);
        plan.EgWindow0 = Line("EgWindow0", prefabs, defaultMat);
        plan.MoveWallTag = Make("MoveWallTag", prefabs);
        plan.DefaultMat = defaultMat;
        plan.CrossHideMat = crossHide;
        plan.CrossShowMat = crossShow;
        plan.ChooseMat = choose;
        plan.RoundWallMat = roundWall;
        plan.Door0Mat = door0;
        plan.Door01Mat = door01;
        // Both gradients start empty.
        plan.ChoosedColor = new Gradient();
        plan.DefaultColor = new Gradient();
        plan.TotleAreaSize = Make<TextMesh>("TotalArea", world.transform);
        // The compass holds the direction text "北" and starts inactive; the main menu's Direction
        // label carries the same text.
        plan.PlanDirectionPic = Make<TextMesh>("Direction", Make("Compass", world.transform, false).transform);
        plan.PlanDirectionPic.text = "北";
        Camera cam = Make<Camera>("WorldCamera", world.transform);
        // Three units above the plan, turned 90° about x to look straight down, so the x–z plane
        // where ThePoint places points faces it. Player's Touch converts plan points to screen
        // through this camera.
        cam.transform.localPosition = new Vector3(0, 3, 0);
        cam.transform.localEulerAngles = new Vector3(90, 0, 0);
        cam.orthographicSize = 8;
        cam.gameObject.AddComponent<SaveRender>();

        SizeView Sizes(string name, PlanController target)
        {
            SizeView s = Make<SizeView>(name, world.transform);
            s.TargPlan = target;
            s.LoneTextEg = Make<TextMesh>("SizeText", prefabs);
            s.ParentGO = Make("Lines", s.transform, false);
            s.UpLine = Line("Up", s.ParentGO.transform, defaultMat);
            s.DownLine = Line("Down", s.ParentGO.transform, defaultMat);
            s.LeftLine = Line("Left", s.ParentGO.transform, defaultMat);
            s.RightLine = Line("Right", s.ParentGO.transform, defaultMat);
            // Each side's first label, the side's whole length, is part of the scene.
            s.UpTexts = new List<TextMesh> { Make<TextMesh>("UpTotal", s.ParentGO.transform) };
            s.DownTexts = new List<TextMesh> { Make<TextMesh>("DownTotal", s.ParentGO.transform) };
            s.LeftTexts = new List<TextMesh> { Make<TextMesh>("LeftTotal", s.ParentGO.transform) };
            s.RightTexts = new List<TextMesh> { Make<TextMesh>("RightTotal", s.ParentGO.transform) };
            return s;
        }
        SizeView planSizes = Sizes("PlanSizes", plan);
        // The room view starts with no target plan.
        SizeView areaSizes = Sizes("AreaSizes", null);

        NewBehaviourScript turn = Make<NewBehaviourScript>("Turn", world.transform);
        // The Turn object holds the plan's transform.
        turn.TheArea = plan.transform;

        // The UI.
        gc.TheUICamera = Make<Camera>("UICamera", ui);
        // This widget also becomes input.TheUI, which Player's Touch selects for the duration of a
        // gesture.
        GameObject background = Make<UIWidget>("Background", ui).gameObject;
        UIController uc = ui.gameObject.AddComponent<UIController>();
        // --embedded selects RunInOtherAPP; otherwise the app runs as OneApp.
        uc.TheApplicationState = o.Embedded ? UIController.ApplicationState.RunInOtherAPP : UIController.ApplicationState.OneApp;
        // Disabled grey and enabled blue for the Bluetooth state, as RGB fractions.
        uc.BTDiable = new Color(0.7f, 0.7f, 0.7f);
        uc.BTEnable = new Color(0.055f, 0.25f, 0.54f);

        // Top bar and main menu.
        Transform main = Make("MainMenu", ui).transform;
        uc.PlanNameLab = Label("PlanName", main);
        uc.PlanAreaLab = Label("PlanArea", main, "0.00㎡");
        uc.TheHouseName = Label("HouseName", main);
        uc.BTState = Make<UISprite>("BTState", main);
        // The plan's direction label lives in the main menu, not under World.
        plan.PlanDirectionUI = Label("Direction", main, "北");
        gc.BlueBtn = Button("Bluetooth", main, "连接测距仪");
        gc.CanceBtn = Button("Cancel", main, "取消");
        gc.OKBtn = Button("OK", main, "确定");
        // The same SelectPanel object is later handed to the survey.
        gc.TheSelectPanel = Make("SelectPanel", ui);

        // Chart list.
        ChartListPanel list = Make<ChartListPanel>("ChartList", ui, false);
        list.gameObject.AddComponent<UIPanel>();
        // The plan holds the chart list's object so it can show the list, which starts inactive.
        plan.ChartPanel = list.gameObject;
        list.PageView = Label("Page", list.transform);
        list.LastPageButton = Button("Last", list.transform, "上一页").gameObject;
        list.NextPageButton = Button("Next", list.transform, "下一页").gameObject;
        // One row per list.PageSize, read from ChartListPanel. Rows are reached as
        // UI/ChartList/Chart[0] and onward, and each row's Name label goes into ChartNames in the
        // same order as ChartLists.
        for (int i = 0; i < list.PageSize; i++)
        {
            UIToggle row = Toggle("Chart", list.transform, 1);
            Make<UITexture>("Icon", row.transform);
            // A click on a row lights up Edit and Delete, as the scene's row button does.
            UIEventListener.Get(row.gameObject).onClick = g => list.SetValue();
            list.ChartLists.Add(row.gameObject);
            list.ChartNames.Add(row.transform.FindChild("Name").GetComponent<UILabel>());
        }
        list.EidtorBtn = Button("Edit", list.transform, "编辑");
        list.DeleteBtn = Button("Delete", list.transform, "删除");
        // These lookups depend on Button naming its children "Icon" and "Name".
        list.EidtorIcon = list.EidtorBtn.transform.FindChild("Icon").GetComponent<UISprite>();
        list.DeleteIcon = list.DeleteBtn.transform.FindChild("Icon").GetComponent<UISprite>();
        list.EditorName = list.EidtorBtn.transform.FindChild("Name").GetComponent<UILabel>();
        list.DeleteName = list.DeleteBtn.transform.FindChild("Name").GetComponent<UILabel>();
        // The placeholder picture starts hidden.
        list.TheImge = Make<UITexture>("Placeholder", list.transform, false);

        // User name.
        SetUserName user = Make<SetUserName>("UserName", ui, false);
        // The user name panel starts inactive, with its own UIPanel; it is linked to the chart
        // list.
        user.gameObject.AddComponent<UIPanel>();
        user.TheChartList = list;
        user.NameInput = Make<UIInput>("Input", user.transform);
        uc.UserNamePanel = user.gameObject;

        // Plan name input.
        uc.InputNamePanel = Panel("PlanNameInput", ui).gameObject;
        // The plan name input sits inside a Panel, so it starts inactive at alpha 0.
        uc.TheInput = Make<UIInput>("Input", uc.InputNamePanel.transform);

        // Room menu and its room functions.
        AreaMenu menu = Make<AreaMenu>("AreaMenu", ui);
        // Starts at the menu's own DisablePos, read from AreaMenu.
        menu.transform.localPosition = menu.DisablePos;
        uc.TheAreaM = menu;
        gc.CopyBtn = Button("Copy", menu.transform, "复制");
        menu.SetAreaNamePanel = Panel("AreaName", ui).gameObject;
        menu.AreaNameToggles = new List<UIToggle>();
        menu.AreaNames = new List<string>(RoomNames);
        // One toggle per room name in RoomNames order, all in group 2, reached as
        // UI/AreaName/Name[n].
        foreach (string n in RoomNames) menu.AreaNameToggles.Add(Toggle("Name", menu.SetAreaNamePanel.transform, 2, n));

        // Room editing.
        EditArea edit = Make<EditArea>("EditArea", ui);
        edit.transform.localPosition = new Vector3(-600, 0, 0);
        uc.TheEditA = edit;
        edit.EditAreaBg = Panel("EditBg", ui).gameObject;
        // Panel left EditBg inactive; it is switched on here while its alpha stays 0.
        edit.EditAreaBg.SetActive(true);
        edit.MainMenu = main.gameObject;
        edit.ThingsMenu = Make("ThingsMenu", ui);
        edit.ThingsMenu.transform.localPosition = new Vector3(210, 0, 0);
        edit.SetWidthPanel = Panel("SetWidth", ui).gameObject;
        edit.WidthInput = Make<UIInput>("Input", edit.SetWidthPanel.transform);
        edit.SetWidthLabel = Label("Title", edit.SetWidthPanel.transform, "设定宽度");
        edit.WidthButtonLabel = Label("WidthButton", edit.ThingsMenu.transform, "设宽度");
        edit.PlanSizeView = planSizes;
        edit.AreaSizeView = areaSizes;
        gc.AddInflevtionBtn = Button("AddKneePoint", edit.transform, "分离");
        gc.QuWallBtn = Button("RoundWall", edit.transform, "曲面墙");
        gc.WallMenu = Make<UIWidget>("WallMenu", edit.ThingsMenu.transform);
        gc.DoorMenu = Make<UIWidget>("DoorMenu", edit.ThingsMenu.transform);
        gc.WindowMenu = Make<UIWidget>("WindowMenu", edit.ThingsMenu.transform);
        // The three menus stay active but start at alpha 0.
        foreach (UIWidget w in new[] { gc.WallMenu, gc.DoorMenu, gc.WindowMenu }) w.alpha = 0f;

        RevokeControl revoke = Make<RevokeControl>("Revoke", ui);
        // The undo button lives under EditArea and is also given to the room menu.
        revoke.TheBtn = Button("Undo", edit.transform, "撤销");
        menu.RevokeBtn = revoke.TheBtn.gameObject;

        // Survey: measured or typed wall lengths, candidate outlines, the room's function.
        SurveyArea survey = Make<SurveyArea>("Survey", ui, false);
        survey.ThisPanel = survey.gameObject.AddComponent<UIPanel>();
        // Only the Measure view starts active; Outlines and Function start inactive, inside an
        // inactive Survey.
        survey.View0Panel = Make("Measure", survey.transform);
        survey.View1Panel = Make("Outlines", survey.transform, false);
        survey.View2Panel = Make("Function", survey.transform, false);
        survey.TheSelectPanel = gc.TheSelectPanel;
        survey.LineCountLabel = Label("Count", survey.View0Panel.transform, "0");
        survey.LastLineLone = Label("Last", survey.View0Panel.transform, "0.00");
        survey.BackButton = Button("DeleteLast", survey.View0Panel.transform, "删除");
        Make<UISprite>("Bg", survey.BackButton.transform);
        survey.AreaCount = Label("Results", survey.View1Panel.transform);
        Transform previews = Make("Previews", world.transform).transform;
        // For each of Settings.Previews: an outline toggle in group 3 with its picture and size
        // label, and a matching AreaRender set aside at x = 100 + 20i, which gives 100, 120, 140
        // and 160 for the default 4. Each render has a downward camera. Index i lines up across
        // AreaChooseButtons, TheAreaTextures, AreaSizeLable and TheARs.
        for (int i = 0; i < o.Previews; i++)
        {
            UIToggle outline = Toggle("Outline", survey.View1Panel.transform, 3);
            survey.AreaChooseButtons.Add(outline.gameObject);
            survey.TheAreaTextures.Add(Make<UITexture>("Picture", outline.transform));
            survey.AreaSizeLable.Add(Label("Size", outline.transform));
            AreaRender r = Make<AreaRender>("Preview", previews, false);
            r.transform.localPosition = new Vector3(100 + 20 * i, 0, 0);
            r.RenderCam = Make<Camera>("Camera", r.transform);
            r.RenderCam.transform.localEulerAngles = new Vector3(90, 0, 0);
            r.RenderMat = defaultMat;
            survey.TheARs.Add(r);
        }
        survey.NameText = new List<string>(RoomNames);
        // Function toggles in group 4, in RoomNames order, matching NameText by index.
        foreach (string n in RoomNames) survey.NameChooseButtons.Add(Toggle("Name", survey.View2Panel.transform, 4, n).gameObject);
        // The survey's delete button is also registered in the global control's TheNeedThings
        // list.
        gc.TheNeedThings.Add(survey.BackButton.gameObject);

        TheStyleControl style = Make<TheStyleControl>("Style", ui, false);
        style.TheControl = survey;
        // Three shape buttons with empty labels, reached by their names under UI/Style.
        foreach (string n in new[] { "Rectangle", "Triangle", "Trapezoid" }) Button(n, style.transform);

        // Direction.
        SetDirection direction = Make<SetDirection>("DirectionPanel", ui, false);
        direction.gameObject.AddComponent<UIPanel>();
        direction.TheCompass = Make("Compass", direction.transform);
        // The rotation curve starts with no keys.
        direction.RotCurve = new AnimationCurve();

        // Dialogs.
        Notice(ui);
        // The ask and wait dialogs repeat Notice's Panel, Title and Text layout without the
        // button; Report reads all three.
        AskPanel ask = Make<AskPanel>("Ask", ui);
        ask.OffsetPanel = Panel("Panel", ask.transform);
        ask.AskTitle = Label("Title", ask.OffsetPanel.transform);
        ask.AskText = Label("Text", ask.OffsetPanel.transform);
        WaitPanel wait = Make<WaitPanel>("Wait", ui);
        wait.OffsetPanel = Panel("Panel", wait.transform);
        wait.WaitTitle = Label("Title", wait.OffsetPanel.transform);
        wait.WaitText = Label("Text", wait.OffsetPanel.transform);
        TheSetWallWidthControl wallWidth = Make<TheSetWallWidthControl>("WallWidth", ui);
        wallWidth.SetWallWidthPanel = Panel("Panel", wallWidth.transform).gameObject;
        wallWidth.WallWidthInput = Make<UIInput>("Input", wallWidth.SetWallWidthPanel.transform);
        // A second loading circle for this scene, wired the same way as in Start.
        CircleLoading loading = Make<CircleLoading>("Loading", ui);
        loading.TheRoundPic = Make<UISprite>("Round", loading.transform).transform;
        loading.TheLabel = Label("Label", loading.transform).gameObject;
        loading.BgMask = Make<UIWidget>("BgMask", ui).gameObject;

        // Input is built after the UI and world objects it points to; its world camera is also the
        // one Touch uses.
        InputController input = Make<InputController>("Input", ui);
        input.WorldCamera = cam;
        input.TheUI = background;
        input.DirectionPanel = direction.gameObject;

        // --url is passed to the plan by SendMessage only after the whole scene exists.
        if (!string.IsNullOrEmpty(o.Url)) plan.gameObject.SendMessage("SetURL", o.Url);
    }
}
