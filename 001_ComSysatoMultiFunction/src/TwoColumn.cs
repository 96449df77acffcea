namespace Com.Sysato.MultiFunction
{
    /// <summary>
    /// Carries only the base scripts.
    /// </summary>
    public partial class TwoColumn : SkinBase
    {
    }
}
