/*
 * Turns and moves a rotating character toward the pointer. Each Move call points the object at the
 * pointer and steps it by moveSpeed times the offset BlockDirection returns. Unlike the jumping
 * and running controllers, it has no static flag gating movement.
 */
using UnityEngine;

namespace MiniGame
{
    public class RotationController : CharacterController
    {
        RotationData _rotationData;

        protected override void Move()
        {
            Debug.Log("RotationController Move");
            base.Move();
            ScalePers();
            Vector2 direction = mousePos - this.gameObject.transform.position;
           
            direction = BlockDirection(direction);
            this.gameObject.transform.Translate(direction * _rotationData.moveSpeed, Space.World);
        }

        protected override void ScalePers()
        {
            // Vector2.Angle is unsigned (0 to 180), so the sign comes from which side the pointer
            // is on. For example, a pointer straight to the right gives 90, negated to -90, which
            // turns the object's up axis to the right.
            float angle = Vector2.Angle(Vector2.up, mousePos - this.gameObject.transform.position);
            this.gameObject.transform.eulerAngles = new Vector3(0f, 0f, this.gameObject.transform.position.x > mousePos.x ? angle : -angle);
        }

        protected override void Awake()
        {
            base.Awake();
            Debug.Log("RunningController Awake");
            _rotationData = characterData.rotationData;

        }
    }

}
