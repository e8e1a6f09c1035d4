using UnityEngine;

namespace MiniGame
{
    /// <summary>
    /// A mini game character: while the screen is touched it moves (Move) toward the touch point
    /// (mousePos), otherwise it idles; it turns to face the touch and never leaves the stage.
    /// </summary>
    public abstract class CharacterController : MonoBehaviour
    {
        protected CharacterData characterData;
        protected Vector3 mousePos;

        private CustomScreen.StageSize _stage;

        protected virtual void Awake()
        {
            characterData = GetComponent<CharacterData>();
        }

        protected virtual void Idle()
        {
        }

        protected virtual void Move()
        {
        }

        /// <summary>
        /// Faces the touch: the x scale is negative when the touch is on the left.
        /// </summary>
        protected virtual void ScalePers()
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (mousePos.x < transform.position.x ? -1f : 1f);
            transform.localScale = scale;
        }

        /// <summary>
        /// Drops the part of a step that would take the character off the stage.
        /// </summary>
        protected Vector2 BlockDirection(Vector2 direction)
        {
            _stage.CalcStageSize();
            Vector2 pos = transform.position;
            if ((direction.x < 0f && pos.x <= _stage.LeftBottomBorder.x) || (direction.x > 0f && pos.x >= _stage.RightTopBorder.x)) direction.x = 0f;
            if ((direction.y < 0f && pos.y <= _stage.LeftBottomBorder.y) || (direction.y > 0f && pos.y >= _stage.RightTopBorder.y)) direction.y = 0f;
            return direction;
        }

        /// <summary>
        /// A jumping character only moves along the ground; its jumps are animation.
        /// </summary>
        protected Vector2 BlockJumpDirection(Vector2 direction)
        {
            direction = BlockDirection(direction);
            direction.y = 0f;
            return direction;
        }

        private void Update()
        {
            if (Input.touchCount > 0 && Camera.main != null)
            {
                mousePos = CustomScreen.GetMousePos();
                Move();
            }
            else
            {
                Idle();
            }
        }
    }
}
