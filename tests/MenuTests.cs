/*
 * Checks the splash-to-menu flow, the menu's version label, parents modal and links, wide-screen
 * title scaling, the Toggle's image swap, and how the storage components rewrite saved
 * preferences. Each test runs inside its own TestWorld, drives frames and clicks through Host, and
 * reads results from scene objects or the captured log.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
    [Fact]
    public void SplashWaitsThenItsNavigatorLoadsTheMenu() {
        using (new TestWorld()) {
            Host.LoadScene("Splash");
            var events = 0;
            TestWorld.Object("Logo").GetComponent<SceneNavigator>().OnGoingToNavigateSceneEvent += () => events++;
            // The 0.9 s and 0.2 s steps bracket the navigation delay: the event must not fire by
            // 0.9 s, and it must fire exactly once by 1.1 s.
            Host.RunSeconds(0.9f);
            Assert.Equal(0, events);
            Host.RunSeconds(0.2f);
            Assert.Equal(1, events);
            // Indexing [0] fails the test if no Purchaser exists once the splash has navigated.
            Assert.NotNull(Object.FindObjectsOfType<Purchaser>()[0]);
            Assert.True(Host.Click("Play"));
            Host.Frame();
            Assert.NotEmpty(Object.FindObjectsOfType<GameLogic>());
        }
    }

    [Fact]
    public void MenuShowsVersionOpensLinksAndTheParentsModal() {
        using (var world = new TestWorld()) {
            Host.LoadScene("Menu");
            Host.Frame();
            Assert.Equal("v1.0.0", TestWorld.Object("Version").GetComponent<Text>().text);
            Assert.False(TestWorld.Object("Parents Modal").activeSelf);
            // Click returns false here, so Reset Storage is expected not to be clickable in the
            // menu as loaded.
            Assert.False(Host.Click("Reset Storage"));
            Assert.True(Host.Click("Parents"));
            Assert.True(TestWorld.Object("Parents Modal").activeSelf);
            Assert.True(Host.Click("Close Parents"));
            Assert.False(TestWorld.Object("Parents Modal").activeSelf);
            Host.Click("Website");
            Assert.Contains("OpenURL: https://example.com/play-world", world.Log);

            var link = TestWorld.Object("Website").GetComponent<Hyperlink>();
            // Private fields are set to switch on platform-specific URLs, and the assertion below
            // expects the Android URL to be chosen over the iOS one on this host.
            Scenes.Set(link, "usePlatformSpecificURLs", true);
            Scenes.Set(link, "androidURL", "https://example.com/android");
            Scenes.Set(link, "iOSURL", "https://example.com/ios");
            link.Open();
            Assert.Contains("OpenURL: https://example.com/android", world.Log);
            // The title keeps unit scale at the default 1920 by 1080 screen that TestWorld sets.
            Assert.Equal(Vector3.one, TestWorld.Object("Title").transform.localScale);
        }
    }

    [Fact]
    public void AspectRatioScalerScalesOnlyWideScreens() {
        using (new TestWorld()) {
            // The width is set before the scene loads so the title's scaler reads it, and the
            // title is then expected at 0.8 scale to three decimals.
            Screen.width = 2340;
            Host.LoadScene("Menu");
            Assert.Equal(0.8f, TestWorld.Object("Title").transform.localScale.x, 3);
        }
    }

    [Fact]
    public void ToggleShowsTheImageOfItsState() {
        using (new TestWorld()) {
            Toggle toggle = null;
            Host.Build(() => {
                toggle = new GameObject("Toggle").AddComponent<Toggle>();
                toggle.OnImage = new GameObject("On").AddComponent<Image>();
                toggle.OffImage = new GameObject("Off").AddComponent<Image>();
            });
            // A new Toggle starts off, with the Off image shown and the On image hidden.
            Assert.True(toggle.OffImage.gameObject.activeSelf);
            Assert.False(toggle.OnImage.gameObject.activeSelf);
            toggle.ToggleState();
            Assert.True(toggle.OnImage.gameObject.activeSelf);
            Assert.False(toggle.OffImage.gameObject.activeSelf);
            toggle.SetState(false);
            Assert.True(toggle.OffImage.gameObject.activeSelf);
        }
    }

    [Fact]
    public void StorageResetAndCompatibilityMigraterWorkOnSavedPreferences() {
        using (var world = new TestWorld()) {
            PlayerPrefs.SetInt("MusicIsOff", 1);
            PlayerPrefs.SetInt("Keep", 1);
            Host.Build(() => {
                var go = new GameObject("Storage");
                // The migrater is expected to write OldPurchase as 1, and the reset to delete only
                // the listed MusicIsOff key while leaving Keep.
                Scenes.Set(go.AddComponent<CompatibilityMigrater>(), "keysToSetTrue", new[] { "OldPurchase" });
                Scenes.Set(go.AddComponent<StorageReset>(), "keysToDelete", new List<string> { "MusicIsOff" });
            });
            Object.FindObjectsOfType<StorageReset>()[0].ResetStorage();
            PlayerPrefs.Save();
            var saved = File.ReadAllText(Path.Combine(world.SaveDir, "PlayerPrefs.json"));
            // The file is compared as an exact string, so key order and the string form of the int
            // values both matter.
            Assert.Equal("{\"Keep\":\"1\",\"OldPurchase\":\"1\"}", saved);
        }
    }
}
