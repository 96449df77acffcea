namespace Com.Sysato.MultiFunction
{
    /// <summary>
    /// Adds nothing of its own, so the page gets only the base jQuery and lightbox scripts.
    /// </summary>
    public partial class Popupskin : SkinBase
    {
    }
}
