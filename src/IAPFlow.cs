/*
 * Steps a parent through buying a locked section: a call-a-grownup overlay, age verification, a
 * priced buy overlay, the store purchase, then success or error handling. Initiate stores the
 * section and disables input, and the public Show and purchase methods advance the flow. Every
 * overlay change goes through SwitchOverlay, so at most one overlay it turned on stays visible.
 * Terminate hides that overlay, restores input and resets the section.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPFlow : MonoBehaviour
{
    public GameObject callGrownupOverlay;
    public GameObject ageVerificationOverlay;
    public GameObject iapOverlay;
    public GameObject errorOverlay;

    public List<SectionBuyOverlayData> sectionBuyOverlayList;
    
    public InputHandler inputHandler;

    public Purchaser purchaser;

    private GameObject currentOverlay;
    private SFXPlayer sfxPlayer;
    
    private LockedSection sectionToBuy;
    private bool isFlowActive = false;

    private void Awake()
    {
        sfxPlayer = GetComponent<SFXPlayer>();
    }

    public void Initiate(LockedSection lockedSection)
    {
        // Set before the first overlay is shown, because that step reads its audio clip from this
        // section.
        sectionToBuy = lockedSection;
        ShowCallGrownupOverlay();

        if (inputHandler)
            inputHandler.EnableInputs = false;

        isFlowActive = true;
    }

    public void ShowCallGrownupOverlay()
    {
        SwitchOverlay(callGrownupOverlay);

        if (sfxPlayer)
        {
            sfxPlayer.PlaySFX(sectionToBuy.GetCallGrownupAudioClip());
        }
    }

    public void ShowAgeVerificationOverlay()
    {
        SwitchOverlay(ageVerificationOverlay);
    }

    public void ShowBuyOverlay()
    {
        // With no price available, the flow goes to the error overlay instead.
        if (purchaser.HasPrice(sectionToBuy.GetSectionId()))
        {
            // The buy overlay and its price label are chosen by matching the section's name.
            SectionBuyOverlayData data = sectionBuyOverlayList.Find(x => x.sectionName == sectionToBuy.GetSectionName());
            GameObject overlay = data.buyOverlay;
            data.priceText.text = purchaser.GetPrice(sectionToBuy.GetSectionId()).ToString();
            SwitchOverlay(overlay);
        }
        else
        {
            ShowErrorOverlay();
        }
    }

    public void InvokeIAP()
    {
        purchaser.BuyProduct(sectionToBuy.GetSectionId());
    }

    public void ShowErrorOverlay()
    {
        SwitchOverlay(errorOverlay);

        if (sfxPlayer)
        {
            sfxPlayer.PlaySFX(sectionToBuy.GetOopsAudioClip());
        }
    }

    public void Terminate()
    {
        SwitchOverlay(null);

        if (inputHandler)
            inputHandler.EnableInputs = true;

        if (sectionToBuy)
        {
            sectionToBuy.Reset();
            sectionToBuy = null;
        }
        isFlowActive = false;
    }

    public void OnSuccessfulPurchase()
    {
        // Unlocks the section and plays the sound even when the flow is not active, but only an
        // active flow is torn down.
        if(sectionToBuy)
        {
            sectionToBuy.Unlock(true);

            if (sfxPlayer)
            {
                sfxPlayer.PlaySFX(sectionToBuy.GetSectionUnlockedClip());
            }
        }

        if (isFlowActive)
        {
            Terminate();
        }
    }

    public void OnUnsuccessfulPurchase()
    {
        ShowErrorOverlay();
    }

    private void SwitchOverlay(GameObject newOverlay)
    {
        if (currentOverlay != null)
        {
            currentOverlay.SetActive(false);
        }

        if (newOverlay != null)
        {
            newOverlay.SetActive(true);
        }

        // Remembering the shown overlay lets the next switch hide it; passing null hides it and
        // shows nothing.
        currentOverlay = newOverlay;
    }
}
