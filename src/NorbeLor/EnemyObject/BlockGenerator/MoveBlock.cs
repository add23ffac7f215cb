/*
 * Drives a physics body toward endPoint, pushes it and spins it every fixed step, and damages the
 * player on contact. While it is more than 0.1 units from endPoint it adds force and torque. Once
 * inside that radius it sets its velocity directly and raises OnEnd each step instead of pushing.
 * BlockGenerator uses OnEnd to move the body back to its start.
 */
using UnityEngine;

namespace NorbeLor.EnemyObject.BlockGenerator
{
    public class MoveBlock : MonoBehaviour
    {
        public GameObject graphicObject;
        public Rigidbody2D rb;
        public float torqueSpeed;

        public float speedMove;

        public float damageValue;

        public Transform startPoint;
        public Transform endPoint;
        private Vector2 moveVector
        {
            get
            {
                // Always has length speedMove and is recomputed from the current position, so the
                // push keeps steering toward endPoint as the body drifts.
                return ((Vector2)endPoint.position - (Vector2)transform.position).normalized * speedMove;
            }
        }

        public System.Action OnEnd;

        public void OnEnable()
        {
        }

        void FixedUpdate()
        {
            Move();
        }
        void OnDisable()
        {
        }
        bool CheckEnd()
        {
            // Distance is measured in x and y only. For example, a body at (4.95, 0) with endPoint
            // at (5, 0) is 0.05 away and counts as arrived.
            if (((Vector2)endPoint.position - (Vector2)transform.position).magnitude > 0.1f)
            {
                return false;
            }

            rb.velocity = moveVector;

            if (OnEnd != null)
            {
                OnEnd();
            }
            return true;
        }
        void Move()
        {
            if (CheckEnd())
            {
                return;
            }

            // ForceMode2D.Force scales by the physics step, so speedMove acts as a continuous
            // force rather than an instant velocity change.
            rb.AddForce(moveVector, ForceMode2D.Force);
            rb.AddTorque(torqueSpeed, ForceMode2D.Force);
        }
        void OnCollisionEnter2D(Collision2D collision)
        {
            var player = collision.collider.GetComponent<PlayerController>();
            if (player != null)
            {
                PlayerDamage(player);
            }
        }

        protected virtual void PlayerDamage(PlayerController player)
        {
            // Damage goes to the global health controller, not to the colliding player object that
            // was passed in.
            HealthController.Instance.AddHealth(-damageValue);
        }
    }
}
