/*
 * Removes its GameObject at start if the purchaser reports any of the listed product IDs as
 * unlocked; Destroy lets other callers remove it too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class BuyAllSections : MonoBehaviour
{
    [SerializeField] private Purchaser purchaser;
    [SerializeField] private List<string> productIDExceptions;
    
    private void Start()
    {
        if(purchaser.HasUnlockedAny(productIDExceptions))
        {
            Destroy(gameObject);
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
