namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the Marker functionality.
    /// </summary>
    public class MarkerBehaviour : MarkerAbstractBehaviour
    {
    }
}
