/*
 * Checks purchasing from the store component up through the menu and game UI: prices and purchase
 * results, the Buy All and Restore buttons, the section unlock flow with its grown-up prompt and
 * age check, and the analytics calls a purchase makes. Purchasers are either built directly with
 * MakePurchaser or found in loaded scenes. StandInStore.Current completes purchases on demand, so
 * each test chooses when a payment arrives. Results are read from UI visibility, animator states,
 * saved preferences and the captured log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseTests {
    /// <summary>
    /// Builds a Purchaser whose ProductIdList holds the given section ids, with all_sections as the
    /// all-products id. The list is assigned inside the same Build callback that adds the
    /// component.
    /// </summary>
    static Purchaser MakePurchaser(params string[] sections) {
        Purchaser purchaser = null;
        Host.Build(() => {
            purchaser = new GameObject("Store").AddComponent<Purchaser>();
            var ids = ScriptableObject.CreateInstance<ProductIdList>();
            ids.productIds = sections.ToList();
            ids.allProductsId = "all_sections";
            purchaser.productIds = ids;
        });
        return purchaser;
    }

    [Fact]
    public void StoreAnswersUnpaidAndAPaidPurchaseIsKept() {
        using (new TestWorld()) {
            var purchaser = MakePurchaser("section_garden", "section_pond");
            var results = new List<string>();
            purchaser.OnPurchaseSuccessfulEvent.AddListener(() => results.Add("paid"));
            purchaser.OnPurchaseUnsuccessfulEvent.AddListener(() => results.Add("unpaid"));
            var restored = new List<bool>();
            // Restore is requested before the store has had a frame; the collected answers are
            // checked at the end.
            purchaser.RestorePurchases(restored.Add);
            // After one frame the store is initialized and prices come back formatted: $3 for a
            // whole amount rather than $3.00, and no price for an unknown id.
            Host.Frame();
            Assert.True(purchaser.IsInitialized());
            Assert.Equal("$2.99", purchaser.GetPrice("section_garden"));
            Assert.Equal("$3", purchaser.GetPrice("section_pond"));
            Assert.False(purchaser.HasPrice("section_lake"));

            purchaser.BuyProduct("section_garden");
            // Completing an unknown product is expected to raise the unsuccessful event twice and
            // leave section_garden unpurchased.
            StandInStore.Current.CompletePurchase("mystery");
            Assert.Equal(new[] { "unpaid", "unpaid" }, results);
            Assert.False(purchaser.IsPurchased("section_garden"));

            StandInStore.Current.CompletePurchase("section_garden");
            Assert.Equal("paid", results.Last());
            Assert.True(purchaser.IsPurchased("section_garden"));
            Assert.False(purchaser.IsPurchased("section_pond"));
            Assert.False(purchaser.UnlockedFullGame());
            Assert.True(purchaser.HasUnlockedAny());
            // HasUnlockedAny with no argument is true, but given a list holding only
            // section_garden it is false.
            Assert.False(purchaser.HasUnlockedAny(new List<string> { "section_garden" }));
            Assert.False(purchaser.PurchasedAdBlock());

            StandInStore.Current.CompletePurchase("section_pond");
            // Once both listed sections are bought, the full game counts as unlocked, and
            // IsPurchased is then true even for section_lake, which is not in the list.
            Assert.True(purchaser.UnlockedFullGame());
            Assert.True(purchaser.IsPurchased("section_lake"));
            purchaser.RestorePurchases(restored.Add);
            // Each of the two restore calls is expected to have answered false once.
            Assert.Equal(new[] { false, false }, restored);
        }
    }

    [Fact]
    public void BuyAllSectionsGoesOnceAnythingIsBought() {
        using (new TestWorld()) {
            Host.LoadScene("Menu");
            Host.Click("Parents");
            Host.Frame();
            Assert.True(Host.Click("Buy All"));
            // Clicking Buy All does not by itself mark all_sections purchased.
            Assert.False(Object.FindObjectsOfType<Purchaser>()[0].IsPurchased("all_sections"));
            Host.Click("Close Parents");
            // After section_garden is saved as bought and the menu is reloaded, Buy All is no
            // longer clickable.
            Utility.StorageHelper.SetBool("section_garden", true);
            Host.LoadScene("Menu");
            Host.Click("Parents");
            Host.Frame();
            Assert.False(Host.Click("Buy All"));
        }
    }

    [Fact]
    public void RestoreShowsPleaseWaitThenFailedOnThisPlatform() {
        using (new TestWorld()) {
            Host.LoadScene("Menu");
            Host.Click("Parents");
            var restore = Object.FindObjectsOfType<RestorePurchases>()[0];
            // Restore goes straight to the failed panel with Please Wait and Restored hidden, and
            // the component reads as destroyed by the next frame.
            restore.Restore();
            Assert.False(TestWorld.Object("Please Wait").activeSelf);
            Assert.True(TestWorld.Object("Restore Failed").activeSelf);
            Assert.False(TestWorld.Object("Restored").activeSelf);
            Host.Frame();
            Assert.False(restore);
        }
    }

    /// <summary>
    /// Solves the age check by reading its text as number, operator and number separated by spaces.
    /// A + adds and any other operator subtracts; "7 - 3" gives 4. It then clicks the parent of the
    /// " Text" label showing that answer.
    /// </summary>
    static void AnswerAgeCheck() {
        var question = TestWorld.Object("Age Check").GetComponent<Text>().text.Split(' ');
        int answer = int.Parse(question[0]) + (question[1] == "+" ? 1 : -1) * int.Parse(question[2]);
        var option = Object.FindObjectsOfType<Text>().First(t => t.name.EndsWith(" Text") && t.text == answer.ToString());
        Assert.True(Host.Click(option.transform.parent.name));
    }

    /// <summary>
    /// Uses activeInHierarchy, so an object counts as hidden when any parent is inactive.
    /// </summary>
    static bool Shown(string name) { return TestWorld.Object(name).activeInHierarchy; }

    [Fact]
    public void ASectionFlowEndsUnpaidAndTheSectionStaysLocked() {
        using (var world = new TestWorld()) {
            world.StartGame();
            var input = Object.FindObjectsOfType<InputHandler>()[0];
            Assert.False(Shown("Flower"));
            // While the section is locked, the fence sits on StaticBackground; once unlocked it is
            // on Foreground.
            Assert.Equal("StaticBackground", TestWorld.Object("Garden Fence").GetComponent<SpriteRenderer>().sortingLayerName);
            Assert.True(Host.Click("Unlock Garden"));
            Assert.True(Shown("Call Grownup"));
            // The grown-up prompt turns game input off and blocks a second Unlock Garden click
            // until the flow ends.
            Assert.False(input.EnableInputs);
            Assert.Contains("Audio: plays 'Call a grown-up'", world.Log);
            Assert.False(Host.Click("Unlock Garden"));
            Host.Click("Grownup Continue");
            Assert.False(Shown("Call Grownup"));
            AnswerAgeCheck();
            Assert.True(Shown("Buy Garden"));
            Assert.Equal("$2.99", TestWorld.Object("Garden Price").GetComponent<Text>().text);
            // The store does not complete this purchase, so Oops is shown. Closing it turns input
            // back on and lets Unlock Garden be clicked again, with the section still locked.
            Host.Click("Buy");
            Assert.True(Shown("Oops"));
            Assert.Contains("Audio: plays 'Oops'", world.Log);
            Host.Click("Oops OK");
            Assert.False(Shown("Oops"));
            Assert.True(input.EnableInputs);
            Assert.True(Host.Click("Unlock Garden"));
            Assert.False(Shown("Flower"));
        }
    }

    [Fact]
    public void ASectionWithNoPriceShowsTheErrorOverlay() {
        using (var world = new TestWorld()) {
            world.StartGame();
            // Pointing the section at section_lake, which has no price, makes the age check lead
            // to Oops instead of the buy panel.
            Scenes.Set(Object.FindObjectsOfType<LockedSection>()[0], "sectionId", "section_lake");
            Host.Click("Unlock Garden");
            Host.Click("Grownup Continue");
            AnswerAgeCheck();
            Assert.True(Shown("Oops"));
            Assert.False(Shown("Buy Garden"));
        }
    }

    [Fact]
    public void APaidSectionUnlocksAnimatesAndStaysUnlocked() {
        using (var world = new TestWorld()) {
            world.StartGame();
            Host.Click("Unlock Garden");
            Host.Click("Grownup Continue");
            AnswerAgeCheck();
            Host.Click("Buy");
            Host.Click("Oops OK");
            Host.Click("Unlock Garden");
            // The payment arrives after the first attempt ended in Oops and the prompt was
            // reopened. The unlock still applies, the prompt is hidden, and input is on.
            StandInStore.Current.CompletePurchase("section_garden");
            Assert.True(Shown("Flower"));
            Assert.True(Shown("Swing"));
            Assert.Equal("Foreground", TestWorld.Object("Garden Fence").GetComponent<SpriteRenderer>().sortingLayerName);
            Assert.True(TestWorld.Object("Garden Fence").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
            Assert.True(TestWorld.Object("Garden Lock").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Unlocking"));
            Assert.Contains("Audio: plays 'Section unlocked'", world.Log);
            // The unlock also logs the purchase, with price and currency, to the analytics
            // services.
            Assert.Contains("Fabric Answers: purchase 'section_garden' 2.99 USD", world.Log);
            Assert.Contains("Google Analytics: item 'IAP:section_garden'", world.Log);
            Assert.False(Shown("Call Grownup"));
            Assert.True(Object.FindObjectsOfType<InputHandler>()[0].EnableInputs);
            // The LockedSection is gone after 1.1 s, and a fresh StartGame keeps the section
            // unlocked.
            Host.RunSeconds(1.1f);
            Assert.Empty(Object.FindObjectsOfType<LockedSection>());

            world.StartGame();
            Assert.True(Shown("Flower"));
            Assert.Empty(Object.FindObjectsOfType<LockedSection>());
        }
    }

    [Fact]
    public void TheWrapperUnlocksOrRemovesItsChildSection() {
        using (var world = new TestWorld()) {
            world.StartGame();
            var wrapper = Object.FindObjectsOfType<LockedSectionWrapper>()[0];
            // Unlock shows the content at once and removes the LockedSection a frame later. In a
            // fresh game, Destroy removes it without showing the content.
            wrapper.Unlock();
            Assert.True(Shown("Flower"));
            Host.Frame();
            Assert.Empty(Object.FindObjectsOfType<LockedSection>());

            world.StartGame();
            Assert.False(Shown("Flower"));
            Object.FindObjectsOfType<LockedSectionWrapper>()[0].Destroy();
            Host.Frame();
            Assert.Empty(Object.FindObjectsOfType<LockedSection>());
            Assert.False(Shown("Flower"));
        }
    }

    [Fact]
    public void AnalyticsStartsEachServiceAndLogsPurchasesToEach() {
        using (var world = new TestWorld()) {
            Host.LoadScene("Game");
            Host.Frame();
            var analytics = Object.FindObjectsOfType<Analytics>()[0];
            Assert.Contains("Flurry: start session (iOS key 'example-ios-key', Android key 'example-android-key')", world.Log);
            Assert.Contains("Google Analytics: start session", world.Log);
            // Polls the private flag up to 100 times, 20 ms apart, about two seconds in all,
            // before checking the login event.
            for (int i = 0; i < 100 && !TestWorld.Get<bool>(analytics, "hasInitializedFirebase"); i++) System.Threading.Thread.Sleep(20);
            Assert.Contains("Firebase: event 'login'", world.Log);
            // A single LogPurchase call is expected to produce a line for each of the three
            // services below.
            analytics.LogPurchase("section_pond", 3m, "USD");
            Assert.Contains("Firebase: event 'ecommerce_purchase'", world.Log);
            Assert.Contains("Fabric Answers: purchase 'section_pond' 3 USD success True", world.Log);
            Assert.Contains("Google Analytics: item 'IAP:section_pond' sku 'section_pond' 3 USD", world.Log);

            Host.Build(() => new GameObject("Bare Analytics").AddComponent<Analytics>());
            Host.Frame();
            // An Analytics added without keys logs this warning after its first frame.
            Assert.Contains("Warning: Flurry Keys not found in Analytics module!", world.Log);
        }
    }
}
