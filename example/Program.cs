// The start: plays the host's part. It builds the scene in code, runs the editor's context menus,
// then Play (Start), the table's buttons, one frame of mouse input and the panel's Exit.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OrbitalScene
{
    public OrbitalParser parser;
    public ThumbnailBaker baker;
    public OrbitalViewer viewer;
    public OrbitalTableGenerator table;
    public InfoPanelController info;
    public GameObject infoPanel, openButton, closeButton, exitButton;
}

public static class Program
{
    // The scene as the editor holds it, inspector fields set.
    public static OrbitalScene BuildScene(params string[] partNames)
    {
        // Destroys every root object left from an earlier build, which also removes it from the
        // stub's static scene list. Without this, a second BuildScene in the same process (each
        // test makes one) would leave old cameras, event systems and parts behind, and
        // Camera.main, which takes the first tagged camera it finds, could return a stale one.
        foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) UnityEngine.Object.DestroyImmediate(root);

        var orbitals = new GameObject("Orbitals");
        // Each name becomes a child of "Orbitals" with a MeshRenderer whose local box is a unit
        // cube at its origin, so every part has nonzero bounds.
        foreach (string partName in partNames)
        {
            var part = new GameObject(partName, typeof(MeshRenderer));
            part.transform.SetParent(orbitals.transform);
            part.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, Vector3.one);
        }

        // The tag is how Camera.main finds this camera. It starts at z = -10, the base from which
        // the tests measure zoom (for example, -7.5 after one wheel step).
        var mainCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        mainCamera.transform.position = new Vector3(0, 0, -10);
        // A second, orthographic camera placed at x = 1000, well away from the main camera; it is
        // handed to the baker below.
        var thumbnailCamera = new GameObject("Thumbnail Camera", typeof(Camera)).GetComponent<Camera>();
        thumbnailCamera.orthographic = true;
        thumbnailCamera.transform.position = new Vector3(1000, 0, -10);
        // Gives EventSystem.current an object to return; without one, it is null.
        new GameObject("EventSystem", typeof(EventSystem));

        // An 800 by 100 rect at the origin carrying an Image. Since the stub's pointer test counts
        // Images, screen points with y under 100, such as (400, 50) in the tests, fall on it and
        // (400, 300) does not. It is also the viewer's uiIgnoreArea.
        var toolbar = new GameObject("Toolbar", typeof(RectTransform), typeof(Image));
        ((RectTransform)toolbar.transform).rect = new Rect(0, 0, 800, 100);
        var scene = new OrbitalScene
        {
            infoPanel = new GameObject("InfoPanel", typeof(RectTransform), typeof(Image)),
            openButton = new GameObject("OpenButton", typeof(RectTransform), typeof(Button)),
            closeButton = new GameObject("CloseButton", typeof(RectTransform), typeof(Button)),
            exitButton = new GameObject("ExitButton", typeof(RectTransform), typeof(Button)),
        };
        // Close and Exit sit under the panel, so in the stub they become inactive in the hierarchy
        // whenever the panel is hidden.
        scene.closeButton.transform.SetParent(scene.infoPanel.transform);
        scene.exitButton.transform.SetParent(scene.infoPanel.transform);

        // The table's button template, with a Thumbnail Image and a Label text as children; in the
        // stub a clone of it starts with an empty onClick.
        var buttonPrefab = new GameObject("OrbitalButton", typeof(RectTransform), typeof(Button));
        new GameObject("Thumbnail", typeof(RectTransform), typeof(Image)).transform.SetParent(buttonPrefab.transform);
        new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(buttonPrefab.transform);

        // All five scripts share this one object, so a single SendMessage reaches each of them.
        var app = new GameObject("App");
        scene.parser = app.AddComponent<OrbitalParser>();
        scene.parser.baseMatPos = new Material { name = "Pos", color = new Color(1, 0, 0) };
        scene.parser.baseMatNeg = new Material { name = "Neg", color = new Color(0, 0, 1) };
        scene.baker = app.AddComponent<ThumbnailBaker>();
        scene.baker.thumbnailCamera = thumbnailCamera;
        scene.viewer = app.AddComponent<OrbitalViewer>();
        scene.viewer.pivot = new GameObject("Pivot").transform;
        scene.viewer.uiIgnoreArea = (RectTransform)toolbar.transform;
        scene.viewer.currentOrbitalNameText = new GameObject("OrbitalName", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        scene.table = app.AddComponent<OrbitalTableGenerator>();
        scene.table.parser = scene.parser;
        scene.table.orbitalViewer = scene.viewer;
        scene.table.listContent = new GameObject("Content", typeof(RectTransform)).transform;
        scene.table.headerPrefab = new GameObject("Header", typeof(RectTransform), typeof(TextMeshProUGUI));
        scene.table.rowPrefab = new GameObject("Row", typeof(RectTransform));
        scene.table.labelPrefab = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
        scene.table.buttonPrefab = buttonPrefab;
        scene.info = app.AddComponent<InfoPanelController>();
        // These are non-public fields, so they are set by reflection as the editor's serializer
        // would set them; a misspelt name makes GetField return null and SetValue throw.
        SetSerializedField(scene.info, "infoPanel", scene.infoPanel);
        SetSerializedField(scene.info, "openButton", scene.openButton);
        // The three buttons are wired in code, as the inspector's OnClick lists would be.
        scene.openButton.GetComponent<Button>().onClick.AddListener(scene.info.OpenPanel);
        scene.closeButton.GetComponent<Button>().onClick.AddListener(scene.info.ClosePanel);
        scene.exitButton.GetComponent<Button>().onClick.AddListener(scene.info.OnClickExit);
        return scene;
    }

    // The editor's part: Run Parse, Bake Thumbnails to Files, then Run Parse again to load the thumbnails.
    public static void RunEditor(OrbitalScene scene)
    {
        RunContextMenu(scene.parser, "Run Parse");
        RunContextMenu(scene.baker, "Bake Thumbnails to Files");
        RunContextMenu(scene.parser, "Run Parse");
    }

    // Play: Start on each script. They all sit on one object, so one message reaches each once.
    public static void Play(OrbitalScene scene) => scene.table.SendMessage("Start");

    /// <summary>
    /// Looks only at public methods, because GetMethods is called without flags, and calls the
    /// single one whose ContextMenu text matches, with no arguments. Single throws if no method or
    /// more than one method matches.
    /// </summary>
    public static void RunContextMenu(MonoBehaviour script, string menuItem) =>
        script.GetType().GetMethods().Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == menuItem).Invoke(script, null);

    static void SetSerializedField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Joins, with single spaces, the text of every active TextMeshProUGUI on t and under it, in
    /// depth-first child order; inactive ones are left out. A row's text therefore reads like "ℓ=0
    /// 1s 1s軌道".
    /// </summary>
    public static string Texts(Transform t) => string.Join(" ", t.GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text));

    static int Main(string[] args)
    {
        // With no part names, prints usage and exits with code 1.
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- NAME... (e.g. Orbital_2px_Pos_Layer0)");
            return 1;
        }
        OrbitalScene scene = BuildScene(args);
        RunEditor(scene);

        Play(scene);
        // One line per top-level entry of the table's content: headers and rows alike.
        foreach (Transform line in scene.table.listContent) Console.WriteLine(Texts(line));

        // Clicks every table button in order and prints the name the viewer shows after each
        // click.
        foreach (var button in scene.table.listContent.GetComponentsInChildren<Button>())
        {
            button.onClick.Invoke();
            Console.WriteLine("shown: " + scene.viewer.currentOrbitalNameText.text);
        }

        // One frame of mouse input: the left button is held at (400, 300), which is above the
        // toolbar, with drag and wheel values. Update is sent to the App object, so every script
        // on it with an Update runs once.
        Input.mousePosition = new Vector2(400, 300);
        Input.mouseButtons[0] = true;
        Input.axes["Mouse X"] = 2f;
        Input.axes["Mouse Y"] = 1f;
        Input.axes["Mouse ScrollWheel"] = 0.5f;
        scene.viewer.SendMessage("Update");
        Console.WriteLine($"pivot rotation {scene.viewer.pivot.rotation}, camera z {Camera.main.transform.position.z}");

        // The handler is subscribed before Exit is clicked. The stub's Application.Quit only
        // raises this event, so the line prints and Main goes on to return 0.
        Application.quitting += () => Console.WriteLine("the application quit");
        scene.exitButton.GetComponent<Button>().onClick.Invoke();
        return 0;
    }
}
