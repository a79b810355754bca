using UnityEngine;
using UnityEngine.UI;

// On the loading effect's middle stage: shows the load percentage (0-100).
public class ISARPercentVal : MonoBehaviour {

    public float percent = 0;
    public string percentText = "0%";

    public void SetPercent(float val)
    {
        percent = Mathf.Clamp(val, 0f, 100f);
        percentText = Mathf.FloorToInt(percent) + "%";

        Text text = GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = percentText;
        }
    }
}
