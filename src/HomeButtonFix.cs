/*
 * Keeps its GameObject hidden while the latest FTUE instance exists and is not completed, and
 * shows it again when that instance raises its completion event.
 */
using UnityEngine;

public class HomeButtonFix : MonoBehaviour
{
    private void Awake()
    {

    }

    private void Start()
    {
        // Don't allow Home Button being used before completing FTUE
        if (FTUE.LatestInstance && !FTUE.LatestInstance.HasCompleted)
        {
            gameObject.SetActive(false);

            FTUE.LatestInstance.OnCompletedEvent += FTUE_OnCompletedEvent;
        }
    }

    private void FTUE_OnCompletedEvent()
    {
        gameObject.SetActive(true);
    }
}
