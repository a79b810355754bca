using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that allows the camera to stay alive when screen sleeps
    /// Needed when displaying in HUD
    /// </summary>
    [RequireComponent(typeof(QCARBehaviour))]
    public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
    {
    }
}
