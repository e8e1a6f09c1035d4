/*
 * Plays a clip forward on one tap and backward on the next, toggling an animation on
 * playGameObject. While the clip is still playing, a tap only turns off the CloseUIView on
 * closeUIView. The first tap after the clip ends turns it back on.
 */
using UnityEngine;

public class RunClip : MonoBehaviour
{
    public AnimationClip animClip;
    public GameObject playGameObject;
    public GameObject closeUIView;

    private bool _isTap;
    private Beldero.Utils.AnimBasic _basic;

    private void Awake()
    {
        // The handle made here lets the first tap check isPlaying; each tap then replaces it with
        // the handle from the newest playback.
        _basic = Beldero.Utils.AnimBasic.Create(playGameObject, animClip.name);      
    }

    void DoTap()
    {
        Debug.Log(animClip.name + "animClip Name");
        if (!animClip) { return; }

        if (_basic.isPlaying == true)
        {
            Debug.Log(closeUIView + " closeUIView");
            if(closeUIView != null) closeUIView.GetComponent<CloseUIView>().enabled = false;
            return;
        }
        else
        {
          if(closeUIView != null) closeUIView.GetComponent<CloseUIView>().enabled = true;
        }

        Debug.Log(_isTap + " = _isTap Value");

        if (_isTap == false)
        {
            Debug.Log("anim ON");
            // _isTap false means the clip was last played backward or not at all, so it plays
            // forward at speed 1. Speed -1 then plays it in reverse.
            _basic = Beldero.Utils.Anim.PlayWithSound(playGameObject, animClip.name, 1.0f, false, WrapMode.Default,1.0f,null,true);
            _isTap = true;
        }
        else
        {
            Debug.Log("anim OFF");
            _basic = Beldero.Utils.Anim.PlayWithSound(playGameObject, animClip.name, -1.0f, false, WrapMode.Default, 1.0f, null, true);
            _isTap = false;
        }       
    }

    /// <summary>
    /// Forwards the pointer-down message to DoTap.
    /// </summary>
    void OnMouseDownMT()
    {
        Debug.Log("DoTap");
        DoTap();
    }

}
