using System.Collections.Generic;
using System.Linq;
using DorsaVel;
using Host;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class DorsaVelAssetTests : PlayerTest
{
    [Fact]
    public void Icons_LoadFromAtlasesSingleFilesAndDynamicAtlases()
    {
        // Setting Pending holds the dynamic atlas load back until the test runs it, so the
        // in-between state can be checked.
        var op = new CountingOperator { Pending = new List<System.Action>() };
        DorsaVelManager.Operator = op;
        var parent = DorsaVelManager.GuiRoot.WindowBase;
        var atlasIcon = DorsaVelManager.CreateImage(parent, "Atlas");
        atlasIcon.SpriteName = "icon_a";
        var single = DorsaVelManager.CreateImage(parent, "Single").GetComponent<GUIImage>();
        single.SpriteName = "icon_single";
        var dynamic = DorsaVelManager.CreateImage(parent, "Dynamic").GetComponent<GUIImage>();
        dynamic.SpriteName = "icon_dynamic";

        Assert.Equal("icon_a", atlasIcon.GetComponent<GUIImage>().sprite.name);
        Assert.Equal("icon_single", single.sprite.name);
        // The default icon shows while the dynamic atlas loads, then the icon asked for.
        Assert.Equal(("icon_dynamic", "icon_a"), (dynamic.SpriteName, dynamic.sprite.name));
        // Running the queued loads finishes the dynamic atlas, and the image switches from the
        // default icon to its own.
        op.Pending.ForEach(load => load());
        Assert.Equal("icon_dynamic", dynamic.sprite.name);
        // The atlas directory common is read once, for icon_a, and the single icon is read under
        // its own name; the dynamic atlas is not in this list.
        Assert.Equal(new[] { "common", "icon_single" }, op.Loads);
        // icon_b's size comes from the icon config as 128 by 32, while an unknown name falls back
        // to 100 by 100.
        Assert.Equal((128f, 32f, 100f, 100f), (DorsaVelManager.GetImageWidth("icon_b"), DorsaVelManager.GetImageHeight("icon_b"),
            DorsaVelManager.GetImageWidth("no_such_icon"), DorsaVelManager.GetImageHeight("no_such_icon")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void Icons_UnknownIconOrMissingSpriteGivesEmpty()
    {
        var parent = DorsaVelManager.GuiRoot.WindowBase;
        var image = DorsaVelManager.CreateImage(parent, "Image");
        image.SpriteName = "icon_a";
        image.SpriteName = "no_such_icon";
        // An unknown name clears both the name and the sprite rather than keeping icon_a, and it
        // logs the error checked next.
        Assert.Equal("", image.SpriteName);
        Assert.Null(image.GetComponent<GUIImage>().sprite);
        Assert.Contains("cont find icon::no_such_icon", Errors);

        // Replacing the common prefab with one that holds only icon_a, then cleaning the pool,
        // makes the next lookup read the new atlas, where icon_b is missing.
        Prefabs.Register("Dev/Icons/common", Prefabs.Atlas(new[] { "icon_a" }));
        ImagePool.Clean();
        image.SpriteName = "icon_a";
        image.SpriteName = "icon_b";
        Assert.Equal("", image.SpriteName);
        Assert.Contains("cont find sprite in atlas!!! icon_b, assetName:common", Errors);

        var atlas = Object.Instantiate(Resources.Load<GameObject>("Dev/Icons/common")).GetComponent<DorsaVelAtlas>();
        Assert.Equal("icon_a", atlas.Get("icon_a").name);
        atlas.Clear();
        Assert.Null(atlas.Get("icon_a"));
        // Cleared before it was ever read, too.
        atlas = Object.Instantiate(Resources.Load<GameObject>("Dev/Icons/common")).GetComponent<DorsaVelAtlas>();
        atlas.Clear();
        Assert.Null(atlas.Get("icon_a"));
    }

    [Fact]
    public void Icons_CheckUnLoadReleasesTheOldestUnusedUntilUnderTheLimit()
    {
        var op = new CountingOperator
        {
            IconConfig = @"{ ""icon_a"": { ""isA"": true, ""dir"": ""common"", ""w"": 4096, ""h"": 4096, ""nD"": false },
                ""icon_dynamic"": { ""isA"": true, ""dir"": ""dynamic"", ""w"": 4096, ""h"": 4096, ""nD"": false },
                ""icon_single"": { ""isA"": false, ""dir"": ""single"", ""w"": 1024, ""h"": 1024, ""nD"": true } }",
        };
        DorsaVelManager.Operator = op;
        var names = new[] { "icon_a", "icon_dynamic", "icon_single" };
        foreach (var name in names)
        {
            // A frame before each image gives the three loads different ages, with icon_a's atlas
            // the oldest; OnDestroyImage then leaves each of them unused.
            Frames(1);
            var image = DorsaVelManager.CreateImage(DorsaVelManager.GuiRoot.WindowBase, name).GetComponent<GUIImage>();
            image.SpriteName = name;
            DorsaVelManager.OnDestroyImage(image);
        }

        // CheckUnLoad releases only the common atlas, so only it has to be loaded again, whereas
        // Clean releases everything and all three load anew.
        ImagePool.CheckUnLoad();
        op.Loads.Clear();
        DorsaVelManager.PrevLoadImage(names);
        Assert.Equal(new[] { "common" }, op.Loads);

        ImagePool.Clean();
        op.Loads.Clear();
        DorsaVelManager.PrevLoadImage(names);
        Assert.Equal(new[] { "common", "dynamic", "icon_single" }, op.Loads);
    }

    [Fact]
    public void FrameSprite_StepsThroughItsSpriteNames()
    {
        var image = DorsaVelManager.CreateImage(DorsaVelManager.GuiRoot.WindowBase, "Anim");
        Frames(1);
        var frames = image.CachedObj.AddComponent<DorsaVelFrameSprite>();
        frames.Set(new[] { "icon_a", "icon_b" }, 0.1f);
        var shown = new List<string>();
        // Two 0.06 s frames add up to 0.12 s and pass the 0.1 s interval while one frame does not,
        // so each name shows for two frames and the pair repeats every four.
        for (int i = 0; i < 7; i++)
        {
            Frames(1, 0.06f);
            shown.Add(image.SpriteName);
        }
        Assert.Equal(new[] { "icon_a", "icon_a", "icon_b", "icon_b", "icon_a", "icon_a", "icon_b" }, shown);
        // Fewer names than the frame reached: the next frame wraps to the first.
        frames.Set(new[] { "icon_single" }, 0.1f);
        Frames(2, 0.06f);
        Assert.Equal("icon_single", image.SpriteName);
    }

    [Fact]
    public void Effects_LoadSortedFromTheNearestCanvasAndFittedToPlayTime()
    {
        var fx = new GameObject("Fx");
        Resources.Register("Actor/Fx", fx);
        fx.AddComponent<Renderer>();
        var main = fx.AddComponent<ParticleSystem>().main;
        main.duration = 2;
        main.startDelayMultiplier = 0.5f;
        main.startLifetimeMultiplier = 1.5f;
        Prefabs.Add<Canvas>("Inner", fx.transform);

        var canvas = DorsaVelManager.CreateCanvas(DorsaVelManager.GuiRoot.WindowBase, "Layer");
        canvas.SortingLayerName = "UI";
        canvas.SortingOrder = 7;
        var actor = DorsaVelManager.CreateActor(DorsaVelManager.CreateRect(canvas, "Holder"), "Actor");
        // Asking for 3 s stretches the 2 s system by a factor of 1.5, so the delay of 0.5 becomes
        // 0.75 and the lifetime of 1.5 becomes 2.25.
        actor.LoadEffect("Fx", 3);

        var effect = actor.CachedTran.GetChild(0).gameObject;
        var renderer = effect.GetComponent<Renderer>();
        var inner = effect.GetComponentsInChildren<Canvas>()[0];
        // The Renderer and the nested canvas take the UI layer and order 7 from the Layer canvas
        // above the actor, and the nested canvas turns overrideSorting on to use them.
        Assert.Equal(("UI", 7, true, "UI", 7), (renderer.sortingLayerName, renderer.sortingOrder, inner.overrideSorting, inner.sortingLayerName, inner.sortingOrder));
        var particles = effect.GetComponent<ParticleSystem>();
        Assert.Equal((3f, 0.75f, 2.25f, true), (particles.main.duration, particles.main.startDelayMultiplier, particles.main.startLifetimeMultiplier, particles.isPlaying));
        // The source prefab keeps its 2 s, so only the instance was fitted.
        Assert.Equal(2f, fx.GetComponent<ParticleSystem>().main.duration);

        actor.SetEffectSortingLayer("Top", 9);
        Assert.Equal(("Top", 9, "Top", 9), (renderer.sortingLayerName, renderer.sortingOrder, inner.sortingLayerName, inner.sortingOrder));
        actor.SetFullSize(30);
        Assert.Equal((Vector2.zero, Vector3.one * 100), (actor.SizeDelta, actor.LocalScale));
        actor.DestroyEffect();
        Assert.True(effect == null);

        DorsaVelManager.DestroyAllChildActor(canvas);
        Assert.True(actor == null);
    }

    [Fact]
    public void ActorPool_CheckClearDropsTheOldestUnpinned()
    {
        var op = new CountingOperator();
        DorsaVelManager.Operator = op;
        var names = Enumerable.Range(0, 12).Select(i => "Fx" + i).ToArray();
        // Fx0 is popped first with the pin flag, then a frame passes before each other name so
        // that their ages differ.
        foreach (var name in names) Prefabs.Register("Actor/" + name, new GameObject(name));
        ActorPool.Pop(names[0], true);
        foreach (var name in names.Skip(1))
        {
            Frames(1);
            ActorPool.Pop(name);
        }

        ActorPool.CheckClear();
        op.Loads.Clear();
        foreach (var name in names) Assert.Equal(name, ActorPool.Pop(name).name);
        // Only Fx1 and Fx2, the two oldest unpinned entries, have to load again; Fx0 is older
        // still but stays, because it is pinned.
        Assert.Equal(new[] { "Fx1", "Fx2" }, op.Loads);

        // Clean drops pinned entries too, so Fx0 loads again, and a name that was never registered
        // gives null.
        ActorPool.Clean();
        op.Loads.Clear();
        ActorPool.Pop("Fx0");
        Assert.Equal(new[] { "Fx0" }, op.Loads);
        Assert.Null(ActorPool.Pop("NoSuchEffect"));
    }

    [Fact]
    public void Spine_DrivesTheEffectsSkeleton()
    {
        var fx = new GameObject("Hero", typeof(RectTransform));
        Resources.Register("Actor/Hero", fx);
        var skeleton = fx.AddComponent<SkeletonGraphic>();
        skeleton.boneNames = new[] { "root", "hand" };
        skeleton.skinNames = new[] { "default", "red" };
        skeleton.animationNames = new[] { "idle", "attack" };
        skeleton.animationDurations = new[] { 1f, 0.5f };

        var actor = DorsaVelManager.CreateActor(DorsaVelManager.GuiRoot.WindowBase, "Hero");
        // With no effect loaded there is no skeleton yet, so setting an animation gives null.
        Assert.Null(actor.SkeletonSetAnimation("idle"));
        actor.LoadEffect("Hero");
        var events = new List<string>();
        actor.SkeletonOnStart(e => events.Add("start"));
        actor.SkeletonOnComplete(e => events.Add("complete"));
        actor.SkeletonOnInterrupt(e => events.Add("interrupt"));
        actor.SkeletonOnEnd(e => events.Add("end"));
        actor.SkeletonOnDispose(e => events.Add("dispose"));

        var attack = actor.SkeletonSetAnimation("attack", 0, false);
        Assert.Same(attack, actor.SkeletonGetAnimation(0));
        // The 40 frames let the 0.5 s non-looping attack finish, which fires complete.
        Frames(40);
        actor.SkeletonSetAnimation("idle", 0, true, false);
        actor.SkeletonSetEmptyAnimation(0.2f);
        // Replacing attack with idle gives interrupt, end and dispose for attack and then start
        // for idle; the empty animation then ends and disposes idle and starts itself.
        Assert.Equal(new[] { "start", "complete", "interrupt", "end", "dispose", "start", "end", "dispose", "start" }, events);

        actor.SkeletonChangeSkin("red");
        Assert.Equal("red", actor.SkeletonGetGraphic().Skeleton.Skin);
        actor.SkeletonColor = new Color(1, 0, 0);
        // The graphic takes the color that was set, while reading SkeletonColor back gives white.
        Assert.Equal((new Color(1, 0, 0), Color.white), (actor.SkeletonGetGraphic().color, actor.SkeletonColor));

        var sword = new GameObject("Sword");
        Assert.Equal("hand", actor.SkeletonFollowerGraphic(sword, "hand").boneName);
        // An unknown bone still returns the sword's existing follower and logs the error.
        Assert.Same(sword.GetComponent<BoneFollowerGraphic>(), actor.SkeletonFollowerGraphic(sword, "tail"));
        Assert.Contains("FollowerGraphic error!! Hero, obj:Sword", Errors);
    }

    [Fact]
    public void GetTweener_ReadsEachNameOnce()
    {
        var tweener = DorsaVelManager.GetTweener("PopIn");
        Assert.Equal("scale", tweener["type"].ToString());
        // A second call returns the same object, so each name's definition is read only once.
        Assert.Same(tweener, DorsaVelManager.GetTweener("PopIn"));

        var missing = DorsaVelManager.GetTweener("NoSuchTweener");
        Assert.Same(missing, DorsaVelManager.GetTweener("NoSuchTweener"));
        // A missing name is cached as well, so its error is logged only once over the two calls.
        Assert.Equal(1, Errors.Count(e => e == "cont find tweener:NoSuchTweener"));
    }
}
