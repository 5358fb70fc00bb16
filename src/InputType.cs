/// <summary>
/// Which touch input the tutorial waits for at its current step.
/// </summary>
public enum InputType
{
    none,
    touch,
    endDrag
}
