namespace DorsaVel
{
    /// <summary>
    /// The widget of the root's ImageText template; it adds nothing to DorsaVelRect.
    /// </summary>
    public class DorsaVelImageText : DorsaVelRect
    {
    }
}
