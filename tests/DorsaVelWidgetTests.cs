/*
 * Exercises the DorsaVel widget layer through DorsaVelManager. It covers the root that is found or
 * loaded on first use and fits a fixed design size to the screen, the Create helpers that clone
 * widgets under a parent, module loading and per-clone name lookup, keyed widget lists, event
 * binding, raycasts, canvases, camera snapshots, custom graphics, and colour, font and transform
 * helpers. The expected numbers follow from a default 1080 by 1920 screen, which the raycast
 * test's centre point of (540, 960) shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaVel;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class DorsaVelWidgetTests : PlayerTest
{
    [Fact]
    public void GuiRoot_LoadsTheRootAndFitsTheDesignToTheScreen()
    {
        // The first read finds or loads the root, and the second read must return the same object,
        // so the root is cached after its first use.
        var root = DorsaVelManager.GuiRoot;
        Assert.Equal("DorsaVelRoot", root.name);
        Assert.Same(root, DorsaVelManager.GuiRoot);
        // The screen is 1080 by 1920, a touch wider than 750 by 1334, so the height stays 1334 and
        // the width follows the aspect: 1334 × 1080 / 1920 = 750.375.
        Assert.Equal(1334f, root.Height);
        Assert.Equal(750.375f, root.Width, 3);
        Assert.Equal(root.Size, root.RootCanvas.SizeDelta);
        // Anchors are measured from the root centre, so TopLeft is (−750.375 / 2, 1334 / 2) and
        // Bottom is (0, −1334 / 2).
        Assert.Equal(new Vector2(-375.1875f, 667f), DorsaVelManager.GetAnchorPos(DorsaVelManager.AnchorType.TopLeft));
        Assert.Equal(new Vector2(0, -667f), DorsaVelManager.GetAnchorPos(DorsaVelManager.AnchorType.Bottom));

        // A taller screen keeps the width and grows the height; a root already in the scene is used.
        HostLoop.Reset();
        Screen.SetResolution(1080, 2340, true);
        var sceneRoot = Prefabs.Scene(Prefabs.Root()).GetComponent<DorsaVelRoot>();
        Assert.Same(sceneRoot, DorsaVelManager.GuiRoot);
        // On 1080 by 2340 the width stays 750 and the height becomes 750 × 2340 / 1080 = 1625.
        Assert.Equal(new Vector2(750, 1625), sceneRoot.Size);
    }

    [Fact]
    public void Create_ClonesEachTemplateUnderTheParentOnItsLayer()
    {
        var parent = DorsaVelManager.CreateRect(DorsaVelManager.GuiRoot.WindowBase, "Parent");
        // The layer set here must be copied onto every widget created under this parent, which the
        // loop checks.
        parent.CachedObj.layer = 5;
        // Both ScrollView overloads are covered, one taking a widget parent and one a bare
        // Transform.
        var created = new DorsaVelRect[]
        {
            DorsaVelManager.CreateRect(parent, "Rect"), DorsaVelManager.CreateEmpty(parent, "Empty"),
            DorsaVelManager.CreateRadarChart(parent, "RadarChart"), DorsaVelManager.CreateActor(parent, "Actor"),
            DorsaVelManager.CreateCanvas(parent, "Canvas"), DorsaVelManager.CreateImage(parent, "Image"),
            DorsaVelManager.CreateTexture(parent, "Texture"), DorsaVelManager.CreateText(parent, "Text"),
            DorsaVelManager.CreateImageText(parent, "ImageText"), DorsaVelManager.CreateInput(parent, "Input"),
            DorsaVelManager.CreateScrollbar(parent, "Scrollbar"), DorsaVelManager.CreateSlider(parent, "Slider"),
            DorsaVelManager.CreateScrollView(parent, "ScrollView"), DorsaVelManager.CreateScrollView(parent.CachedTran, "ScrollView2"),
        };
        foreach (var widget in created)
        {
            Assert.Same(parent.CachedTran, widget.CachedTran.parent);
            // Each name starts with the widget's type name less its DorsaVel prefix, so a
            // DorsaVelImage's name must start with Image.
            Assert.StartsWith(widget.GetType().Name.Substring("DorsaVel".Length), widget.Name);
            Assert.Equal(5, widget.CachedObj.layer);
            // Clones must already be active in the hierarchy when Create returns.
            Assert.True(widget.CachedObj.activeInHierarchy);
        }
        // Index 7 is the Text widget, which starts out with the manager's default font.
        Assert.Same(DorsaVelManager.DefaultFont, ((DorsaVelText)created[7]).Font);
        // Index 5 is the new Image, which must be a separate object from the root's own
        // ImageWidget.
        Assert.NotSame(DorsaVelManager.GuiRoot.ImageWidget, created[5]);
    }

    [Fact]
    public void GetMoudle_LoadsOnceAndHandsOutClonesWithOrderedCanvases()
    {
        // GetMoudle is expected to load a module named Shop from this registered path.
        Prefabs.Register("Dev/Gui/Shop", Prefabs.Moudle("Shop"));
        var root = DorsaVelManager.GuiRoot;
        // The first call passes sorting layer UI and order 4, and the second call relies on the
        // defaults.
        var first = DorsaVelManager.GetMoudle(root.WindowBase, "Shop", "UI", 4);
        var second = DorsaVelManager.GetMoudle(root.WindowBase, "Shop");

        // Two requests leave only one copy under CachedMoudles, so the prefab is loaded once and
        // each caller gets its own clone.
        Assert.Equal(1, root.CachedMoudles.CachedTran.childCount);
        Assert.NotSame(first, second);
        Assert.Equal("Shop", first.name);
        var canvases = first.GetComponentsInChildren<DorsaVelCanvas>();
        // The module's canvases take consecutive orders from the given start, 4 then 5, and the
        // module's own SortingOrder reports 6, one past the last canvas.
        Assert.Equal(new[] { ("UI", 4), ("UI", 5) }, canvases.Select(c => (c.SortingLayerName, c.SortingOrder)));
        Assert.Equal(6, first.SortingOrder);
        // The editor step names the second "Btn" "Btn_1", and Get finds the clone's own widget.
        Assert.Equal(-200f, first.Get("Btn_1").CachedTran.localPosition.y);
        // Btn sits two levels below this clone's root, which shows that Get searches the clone and
        // not the cached copy.
        Assert.Same(first.transform, first.Get("Btn").CachedTran.parent.parent);
        Assert.Null(first.Get("Missing"));

        // An unknown name returns null and logs the error text checked below.
        Assert.Null(DorsaVelManager.GetMoudle(root.WindowBase, "NoSuchMoudle"));
        Assert.Contains("cont find guiMoudle: NoSuchMoudle", Errors);
    }

    [Fact]
    public void Moudle_MakeNamesRepeatsInTurn()
    {
        var go = Prefabs.Node("Bag", DorsaVelManager.GuiRoot.WindowBase.CachedTran);
        go.AddComponent<DorsaVelRect>();
        var moudle = go.AddComponent<DorsaVelMoudle>();
        // Three siblings share the name Item (1), which Make must rewrite before Init builds the
        // name lookup.
        var items = Enumerable.Range(0, 3).Select(i => DorsaVelManager.CreateImage(go.transform, "Item (1)")).ToArray();
        moudle.Make(false, false);
        moudle.Init("Default", 0);
        // Item (1) becomes Item_1, and the later repeats get _1 and _2 appended in sibling order.
        Assert.Equal(new[] { "Item_1", "Item_1_1", "Item_1_2" }, items.Select(i => i.Name));
        // Get finds a widget by the name Make gave it.
        Assert.Same(items[2], moudle.Get("Item_1_2"));
    }

    [Fact]
    public void CommonWidget_MakeKeysAndNamesWidgetsStably()
    {
        var holder = DorsaVelManager.CreateRect(DorsaVelManager.GuiRoot.WindowBase, "Holder");
        var list = holder.CachedObj.AddComponent<DorsaVelCommonWidget>();
        var a = DorsaVelManager.CreateImage(holder, "A");
        var b = DorsaVelManager.CreateText(holder, "A");
        // Make walks the holder and then its children, keys them from 1 in that order and prefixes
        // each name with C_.
        list.Make("bag");

        // The second A becomes C_A_2, so this list numbers repeats from 2, whereas DorsaVelMoudle
        // starts them at _1.
        Assert.Equal(new[] { "C_Holder", "C_A", "C_A_2" }, list.Widgets.Select(w => w.Name));
        Assert.Equal(new[] { 1, 2, 3 }, list.Widgets.Select(w => w.Key));
        Assert.Same(b, list.Get(3));
        Assert.Same(holder, list.SelfRect);

        // Remaking after a child is added keeps the earlier keys and gives the new widget the next
        // key, 4.
        var c = DorsaVelManager.CreateRect(holder, "New");
        list.Make("bag");
        Assert.Same(a, list.Get(2));
        Assert.Same(c, list.Get(4));
        // Cached holds one entry per keyed widget, four here.
        Assert.Equal(4, list.Cached.Count);

        list.HideInHierarchy(true);
        Assert.Equal(HideFlags.HideInHierarchy, a.CachedObj.hideFlags);
        // Destroy removes the holder's own object, so Unity's overloaded null check on it passes.
        list.Destroy();
        Assert.True(holder == null);
    }

    /// <summary>
    /// Turns event data into the text that the events test logs: the press state, the drag position
    /// and delta, or update for any other data.
    /// </summary>
    static string Describe(DorsaVelEventData data)
    {
        if (data is DorsaVelPressData press) return "press " + press.isPress;
        if (data is DorsaVelDragData drag) return "drag " + drag.pos + drag.delta;
        return "update";
    }

    [Fact]
    public void Events_ReachTheHandlerBoundForEachType()
    {
        var log = new List<string>();
        // Each entry records the bound argument, the event data and the widget's x scale at call
        // time, which shows whether a button's press scale has been undone.
        Action<DorsaVelRect, object, DorsaVelEventData> record = (widget, argument, data) => log.Add(argument + ": " + Describe(data) + " " + widget.LocalScale.x);
        var parent = DorsaVelManager.GuiRoot.WindowBase;
        var press = DorsaVelManager.CreateImage(parent, "Press");
        press.SetEvent(DorsaVelEventType.OnPress, record, "press");
        var button = DorsaVelManager.CreateImage(parent, "Button");
        // The extra 0.9 is the scale the button shrinks to while it is held down.
        button.SetEvent(DorsaVelEventType.OnButton, record, "button", 0.9f);
        var click = DorsaVelManager.CreateImage(parent, "Click");
        click.SetEvent(DorsaVelEventType.OnClick, record, "click");
        var drag = DorsaVelManager.CreateImage(parent, "Drag");
        drag.SetEvent(DorsaVelEventType.OnDrag, record, "drag");
        var update = DorsaVelManager.CreateImage(parent, "Update");
        update.SetEvent(DorsaVelEventType.OnUpdate, record, "update", 0.1f);
        var time = DorsaVelManager.CreateImage(parent, "Time");
        time.SetEvent(DorsaVelEventType.OnTime, record, "time", 0.1f);

        // CallEvent sends a full press and release, so the press handler logs down and then up.
        DorsaVelManager.CallEvent(press.CachedObj, Vector2.zero);
        button.OnPointerDown(new PointerEventData(EventSystem.current));
        // Pointer down alone shrinks the button to the given scale and keeps z at 1.
        Assert.Equal(new Vector3(0.9f, 0.9f, 1), button.LocalScale);
        // When the button's handler runs on release its scale is back to 1, as the logged 1 shows.
        DorsaVelManager.CallEvent(button.CachedObj, Vector2.zero);
        DorsaVelManager.CallEvent(click.CachedObj, Vector2.zero);
        // The drag component passes the pointer's position and delta straight to the handler.
        drag.GetComponent<DorsaVelDragComponent>().OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(3, 4), delta = new Vector2(1, 0) });
        // Five frames of 0.06 seconds, 0.3 seconds in all, during which the OnUpdate widget logs
        // twice and the OnTime widget once.
        Frames(5, 0.06f);

        Assert.Equal(new[]
        {
            "press: press True 1", "press: press False 1", "button: press False 1", "click: press False 1",
            "drag: drag (3.0, 4.0)(1.0, 0.0) 1", "update: update 1", "time: update 1", "update: update 1",
        }, log);
    }

    [Fact]
    public void Events_IgnoreAWidgetThatIsGone()
    {
        int calls = 0;
        var widget = DorsaVelManager.CreateImage(DorsaVelManager.GuiRoot.WindowBase, "Gone");
        // One of each event kind, all bound to the same widget.
        var events = new DorsaVelEvent[] { new DorsaVelOnPress(), new DorsaVelOnButton(), new DorsaVelOnClick(), new DorsaVelOnDrag(), new DorsaVelOnUpdate(), new DorsaVelOnTime() };
        foreach (var item in events) item.Set((w, a, d) => calls++, widget, null, 0);
        // Once the widget is destroyed, every entry point must skip the handler, so calls stays at
        // 0.
        widget.Destroy();
        foreach (var item in events)
        {
            item.OnPress(new DorsaVelPressData(Vector2.zero, true));
            item.OnClick(new DorsaVelPressData(Vector2.zero, false));
            item.OnDrag(new DorsaVelDragData(Vector2.zero, Vector2.zero));
            item.Update();
        }
        Assert.Equal(0, calls);
    }

    [Fact]
    public void RaycastAll_HitsTheTopmostGraphicsUnderThePoint()
    {
        var parent = DorsaVelManager.GuiRoot.WindowBase;
        var back = DorsaVelManager.CreateImage(parent, "Back");
        // Back is enlarged to 200 by 200 so that it lies under the centre together with Front.
        back.SizeDelta = new Vector2(200, 200);
        var front = DorsaVelManager.CreateImage(parent, "Front");
        var deaf = DorsaVelManager.CreateImage(parent, "Deaf");
        // Deaf overlaps the centre but must not appear among the hits.
        deaf.RaycastTarget = false;
        var aside = DorsaVelManager.CreateEmpty(parent, "Aside");
        aside.CachedTran.localPosition = new Vector3(300, 0, 0);

        var centre = new Vector2(540, 960);
        // Hits are ordered topmost first, so Front, created later, comes before Back.
        Assert.Equal(new[] { "Front", "Back" }, DorsaVelManager.RaycastAll(centre).Select(g => g.name));
        // A 300-unit design offset is 300 × 1080 / 750.375 ≈ 431.8 screen pixels, which puts the
        // point on Aside, so an Empty graphic still takes raycasts.
        Assert.Equal(new[] { "Aside" }, DorsaVelManager.RaycastAll(new Vector2(540 + 300 * 1080 / 750.375f, 960)).Select(g => g.name));
        // With no hit, RaycastAll returns null rather than an empty array.
        Assert.Null(DorsaVelManager.RaycastAll(new Vector2(10, 10)));

        // Both switches act on the current EventSystem's enabled flag.
        DorsaVelManager.DisableAllAction();
        Assert.False(EventSystem.current.enabled);
        DorsaVelManager.EnableAllAction();
        Assert.True(EventSystem.current.enabled);
    }

    [Fact]
    public void ScrollViewItem_ForwardsDragsToItsView()
    {
        var view = DorsaVelManager.CreateScrollView(DorsaVelManager.GuiRoot.WindowBase, "List");
        var item = DorsaVelManager.CreateImage(view, "Item");
        // Add returns the existing forwarder when the item already has one.
        var forwarder = ScrollViewItem.Add(item, view);
        Assert.Same(forwarder, ScrollViewItem.Add(item, view));
        var drag = new PointerEventData(EventSystem.current) { delta = new Vector2(0, 30) };

        // The full drag cycle runs, and the final OnDrag comes after OnEndDrag and must not move
        // the content.
        forwarder.OnInitializePotentialDrag(drag);
        forwarder.OnBeginDrag(drag);
        forwarder.OnDrag(drag);
        forwarder.OnEndDrag(drag);
        forwarder.OnDrag(drag);
        // Only the single in-drag delta of 30 reached the scroll content.
        Assert.Equal(30f, view.GetComponent<GUIScrollRect>().content.localPosition.y);
    }

    [Fact]
    public void Canvas_PassesPropertiesAndManagesItsGroup()
    {
        var canvas = DorsaVelManager.CreateCanvas(DorsaVelManager.GuiRoot.WindowBase, "Layer");
        canvas.SortingLayerName = "Top";
        canvas.SortingOrder = 3;
        canvas.OverrideSorting = true;
        canvas.PlaneDistance = 50;
        // The wrapper's setters must write through to the underlying Unity Canvas.
        var inner = canvas.GetComponent<Canvas>();
        Assert.Equal(("Top", 3, true, 50f), (inner.sortingLayerName, inner.sortingOrder, inner.overrideSorting, inner.planeDistance));
        // A nested canvas reports the root's canvas and camera.
        Assert.Same(DorsaVelManager.GuiRoot.RootCanvas, canvas.RootCanvas);
        Assert.Same(DorsaVelManager.GuiRoot.Camera, canvas.WorldCamera);

        // AddCanvasGroup returns the same group until DelCanvasGroup destroys it, and the next
        // call then creates a new one.
        var group = canvas.AddCanvasGroup();
        Assert.Same(group, canvas.AddCanvasGroup());
        canvas.DelCanvasGroup();
        Assert.True(group == null);
        Assert.NotSame(group, canvas.AddCanvasGroup());

        canvas.SetFullSize();
        // SetFullSize makes the canvas two units larger than the root in each dimension.
        Assert.Equal(DorsaVelManager.GuiRoot.Size + new Vector2(2, 2), canvas.SizeDelta);
    }

    [Fact]
    public void SetCameraTexure_KeepsASnapshotPerKey()
    {
        var root = DorsaVelManager.GuiRoot;
        root.SetCameraTexure("bag", true, false);
        var texture = root.GetComponentsInChildren<GUICameraTexture>()[0];
        var snapshot = (RenderTexture)texture.texture;
        // The snapshot is four fifths of the 1080 by 1920 screen: 864 by 1536.
        Assert.Equal((864, 1536), (snapshot.width, snapshot.height));
        Assert.Equal("GuassianBlur(Clone)", texture.material.name);
        // The camera is left without a target texture after the capture.
        Assert.Null(root.Camera.targetTexture);

        root.SetCameraTexure("bag", false, false);
        Assert.False(texture.gameObject.activeSelf);
        root.SetCameraTexure("bag", true, true);
        // Showing bag again reuses the snapshot taken for that key.
        Assert.Same(snapshot, texture.texture);
        root.SetCameraTexure("shop", true, false);
        // A new key gets its own snapshot and shows the texture again.
        Assert.NotSame(snapshot, texture.texture);
        Assert.True(texture.gameObject.activeSelf);
    }

    [Fact]
    public void RadarChart_DrawsAxesScaledToTheRect()
    {
        var chart = DorsaVelManager.CreateRadarChart(DorsaVelManager.GuiRoot.WindowBase, "Chart");
        chart.SizeDelta = new Vector2(200, 300);
        chart.Values = new[] { 1f, 0.5f, 1f, 0.5f };
        // The radius is half the smaller side times FillPercent, min(200, 300) / 2 × 0.8 = 80, so
        // a value of 1 reaches 80 and a value of 0.5 reaches 40.
        chart.FillPercent = 0.8f;
        chart.LineColor = new Color(1, 0, 0);
        chart.LineWidth = 2;
        chart.LineLength = 100;
        Canvas.ForceUpdateCanvases();
        var graphic = chart.GetComponent<GUIRadarChart>();
        // A filled chart is a centre vertex plus one vertex per value, and four triangles make 12
        // indices.
        Assert.Equal(5, graphic.BuiltVertices.Count);
        // Axis 0 points up and axis 1 to the right.
        Assert.Equal(new Vector2(0, 80), (Vector2)graphic.BuiltVertices[1].position);
        Assert.Equal(40f, graphic.BuiltVertices[2].position.x, 3);
        Assert.Equal(12, graphic.BuiltIndices.Count);

        chart.IsFill = false;
        chart.UseStateLine = true;
        chart.AngleOffset = 90;
        Canvas.ForceUpdateCanvases();
        // Unfilled with state lines, each of the four axes becomes a quad of four vertices, 16 in
        // all, coloured with LineColor.
        Assert.Equal(16, graphic.BuiltVertices.Count);
        Assert.Equal(255, graphic.BuiltVertices[0].color.r);
        Assert.Equal(0, graphic.BuiltVertices[0].color.g);
        // AngleOffset 90 turns the first axis onto +x, so its far corner sits at LineLength 100
        // and half of LineWidth 2 below the axis.
        Assert.Equal(100f, graphic.BuiltVertices[2].position.x, 3);
        Assert.Equal(-1f, graphic.BuiltVertices[2].position.y, 3);
    }

    [Fact]
    public void Graphics_GradientEmptyAndContentlessGraphics()
    {
        var parent = DorsaVelManager.GuiRoot.WindowBase;
        var text = DorsaVelManager.CreateText(parent, "Title");
        var gradient = text.CachedObj.AddComponent<TextGradient>();
        // The gradient colours are private fields, so they are set through Prefabs.Set.
        Prefabs.Set(gradient, "m_TopColor", (Color32)new Color(1, 0, 0));
        Prefabs.Set(gradient, "m_BottomColor", (Color32)new Color(0, 0, 1));
        text.GetComponent<Text>().text = "AB";
        var empty = DorsaVelManager.CreateEmpty(parent, "Empty");
        var image = DorsaVelManager.CreateImage(parent, "Image").GetComponent<GUIImage>();
        var texture = DorsaVelManager.CreateTexture(parent, "Texture").GetComponent<GUITexture>();
        var camera = DorsaVelManager.GuiRoot.GetComponentsInChildren<GUICameraTexture>(true)[0];
        Canvas.ForceUpdateCanvases();

        var glyphs = text.GetComponent<Text>().BuiltVertices;
        // Two glyphs give eight vertices.
        Assert.Equal(8, glyphs.Count);
        // For each glyph the first two vertices take the top colour (red 255) and the last two
        // take the bottom colour (red 0), with vertex 0 above vertex 3.
        Assert.Equal(new byte[] { 255, 255, 0, 0, 255, 255, 0, 0 }, glyphs.Select(v => v.color.r));
        Assert.True(glyphs[0].position.y > glyphs[3].position.y);

        var none = empty.GetComponent<GUIEmpty>();
        // GUIEmpty builds no geometry and has no texture or material.
        Assert.Empty(none.BuiltVertices);
        Assert.Equal(new object[] { null, null, null }, new object[] { none.mainTexture, none.material, none.materialForRendering });
        // Without a sprite or texture, the image and texture graphics report no texture and no
        // render material.
        Assert.Equal(new object[] { null, null, null, null }, new object[] { image.mainTexture, image.materialForRendering, texture.mainTexture, texture.materialForRendering });
        // An image without a sprite still builds its four-vertex quad.
        Assert.Equal(4, image.BuiltVertices.Count);

        image.sprite = new Sprite();
        texture.texture = new RenderTexture(2, 2, 0);
        // Once assigned, mainTexture is the sprite's texture or the render texture itself.
        Assert.Same(image.sprite.texture, image.mainTexture);
        Assert.Same(texture.texture, texture.mainTexture);
        Assert.NotNull(texture.materialForRendering);
        camera.rectTransform.sizeDelta = texture.rectTransform.sizeDelta;
        camera.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
        // The camera texture, given the same size as the texture graphic, builds the same vertex
        // positions.
        Assert.Equal(texture.BuiltVertices.Select(v => v.position), camera.BuiltVertices.Select(v => v.position));
    }

    [Fact]
    public void Colours_EncodeAndDecode()
    {
        var orange = new Color(1, 0.5f, 0);
        // 0.5 × 255 = 127.5 rounds to 128, which is 0x80, so the colour packs as red, green and
        // blue into 0xFF8000.
        Assert.Equal(0xFF8000, DorsaVelManager.ColorToInt(orange));
        Assert.Equal("FF8000", DorsaVelManager.EncodeColor(orange));
        // −1 comes out as six F digits, so only the low 24 bits are printed.
        Assert.Equal("FFFFFF", DorsaVelManager.DecimalToHex(-1));
        // A 0x prefix is accepted and a fourth pair is read as alpha: 0x80 / 255 = 128 / 255.
        var back = DorsaVelManager.HexToColor("0xFF800080");
        Assert.Equal((1f, 128 / 255f, 0f, 128 / 255f), (back.r, back.g, back.b, back.a));
        // With six digits, alpha defaults to 1, and a pair that is not hex reads as 0.
        Assert.Equal(1f, DorsaVelManager.HexToColor("zz8000").a);
        Assert.Equal(0f, DorsaVelManager.HexToColor("zz8000").r);
    }

    [Fact]
    public void FontsAndMaterials_ComeThroughTheOperator()
    {
        // The default font is simhei, and GetFont returns that same object by name, or null for an
        // unknown name.
        Assert.Equal("simhei", DorsaVelManager.DefaultFont.name);
        Assert.Same(DorsaVelManager.DefaultFont, DorsaVelManager.GetFont("simhei"));
        Assert.Null(DorsaVelManager.GetFont("NoSuchFont"));
        Assert.Equal("GrayUI(Clone)", DorsaVelManager.GrayMaterial.name);
        // Each read of GrayMaterial gives a new clone.
        Assert.NotSame(DorsaVelManager.GrayMaterial, DorsaVelManager.GrayMaterial);
        Assert.Equal(new[] { "GuideHole(Clone)", "GuideRectHole(Clone)", "GuassianBlur(Clone)" },
            new[] { DorsaVelManager.HoleMaterial.name, DorsaVelManager.HoleRectMaterial.name, DorsaVelManager.BlurMaterial.name });

        // Replacing Operator redirects loading, so ActorPool.Pop loads Spark through the new
        // operator.
        var other = new CountingOperator();
        DorsaVelManager.Operator = other;
        Prefabs.Register("Actor/Spark", new GameObject("Spark"));
        ActorPool.Pop("Spark");
        Assert.Equal(new[] { "Spark" }, other.Loads);
    }

    [Fact]
    public void Transforms_ChangeParentSetLayerAndParentLookup()
    {
        var root = DorsaVelManager.GuiRoot;
        var holder = DorsaVelManager.CreateCanvas(root.WindowBase, "Holder");
        // SetLayer puts the holder on layer 5.
        DorsaVelManager.SetLayer(holder.CachedTran, 5);
        var child = DorsaVelManager.CreateRect(root.WindowBase, "Child");
        var grandChild = DorsaVelManager.CreateRect(child, "GrandChild");
        child.CachedTran.localPosition = new Vector3(10, 20, 0);

        // ChangeParent keeps the local position and copies the new parent's layer down the moved
        // subtree.
        DorsaVelManager.ChangeParent(child.CachedTran, holder.CachedTran);
        Assert.Same(holder.CachedTran, child.CachedTran.parent);
        Assert.Equal(new Vector3(10, 20, 0), child.CachedTran.localPosition);
        Assert.Equal(5, grandChild.CachedObj.layer);
        // The search starts above the given transform: from holder itself it skips holder and
        // finds the root canvas.
        Assert.Same(holder, DorsaVelManager.GetComponentInParent<DorsaVelCanvas>(grandChild.CachedTran));
        Assert.Same(root.RootCanvas, DorsaVelManager.GetComponentInParent<DorsaVelCanvas>(holder.CachedTran));
        // Returns null when no ancestor has the component.
        Assert.Null(DorsaVelManager.GetComponentInParent<DorsaVelMoudle>(grandChild.CachedTran));

        // A null parent detaches the transform to the scene root.
        DorsaVelManager.ChangeParent(child.CachedTran, null);
        Assert.Null(child.CachedTran.parent);
    }
}
