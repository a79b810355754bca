/*
 * Supplies the concrete cylinder target component over Vuforia's abstract base.
 */
namespace Vuforia
{
	public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
	{
	}
}
