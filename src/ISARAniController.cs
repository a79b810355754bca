/*
 * Plays, loops or stops clips on the Animation component of the same object, chosen by an index
 * and a wrap-mode code. With one clip the index only decides between stop and play. With several
 * clips, each is found by the name "ani_" plus a number.
 */
using UnityEngine;

using UnityEngine.UI;

public class ISARAniController : MonoBehaviour {

    private AnimationState aniState;

    private bool isPlayLoop = false;

    void Awake() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// An index of -2 stops playback and -1 picks the highest-numbered clip. Type 0 is Once, 1 is
    /// Loop and 2 is PingPong.
    /// </summary>
    public void PlayAni(int index, int type = 0)//0 UnityEngine.WrapMode.Once  1 UnityEngine.WrapMode.Loop  2 PingPong
    {
        Animation aniClip = base.gameObject.GetComponent<Animation>();
        if (aniClip == null) {
            return;
        }
        //clip的总个数
        if (aniClip.GetClipCount() == 1) {
            if (index == -2)//停止
            {
                aniClip.Stop();
            }
            else {
                //播放第一个动作
                aniClip.Play();//这句话是播放动画
                // On this single-clip path, any type other than 0 or 2 falls through to Loop,
                // unlike the multi-clip path below.
                if (type == 0)
                    aniClip.wrapMode = WrapMode.Once;//这句话是动画播完后怎么继续执行动画
                else
                    aniClip.wrapMode = type == 2 ? WrapMode.PingPong : WrapMode.Loop;
            }
            return;
        }
        //停止动画
        if (index == -2) {
            aniClip.Stop();
            return;
        }
        else if (index == -1)//播放最后一个动画
        {
            // With four clips this builds "ani_3"; if no clip has that name, nothing new is
            // played.
            int finalIndex = aniClip.GetClipCount() - 1;
            string finalClipName = "ani_" + finalIndex.ToString();
            AnimationClip finalClip = aniClip.GetClip(finalClipName);
            if (finalClip) {
                aniClip.Play(finalClipName);
            }

        }
        else {
            string clipName = "ani_" + index.ToString();
            AnimationClip clip = aniClip.GetClip(clipName);
            if (clip) {
                aniClip.Play(clipName);
            }
        }

        // The wrap mode is applied even when no clip was found, and a type outside 0 to 2 leaves
        // it unchanged.
        if (type == 0)
            aniClip.wrapMode = WrapMode.Once;
        else if (type == 1)
            aniClip.wrapMode = WrapMode.Loop;
        else if (type == 2)
            aniClip.wrapMode = WrapMode.PingPong;
    }
}
