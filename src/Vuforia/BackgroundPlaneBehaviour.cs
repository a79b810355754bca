using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// A custom handler that implements the BackgroundPlane functionality.
	/// </summary>
	public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
	{
	}
}
