namespace Vuforia
{
	/// <summary>
	/// A custom handler that implements the VEA Occlusion functionality.
	/// </summary>
	public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
	{
	}
}
