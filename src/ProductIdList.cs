/*
 * Asset listing the individual product ids and the one id that covers all of them.
 */
using System.Collections.Generic;

using UnityEngine;

public class ProductIdList : ScriptableObject {
    public List<string> productIds;
    public string allProductsId;
}
