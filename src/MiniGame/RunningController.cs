/*
 * Moves a running character toward the pointer on each Move call, and skips Idle and Move while
 * the static _canRun is false.
 */
using UnityEngine;

namespace MiniGame
{
    public class RunningController : CharacterController
    {
        RunningData   _runningData;

        /// <summary>
        /// The flag is static, so one flag pauses every running character together.
        /// </summary>
        public static bool _canRun = true;
        protected override void Idle()
        {
            if (_canRun)
            {
                base.Idle();
            }
        }

        protected override void Move()
        {
            if (_canRun)
            {
                base.Move();
                ScalePers();
                Vector2 direction = mousePos - this.gameObject.transform.position;
               
                direction = BlockDirection(direction);
                // The world-space step is moveSpeed times the offset BlockDirection returns.
                this.gameObject.transform.Translate(direction * _runningData.moveSpeed, Space.World);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _runningData = characterData.runningData;
        }
    }

}
