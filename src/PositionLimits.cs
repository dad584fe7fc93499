/// <summary>
/// Holds the area an object with the given Base may occupy: the World bounds pulled inward by the
/// base's edge offsets, so a top of 5 with TopEdgeOffset 1 gives Upper 4. Values are read once in
/// Create, after World.Initialize has set the bounds.
/// </summary>
public class PositionLimits
{
    public float Upper { get; private set; }
    public float Lower { get; private set; }
    public float Left  { get; private set; }
    public float Right { get; private set; }

    public static PositionLimits Create(Base _base)
    {
        PositionLimits positionLimits   = new PositionLimits();
        positionLimits.Upper            = World.GetTopOfTheWorld()      - _base.TopEdgeOffset;
        positionLimits.Lower            = World.GetBottomOfTheWorld()   + _base.BottomEdgeOffset;
        positionLimits.Left             = World.GetWorldLeftEdge()      + _base.LeftEdgeOffset;
        positionLimits.Right            = World.GetWorldRightEdge()     - _base.RightEdgeOffset;

        return positionLimits;
    }
}
