namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ObjectTarget functionality.
    /// </summary>
    public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
    {
    }
}
