/*
 * The red-packet game's catching circle, on CirclePrefad, which GameController hangs in front of
 * the camera facing it. The circle is flat in its local x/z plane (as Unity's plane: radius 5 of
 * its units). Each frame it follows the flying Golds: a Gold whose path since the last frame
 * crossed the circle's plane within the radius (plus half the Gold's size) is caught. A catch
 * adds the Gold's money to score, counts a red packet (type 1) in hongbaoCount, destroys the Gold
 * (MainController drops destroyed ones from its flying list, so a pause does not show it again),
 * dispatches "collisonCircle" with the Gold and "cicleState" with the Gold's type, and plays the
 * Sound clip of that type.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircleController : MonoBehaviour
{
    public float radius = 5f;
    public float score = 0f;
    public int hongbaoCount = 0;

    private Vector3 baseScale;
    private Dictionary<Gold, Vector3> lastPositions = new Dictionary<Gold, Vector3>();

    void Awake()
    {
        baseScale = transform.localScale;
    }

    /// <summary>
    /// percent is the game's ease (0.8 - 0.2 * hb_ratio): the circle takes that share of its size.
    /// </summary>
    public void setScale(float percent)
    {
        transform.localScale = baseScale * percent;
    }

    void Update()
    {
        Vector3 center = transform.position;
        Vector3 normal = transform.up;
        float circleRadius = radius * transform.lossyScale.x;
        Dictionary<Gold, Vector3> positions = new Dictionary<Gold, Vector3>();
        foreach (Gold gold in FindObjectsOfType<Gold>())
        {
            Vector3 now = gold.transform.position;
            Vector3 before;
            // A Gold taken from MainController's pool jumps back down: only forward moves count.
            if (lastPositions.TryGetValue(gold, out before) && Vector3.Dot(now - before, gold.moveDir) > 0)
            {
                float from = Vector3.Dot(before - center, normal);
                float to = Vector3.Dot(now - center, normal);
                if (from * to <= 0 && from != to)
                {
                    Vector3 crossing = before + (now - before) * (from / (from - to));
                    if (Vector3.Distance(crossing, center) <= circleRadius + gold.transform.lossyScale.x / 2)
                    {
                        Catch(gold);
                        continue;
                    }
                }
            }
            positions[gold] = now;
        }
        lastPositions = positions;
    }

    private void Catch(Gold gold)
    {
        score += gold.money;
        if (gold.type == 1)
        {
            hongbaoCount++;
        }
        Destroy(gold.gameObject);
        EventManager.Single.dispatcherEvent("collisonCircle", gold);
        EventManager.Single.dispatcherEvent("cicleState", gold.type);
        Sound sound = GetComponent<Sound>();
        if (sound != null && gold.type >= 0 && gold.type < sound.soundList.Count)
        {
            sound.PlaySound(gold.type);
        }
    }
}
