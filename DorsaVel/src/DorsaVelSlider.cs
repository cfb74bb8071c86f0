namespace DorsaVel
{
    /// <summary>
    /// The widget of the root's Slider template; it adds nothing to DorsaVelRect.
    /// </summary>
    public class DorsaVelSlider : DorsaVelRect
    {
    }
}
