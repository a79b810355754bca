/*
 * Component exposing public particle size and speed values and a GameObject reference.
 */
using UnityEngine;
public class YXParticleSystemDatas : MonoBehaviour {
    public float startSize511;
    public float startSpeed511;
    public  float startSpeed2017;
    public float startSizeMultiplier2017;
    public GameObject modelGo;
}
