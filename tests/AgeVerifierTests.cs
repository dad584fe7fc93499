/*
 * Builds an age check by hand and runs it for two rounds, each round asking a fresh subtraction
 * and answering it once right and once wrong. The check is wired to three option buttons and two
 * operand ranges, and two listeners count its success and failure events. The second operand's
 * range is negative (-3 to -1), but the question shows it as a minus sign and a positive number:
 * with 11 and -2 the text reads "11 - 2" and the answer is 9.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AgeVerifierTests {
    [Fact]
    public void AsksASumInRangeAndOneButtonHoldsTheAnswer() {
        using (new TestWorld()) {
            AgeVerifier verifier = null;
            Host.Build(() => {
                var go = new GameObject("Age Check");
                // Kept inactive while its fields are filled, so the question is asked only when
                // the loop activates it.
                go.SetActive(false);
                var buttons = Enumerable.Range(0, 3).Select(i => {
                    var button = new GameObject("Option " + i).AddComponent<Button>();
                    // Each button gets a Text child, which is where GetComponentInChildren finds
                    // the option label.
                    new GameObject("Text").AddComponent<Text>().transform.parent = button.transform;
                    return button;
                }).ToArray();
                verifier = go.AddComponent<AgeVerifier>();
                Scenes.Set(verifier, "questionText", go.AddComponent<Text>());
                Scenes.Set(verifier, "optionsButtons", buttons);
                Scenes.Set(verifier, "operand1MinValue", 10);
                Scenes.Set(verifier, "operand1MaxValue", 12);
                Scenes.Set(verifier, "operand2MinValue", -3);
                Scenes.Set(verifier, "operand2MaxValue", -1);
            });
            int passed = 0, failed = 0;
            verifier.OnAgeVerificationSuccessfulEvent.AddListener(() => passed++);
            verifier.OnAgeVerificationUnsuccessfulEvent.AddListener(() => failed++);
            // Two rounds show that reactivating asks again and the same listeners keep counting,
            // one pass and one fail per round.
            for (int round = 1; round <= 2; round++) {
                verifier.gameObject.SetActive(true);
                var question = verifier.GetComponent<Text>().text.Split(' ');
                int a = int.Parse(question[0]), b = int.Parse(question[2]);
                Assert.InRange(a, 10, 12);
                Assert.Equal("-", question[1]);
                Assert.InRange(b, 1, 3);
                var buttons = TestWorld.Get<Button[]>(verifier, "optionsButtons");
                var texts = buttons.Select(x => x.GetComponentInChildren<Text>().text).ToList();
                // Exactly one label holds a - b, and all three labels differ.
                Assert.Single(texts, (a - b).ToString());
                Assert.Equal(3, texts.Distinct().Count());
                buttons[texts.IndexOf((a - b).ToString())].onClick.Invoke();
                // Any label other than a - b is a wrong answer, so the first such button is
                // clicked.
                buttons.First(x => x.GetComponentInChildren<Text>().text != (a - b).ToString()).onClick.Invoke();
                Assert.Equal((round, round), (passed, failed));
                verifier.gameObject.SetActive(false);
            }
        }
    }
}
