/*
 * Moves a jumping character toward the pointer on each Move call, and skips both Idle and Move
 * while the static _canJump is false.
 */
using UnityEngine;

namespace MiniGame
{
    public class JumpingController : CharacterController
    {
        JumpingData _jumpingData;

        /// <summary>
        /// The flag is static, so one flag pauses every jumping character at once.
        /// </summary>
        public static bool _canJump = true;
        protected override void Idle()
        {
            if (_canJump)
            { 
                base.Idle();
            }
        }

        protected override void Move()
        {
            if (_canJump)
            {
                base.Move();
                ScalePers();
                Vector2 direction = mousePos - this.gameObject.transform.position;
               
                direction = BlockJumpDirection(direction);
                // The world-space step is moveSpeed times the offset BlockJumpDirection returns,
                // so a larger offset gives a larger step.
                this.gameObject.transform.Translate(direction * _jumpingData.moveSpeed, Space.World);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _jumpingData = characterData.jumpData;

        }
    }
   
}
