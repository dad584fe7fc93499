/*
 * Mutable width and height pair; the parameterless constructor gives a zero size.
 */
using UnityEngine;

public class Size {
    public Size() : this(0, 0) { }

    public Size(float w, float h) {
        width = w;
        height = h;
    }

    public float width = 0;
    public float height = 0;
}
