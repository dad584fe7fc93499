/*
 * Checks the small helper library: random ids, list shuffling, date formatting, parsing and
 * elapsed-time wording, a keyed event, layer masks and world bounds, Automator path building, and
 * a component pool that grows and takes items back. Tests that touch layers, scenes or components
 * run inside a TestWorld; the rest need no host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utility.Events;
using Xunit;

public class LibraryTests {
    [Fact]
    public void IdsAreLowercaseAlphanumericOfTheAskedLength() {
        // With no argument the length is 16, made of lowercase letters and digits only.
        Assert.Matches("^[a-z0-9]{16}$", ID.GenerateAlphanumeric());
        Assert.Equal(5, ID.GenerateAlphanumeric(5).Length);
        // Ids are random, so two calls in a row differ.
        Assert.NotEqual(ID.GenerateAlphanumeric(), ID.GenerateAlphanumeric());
    }

    [Fact]
    public void ShuffleKeepsEveryItem() {
        var list = Enumerable.Range(0, 50).ToList();
        list.Shuffle();
        Assert.Equal(Enumerable.Range(0, 50), list.OrderBy(i => i));
        // Fifty items make it all but impossible for a shuffle to leave them in order, so a
        // NotEqual is a fair check that they moved.
        Assert.NotEqual(Enumerable.Range(0, 50), list);
    }

    [Fact]
    public void TimeHelperFormatsParsesAndTellsElapsedTime() {
        var time = new DateTime(2020, 4, 10, 12, 15, 0);
        Assert.Equal("Apr 10, 2020 12:15PM", TimeHelper.ParseableFormatDateTime(time));
        Assert.Equal("Apr 10, 2020 at 12:15pm", TimeHelper.ReadableFormatDateTime(time));
        Assert.Equal(time, TimeHelper.GetDateTimeForString("Apr 10, 2020 12:15PM"));
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under the French culture, the parseable text still parses back to the same time, so
        // parsing does not follow the current culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        try {
            Assert.Equal(time, TimeHelper.GetDateTimeForString(TimeHelper.ParseableFormatDateTime(time)));
        } finally {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        // 90 seconds reads as a minute ago, 30 hours is still counted in hours, 3 days and a
        // minute is 3 days, and 800 days is 2 years.
        Assert.Equal("a minute ago", TimeHelper.HumanElapsedTime(DateTime.Now.AddSeconds(-90)));
        Assert.Equal("30 hours ago", TimeHelper.HumanElapsedTime(DateTime.Now.AddHours(-30)));
        Assert.Equal("3 days ago", TimeHelper.HumanElapsedTime(DateTime.Now.AddDays(-3).AddMinutes(-1)));
        Assert.Equal("2 years ago", TimeHelper.HumanElapsedTime(DateTime.Now.AddDays(-800)));
    }

    [Fact]
    public void UtilityEventInvokesOneTargetOrAll() {
        var calls = new List<string>();
        // The constructor takes how to call one listener, and the listeners are keyed by target.
        var utilityEvent = new UtilityEvent<string, Action>(callback => callback());
        utilityEvent.AddListener("a", () => calls.Add("a"));
        utilityEvent.AddListener("b", () => calls.Add("b"));
        utilityEvent.InvokeForTarget("b");
        // A target with no listener is skipped without error. After b is removed, Invoke reaches
        // only a, which gives the order b then a.
        utilityEvent.InvokeForTarget("missing");
        utilityEvent.RemoveListener("b");
        utilityEvent.Invoke();
        Assert.Equal(new[] { "b", "a" }, calls);
    }

    [Fact]
    public void LayerMasksAndWorldDepth() {
        using (new TestWorld()) {
            LayerMask floors = LayerMask.GetMask("Floors");
            // A mask with one layer maps back to that layer's index.
            Assert.Equal(Scenes.FloorsLayer, floors.MaskToLayer());
            Assert.Equal(new[] { "Floors", "Surfaces" }, ((LayerMask)LayerMask.GetMask("Floors", "Surfaces")).MaskToNames());
            // The world spans x from -4 to 6, y from 0 to 5, and z from 10 to 20.
            World.Initialize(floors, LayerMask.GetMask("Surfaces"), null, new Vector3(-4, 0, 10), new Vector3(6, 5, 20));
            // A y of 2.5 gives a z of 15 and a y of -1 gives 12.
            Assert.Equal(15f, World.CalculateZIndexForY(2.5f));
            Assert.Equal(12f, World.CalculateZIndexForY(-1f));
            Assert.Equal(Scenes.SurfacesLayer, World.SurfaceLayer);
            Assert.Equal((-4f, 6f, 0f, 5f), (World.GetWorldLeftEdge(), World.GetWorldRightEdge(), World.GetBottomOfTheWorld(), World.GetTopOfTheWorld()));
        }
    }

    [Fact]
    public void AutomatorContextBuildsBothPathStyles() {
        // From an absolute Assets folder, the prefab and sprite roots come out absolute, while the
        // characters and components paths are relative to the project.
        var context = new AutomatorContext("/p/Assets");
        Assert.Equal("/p/Assets/Resources/Prefabs/Foo", context.GetPrefabSectionRoot("Foo"));
        Assert.Equal("Assets/Resources/Characters", context.CharactersPath);
        Assert.Equal("/p/Assets/Res/Sprites/", context.SpritesRoot);
        Assert.Equal("Assets/Res/Components", context.ComponentsPath);
    }

    /// <summary>
    /// Gives the generic pool a closed type so it can be added as a component.
    /// </summary>
    class TextPool : ObjectPool<Text> { }

    [Fact]
    public void ObjectPoolHandsOutGrowsAndRetires() {
        using (new TestWorld()) {
            TextPool pool = null;
            Host.Build(() => {
                var go = new GameObject("Pool");
                var prefab = new GameObject("Label");
                prefab.AddComponent<Text>();
                prefab.transform.parent = go.transform;
                pool = go.AddComponent<TextPool>();
                // A pool size of 2, with a prefab that sits under the pool object.
                Scenes.Set(pool, "poolSize", 2);
                Scenes.Set(pool, "prefab", prefab);
                Scenes.Set(pool, "parent", go);
            });
            var retired = new List<Text>();
            pool.OnRetiredEvent += retired.Add;
            var first = pool.GetNextAvailable();
            var second = pool.GetNextAvailable();
            // The third request goes beyond the pool size, so the pool grows. The new item keeps
            // the prefab's name, Label.
            var grown = pool.GetNextAvailable();
            Assert.Equal("Label", grown.name);
            Assert.Equal(3, pool.transform.childCount);
            Assert.Equal(3, new[] { first, second, grown }.Distinct().Count());
            // Retiring raises OnRetiredEvent once with the item, and the item is then the next one
            // handed out.
            pool.Retire(first);
            Assert.Same(first, retired.Single());
            Assert.Same(first, pool.GetNextAvailable());
        }
    }
}
