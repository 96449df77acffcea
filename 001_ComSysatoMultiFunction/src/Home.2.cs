using DotNetNuke.Framework;

namespace Com.Sysato.MultiFunction
{
	/// <summary>
	/// Adds nothing of its own; SkinBase's Page_Load registers jQuery and the lightbox.
	/// </summary>
	public class Home : SkinBase
	{				
	}
}
