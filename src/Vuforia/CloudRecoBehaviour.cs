/*
 * Supplies the concrete cloud recognition component over Vuforia's abstract base.
 */
namespace Vuforia
{
	public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
	{
	}
}
