/// <summary>
/// Play mode read by GameManager.playType: level play or the endless run.
/// </summary>
public enum PlayType
{
    classic,
    endless
}
