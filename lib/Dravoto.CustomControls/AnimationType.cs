namespace Dravoto.CustomControls
{
    /// <summary>
    /// How a window goes away: with a fade, or at once.
    /// </summary>
    public enum AnimationType
    {
        Fade,
        None
    }
}
