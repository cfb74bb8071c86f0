namespace DorsaVel
{
    /// <summary>
    /// The widget of the root's Input template; it adds nothing to DorsaVelRect.
    /// </summary>
    public class DorsaVelInput : DorsaVelRect
    {
    }
}
