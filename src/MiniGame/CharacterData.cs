using System;
using UnityEngine;

namespace MiniGame
{
    public enum ECategory
    {
        RUNNING,
        JUMPING,
        ROTATION,
        STAYING
    }

    public enum HandState
    {
        none,
        Move,
        OnPers,
        OnButton
    }

    [Serializable]
    public class StayingData
    {
    }

    [Serializable]
    public class RunningData
    {
        public float moveSpeed = 0.05f;
    }

    [Serializable]
    public class JumpingData
    {
        public float moveSpeed = 0.05f;
    }

    [Serializable]
    public class RotationData
    {
        public float moveSpeed = 0.05f;
    }

    /// <summary>
    /// What a mini game character is: its kind, the object holding its play buttons (MiniGameBtn),
    /// and the settings of each way of moving.
    /// </summary>
    public class CharacterData : MonoBehaviour
    {
        public ECategory category;
        public Transform buttonContainer;
        public RunningData runningData;
        public JumpingData jumpData;
        public RotationData rotationData;
        public StayingData stayingData;
    }

    /// <summary>
    /// A play button of the mini game: a touch marks it as the pressed one of its MiniGameBtn (the
    /// button's index is the start of its name, "2_btn").
    /// </summary>
    public class ButtonWidgetMG : ButtonWidget
    {
        protected override void DoTouch()
        {
            MiniGameBtn buttons = GetComponentInParent<MiniGameBtn>();
            int index;
            if (buttons != null && int.TryParse(name.Split('_')[0], out index))
            {
                buttons.SetBtnState(index, true);
            }
        }
    }
}
