/*
 * Turns a layer mask into the names of its set layers, then narrows that to one name or one layer
 * index. Errors are logged when the mask does not hold exactly one named layer.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LayerMaskExtensions {
    public static string[] MaskToNames(this LayerMask original) {
        List<string> output = new List<string>();

        // Tests each of the 32 bits. A set bit whose layer has no name is skipped, so unnamed
        // layers never appear in the result.
        for (int i = 0; i < 32; ++i) {
            int shifted = 1 << i;
            if ((original & shifted) == shifted) {
                string layerName = LayerMask.LayerToName(i);
                if (!string.IsNullOrEmpty(layerName)) {
                    output.Add(layerName);
                }
            }
        }
        return output.ToArray();
    }

    public static string MaskToName(this LayerMask original) {
        var layerNames = MaskToNames(original);
        if (layerNames.Length != 1) {
            Debug.LogErrorFormat("LayerMask should have one layer (and no more)! [Value: {0}]", original.value);
            Debug.LogErrorFormat("[{0}]", string.Join(",", layerNames));
        }

        // With several layers the lowest-numbered one is returned after the errors are logged; an
        // empty result gives the empty string.
        return layerNames.Length > 0 ? layerNames[0] : string.Empty;
    }

    public static int MaskToLayer(this LayerMask original) {
        // Round-trips through the layer name. For a mask with only bit 8 set and layer 8 named
        // Ground, the result is 8.
        return LayerMask.NameToLayer(MaskToName(original));
    }
}
