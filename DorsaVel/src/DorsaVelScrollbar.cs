namespace DorsaVel
{
    /// <summary>
    /// The widget of the root's Scrollbar template; it adds nothing to DorsaVelRect.
    /// </summary>
    public class DorsaVelScrollbar : DorsaVelRect
    {
    }
}
