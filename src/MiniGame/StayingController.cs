/*
 * A controller for characters that stay in place: Idle and Move only run the base behaviour, and
 * the component destroys itself when disabled.
 */
using UnityEngine;

namespace MiniGame
{
    public class StayingController : CharacterController
    {
        StayingData _data;

        protected override void Idle()
        {
            base.Idle();
        }

        protected override void Move()
        {
            base.Move();
        }

        protected override void Awake()
        {
            base.Awake();
            _data = characterData.stayingData;
        }

        /// <summary>
        /// Remove controller when disable object
        /// </summary>
        void OnDisable()
        {
            // Once destroyed it doesn't come back when the object is re-enabled, so a new
            // controller must be added before the object is used again.
            Component.Destroy(this);
        }

    }
}
