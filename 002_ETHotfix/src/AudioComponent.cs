/*
 * Single-instance component whose PlaySound takes a sound id, battle id, loop flag and optional
 * transform.
 */
using UnityEngine;
using ETModel;

namespace ETHotfix
{
    public class AudioComponent : SingleComponent<AudioComponent>
    {
        //播放声音
        public void PlaySound(int soundID, long battleId = 0, bool isLoop = false, Transform playTrans = null)
        {
        }
    }
}
