/// <summary>
/// How a drift point is grabbed; normal comes first so a new point is not a roundabout.
/// </summary>
public enum DriftType
{
    normal,
    roundAbout
}
