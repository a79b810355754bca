namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the MultiTarget functionality.
    /// </summary>
    public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
    {
    }
}
