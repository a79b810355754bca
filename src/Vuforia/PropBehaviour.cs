namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the Prop functionality.
    /// </summary>
    public class PropBehaviour : PropAbstractBehaviour
    {
    }
}
