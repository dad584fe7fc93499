/*
 * Holds global scene data set by Initialize: floor and surface layers, the primary audio player,
 * the world bounds, and sorting layer names and orders. The bounds supply the edge getters used to
 * place objects and the factor that turns a y position into a z depth. Initialize must therefore
 * run before any of these are read.
 */
using UnityEngine;

public static class World
{
    public static LayerMask FloorLayerMask      { get; private set; }
    public static LayerMask SurfaceLayerMask    { get; private set; }
    public static int FloorLayer                { get; private set; }
    public static int SurfaceLayer              { get; private set; }
    public static AudioPlayer PrimaryAudioPlayer{ get; private set; }

    public static Vector3 MinBounds             { get; private set; }
    public static Vector3 MaxBounds             { get; private set; }

    /// <summary>
    /// Depth covered per unit of height, set in Initialize.
    /// </summary>
    private static float zIndexTransformFactor;

    public static int DefaultSortingOrder { get { return DEFAULT_SORTING_ORDER; } }
    public static string StaticBGSortingLayer { get { return STATIC_BG_SORTING_LAYER; } }
    public static string ForegroundSortingLayer { get { return FOREGROUND_SORTING_LAYER; } }
    public static string CharactersSortingLayer { get { return CHARACTERS_SORTING_LAYER; } }
    public static int SelectedSortingOrder { get { return SELECTED_SORTING_ORDER; } }
    public static string SelectedSortingLayer { get { return SELECTED_SORTING_LAYER; } }
    public static string ActiveMicSortingLayer { get { return ACTIVE_MIC_SORTING_LAYER; } }
    public static string HeldObjectSortingLayer { get { return HELD_SORTING_LAYER; } }
    public static string DraggedHeldObjectSortingLayer { get { return DRAGGED_HELD_SORTING_LAYER; } }

    /// <summary>
    /// Orders and layer names handed out by the public properties above.
    /// </summary>
    private const int DEFAULT_SORTING_ORDER = 0;
    private const int SELECTED_SORTING_ORDER = 10;

    private const string STATIC_BG_SORTING_LAYER = "StaticBackground";
    private const string FOREGROUND_SORTING_LAYER = "Foreground";
    private const string CHARACTERS_SORTING_LAYER = "Characters";
    private const string SELECTED_SORTING_LAYER = "Dragged";
    private const string ACTIVE_MIC_SORTING_LAYER = "Active Mic";
    private const string HELD_SORTING_LAYER = "Held Object";
    private const string DRAGGED_HELD_SORTING_LAYER = "Dragged Held Object";

    public static void Initialize(LayerMask floorsLayerMask, LayerMask surfacesLayerMask, AudioPlayer audioPlayer, Vector3 minBounds, Vector3 maxBounds)
    {
        FloorLayerMask      = floorsLayerMask;
        SurfaceLayerMask    = surfacesLayerMask;
        FloorLayer          = FloorLayerMask.MaskToLayer();
        SurfaceLayer        = SurfaceLayerMask.MaskToLayer();
        PrimaryAudioPlayer  = audioPlayer;
        MinBounds           = minBounds;
        MaxBounds           = maxBounds;

        float worldDepth    = Mathf.Abs(MaxBounds.z - MinBounds.z);
        float worldHeight   = Mathf.Abs(MaxBounds.y - MinBounds.y);

        // With y running from 0 to 10 and z from 0 to 20, the factor is 2.
        zIndexTransformFactor = worldDepth / worldHeight;
    }

    /// <summary>
    /// Maps y linearly onto z: continuing the example, y 3 gives z 6. Because of Abs, a y below
    /// MinBounds.y maps like the same distance above it.
    /// </summary>
    public static float CalculateZIndexForY(float y)
    {
        float relativeHeight = Mathf.Abs(y - MinBounds.y);
        return (relativeHeight * zIndexTransformFactor) + MinBounds.z;
    }

    public static float GetBottomOfTheWorld()
    {
        return MinBounds.y;
    }

    public static float GetTopOfTheWorld()
    {
        return MaxBounds.y;
    }

    public static float GetWorldLeftEdge()
    {
        return MinBounds.x;
    }

    public static float GetWorldRightEdge()
    {
        return MaxBounds.x;
    }
}
