/*
 * xUnit tests that build the example scene from six part names, run the editor's menus and Start,
 * then check the parsed list and its materials, the baked thumbnails, the table, button clicks,
 * mouse and touch input on the viewer, and the info panel. Each test rebuilds the scene through
 * Program.BuildScene, which clears the previous one from the stub's static scene. The constructor
 * resets the static Input, and Frame feeds touches to one Update at a time, so a test's input
 * steps run in the order written.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's scene and input are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class OrbitalTests
{
    /// <summary>
    /// Two parts belong to 2px. "3d_xy", with its extra underscore, is expected to group with
    /// "3dxy", and "1s" shares a sign and layer with a 2px part.
    /// </summary>
    static readonly string[] Parts = { "Orbital_2px_Pos_Layer0", "Orbital_2px_Neg_Layer1", "Orbital_1s_Pos_Layer0", "Orbital_2pz_Pos_Layer2", "Orbital_3dxy_Neg_Layer0", "Orbital_3d_xy_Pos_Layer2" };
    /// <summary>
    /// Lies under the current directory, so every run and test shares it.
    /// </summary>
    static readonly string ThumbnailFolder = Application.dataPath + "/Resources/Thumbnails/";

    /// <summary>
    /// xUnit makes a new instance for each test, so this clears input left by the previous test.
    /// The mouse rests at (400, 300), above the toolbar.
    /// </summary>
    public OrbitalTests()
    {
        Input.touches = new Touch[0];
        Input.mouseButtons = new bool[3];
        Input.axes.Clear();
        Input.mousePosition = new Vector2(400, 300);
    }

    static OrbitalScene Play()
    {
        OrbitalScene scene = Program.BuildScene(Parts);
        Program.RunEditor(scene);
        Program.Play(scene);
        return scene;
    }

    /// <summary>
    /// Single throws unless exactly one button's text equals label.
    /// </summary>
    static void Click(OrbitalScene scene, string label) =>
        scene.table.listContent.GetComponentsInChildren<Button>().Single(b => Program.Texts(b.transform) == label).onClick.Invoke();

    /// <summary>
    /// Sets this frame's touches, then sends one Update to the App object.
    /// </summary>
    static void Frame(OrbitalScene scene, params Touch[] touches)
    {
        Input.touches = touches;
        scene.viewer.SendMessage("Update");
    }

    /// <summary>
    /// Compares components rounded to four places; q and -q are the same rotation but would fail
    /// here.
    /// </summary>
    static void AssertRotation(Quaternion expected, Quaternion actual)
    {
        Assert.Equal(new[] { expected.x, expected.y, expected.z, expected.w }.Select(v => Math.Round(v, 4)), new[] { actual.x, actual.y, actual.z, actual.w }.Select(v => Math.Round(v, 4)));
    }

    [Fact]
    public void ParseGroupsPartsSharesLayerMaterialsHidesAndSorts()
    {
        OrbitalScene scene = Program.BuildScene(Parts);
        Program.RunContextMenu(scene.parser, "Run Parse");
        // Parsing a second time must still leave four entries, not eight.
        Program.RunContextMenu(scene.parser, "Run Parse");

        var list = scene.parser.orbitalDataList;
        // Sorted by (n, l, m): 2pz with m = 0 comes before 2px with m = 1.
        Assert.Equal(new[] { "1s", "2pz", "2px", "3dxy" }, list.Select(d => d.displayName));
        Assert.Equal(new[] { (1, 0, 0), (2, 1, 0), (2, 1, 1), (3, 2, -2) }, list.Select(d => (d.n, d.l, d.m)));
        Assert.Equal(new[] { "Orbital_2px_Pos_Layer0", "Orbital_2px_Neg_Layer1" }, list[2].orbitalParts.Select(p => p.name));
        Assert.Equal(new[] { "Orbital_3dxy_Neg_Layer0", "Orbital_3d_xy_Pos_Layer2" }, list[3].orbitalParts.Select(p => p.name));
        var parts = list.SelectMany(d => d.orbitalParts).ToList();
        Assert.All(parts, p => Assert.False(p.activeSelf));

        Material Mat(string name) => parts.Single(p => p.name == name).GetComponent<Renderer>().material;
        // Parts with the same sign and layer share one material across orbitals.
        Assert.Same(Mat("Orbital_1s_Pos_Layer0"), Mat("Orbital_2px_Pos_Layer0"));
        Assert.Equal("Mat_Pos_0", Mat("Orbital_1s_Pos_Layer0").name);
        // Alpha grows with the layer: 0.05, 0.275 and 0.5 for layers 0, 1 and 2, a step of 0.225.
        Assert.Equal(0.05f, Mat("Orbital_1s_Pos_Layer0").color.a, 4);
        Assert.Equal(0.275f, Mat("Orbital_2px_Neg_Layer1").color.a, 4);
        Assert.Equal(0.5f, Mat("Orbital_2pz_Pos_Layer2").color.a, 4);
        Assert.Equal(1f, Mat("Orbital_2px_Neg_Layer1").color.b);
        Assert.Equal(0f, Mat("Orbital_2px_Pos_Layer0").color.b);
    }

    [Fact]
    public void BakeWritesFramedThumbnailsAndPutsThePartsBack()
    {
        OrbitalScene scene = Program.BuildScene(Parts);
        // Baking before any parse writes no folder.
        if (Directory.Exists(ThumbnailFolder)) Directory.Delete(ThumbnailFolder, true);
        Program.RunContextMenu(scene.baker, "Bake Thumbnails to Files");
        Assert.False(Directory.Exists(ThumbnailFolder));

        Program.RunEditor(scene);
        Assert.Equal(new[] { "1s.png", "2px.png", "2pz.png", "3dxy.png" }, Directory.GetFiles(ThumbnailFolder).Select(Path.GetFileName).Order());
        byte[] png = File.ReadAllBytes(ThumbnailFolder + "2px.png");
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        // Bytes 16 to 23 are the two values the stub's Resources.Load reads as width and height,
        // expected here to be 256 by 256.
        Assert.Equal(new byte[] { 0, 0, 1, 0, 0, 0, 1, 0 }, png.Skip(16).Take(8));
        // The last orbital's parts are unit boxes turned by (-90, 45, 0): half-width √½, times the margin 1.2.
        Assert.Equal(0.8485f, scene.baker.thumbnailCamera.orthographicSize, 3);
        // After baking, every part is back at x = 0, not left near the thumbnail camera at x =
        // 1000.
        Assert.All(scene.parser.orbitalDataList.SelectMany(d => d.orbitalParts), p => Assert.Equal(0f, p.transform.position.x));
        Assert.All(scene.parser.orbitalDataList, d => Assert.NotNull(d.thumbnail));
    }

    [Fact]
    public void TableHasHeadersAndARowOfButtonsPerL()
    {
        OrbitalScene scene = Play();
        // A second Start must rebuild the table, not append to it; the expected nine entries hold
        // only if it does.
        scene.table.SendMessage("Start");
        string[] expected = { "n = 1", " m=0 ", "ℓ=0 1s 1s軌道", "n = 2", " m=-1 m=0 m=1 ", "ℓ=1 2pz 2px 2p軌道", "n = 3", " m=-2 m=-1 m=0 m=1 m=2 ", "ℓ=2 3dxy 3d軌道" };
        Assert.Equal(expected, scene.table.listContent.Cast<Transform>().Select(Program.Texts));
        Assert.All(scene.table.listContent.GetComponentsInChildren<Image>(), img => Assert.True(img.sprite != null && img.preserveAspect));

        // A scene with no parts gives an empty table.
        OrbitalScene empty = Program.BuildScene();
        empty.table.SendMessage("Start");
        Assert.Empty(empty.table.listContent.Cast<Transform>());
    }

    [Fact]
    public void ButtonShowsItsOrbitalUnderThePivotAndHidesTheLastOne()
    {
        OrbitalScene scene = Play();
        Click(scene, "1s");
        // The pivot is turned 30° first, yet 2px must still show at Euler(-90, 45, 0), so showing
        // an orbital must not keep the earlier turn.
        scene.viewer.pivot.Rotate(Vector3.up, 30, Space.World);
        Click(scene, "2px");

        var px = scene.parser.orbitalDataList.Single(d => d.displayName == "2px").orbitalParts;
        Assert.All(px, p => Assert.True(p.activeSelf && p.transform.parent == scene.viewer.pivot));
        AssertRotation(Quaternion.Euler(-90, 45, 0), px[0].transform.rotation);
        Assert.Equal("2px軌道", scene.viewer.currentOrbitalNameText.text);
        var s = scene.parser.orbitalDataList.Single(d => d.displayName == "1s").orbitalParts[0];
        Assert.False(s.activeSelf);
        Assert.Equal("Orbitals", s.transform.parent.gameObject.name);

        // Null parts must hide the orbital currently shown without throwing.
        scene.viewer.ShowOrbital(new OrbitalParser.OrbitalData { orbitalParts = null });
        Assert.All(px, p => Assert.False(p.activeSelf));
    }

    [Fact]
    public void MouseDragTurnsAndWheelZoomsWithinBoundsButNotOverTheUI()
    {
        OrbitalScene scene = Play();
        Transform camera = Camera.main.transform;
        Input.mouseButtons[0] = true;
        Input.axes["Mouse X"] = 2;
        Input.axes["Mouse Y"] = 1;
        Input.axes["Mouse ScrollWheel"] = 0.5f;
        Frame(scene);
        // Mouse X of 2 and Y of 1 give -10° about up and 5° about right, that is 5° per unit with
        // X negated; a wheel value of 0.5 moves z from -10 to -7.5, 5 per unit.
        AssertRotation(Quaternion.AngleAxis(5, Vector3.right) * Quaternion.AngleAxis(-10, Vector3.up), scene.viewer.pivot.rotation);
        Assert.Equal(-7.5f, camera.position.z);

        Input.axes["Mouse ScrollWheel"] = 100;
        Frame(scene);
        // A wheel value of 100 would overshoot, but z stops at -0.5.
        Assert.Equal(-0.5f, camera.position.z);

        Quaternion before = scene.viewer.pivot.rotation;
        // The point is now over the toolbar (y 50 is under 100), so neither the drag nor the wheel
        // may act.
        Input.mousePosition = new Vector2(400, 50);
        Input.axes["Mouse ScrollWheel"] = -1;
        Frame(scene);
        AssertRotation(before, scene.viewer.pivot.rotation);
        Assert.Equal(-0.5f, camera.position.z);
    }

    [Fact]
    public void OneFingerTurnsUnlessItBeganOnTheToolbarAndTwoFingersPinch()
    {
        OrbitalScene scene = Play();
        Frame(scene, new Touch { position = new Vector2(400, 300), phase = TouchPhase.Began });
        Frame(scene, new Touch { position = new Vector2(410, 300), deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved });
        // A 10 px drag gives -2° about up: 0.2° per pixel.
        AssertRotation(Quaternion.AngleAxis(-2, Vector3.up), scene.viewer.pivot.rotation);

        // This touch begins on the toolbar, so its later move must turn nothing.
        Frame(scene, new Touch { position = new Vector2(400, 50), phase = TouchPhase.Began });
        Frame(scene, new Touch { position = new Vector2(400, 300), deltaPosition = new Vector2(0, 250), phase = TouchPhase.Moved });
        AssertRotation(Quaternion.AngleAxis(-2, Vector3.up), scene.viewer.pivot.rotation);

        // The previous positions are 310 and 490 (180 apart) and the new ones 300 and 500 (200
        // apart). The gap grows by 20 px and z goes from -10 to -9, 0.05 per pixel.
        Frame(scene, new Touch { fingerId = 0, position = new Vector2(300, 300), deltaPosition = new Vector2(-10, 0), phase = TouchPhase.Moved },
                     new Touch { fingerId = 1, position = new Vector2(500, 300), deltaPosition = new Vector2(10, 0), phase = TouchPhase.Moved });
        Assert.Equal(-9f, Camera.main.transform.position.z, 4);
    }

    [Fact]
    public void InfoPanelOpensAtStartSwapsWithItsOpenButtonAndExitQuits()
    {
        OrbitalScene scene = Play();
        Assert.True(scene.infoPanel.activeSelf && !scene.openButton.activeSelf);
        scene.closeButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(!scene.infoPanel.activeSelf && scene.openButton.activeSelf);
        scene.openButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(scene.infoPanel.activeSelf && !scene.openButton.activeSelf);

        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        scene.exitButton.GetComponent<Button>().onClick.Invoke();
        // quitting is static, so the handler is removed before later tests run.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
