/*
 * Idol that fires one bullet from shootPoint each time Shoot runs. With toPlayer set the bullet is
 * aimed straight at the player. Otherwise the bullet gets a fixed axis direction chosen from the
 * body's rotation and mirroring.
 */
using UnityEngine;

namespace NorbeLor.EnemyObject.Idol
{
    public class PoisonArrowIdol : IdolBehaviour
    {
        public Transform shootPoint;
        public GameObject prefab;
        public bool toPlayer;

        protected override void Shoot()
        {
            base.Shoot();

            GenerateBulllet();
        }

        protected void GenerateBulllet()
        {
            GameObject temp = Instantiate(prefab);
            temp.transform.position = shootPoint.position;
            // The clone is activated explicitly because Instantiate keeps the prefab's active
            // state.
            temp.SetActive(true);
            if (toPlayer)
            {
                // Direction is the unit vector from the muzzle to the player's current position,
                // fixed at the moment of firing.
                temp.GetComponent<Bullet>().AlterMoveVector((PlayerController.Instance.transform.position - shootPoint.position).normalized);
                return;
            }

            // Each of the eight combinations of the four rotations and two sides maps to one
            // direction. For example, body left with side left fires up, and body down with side
            // right fires right.
            if ((_graphicBody == GraphicVector.left && _sideBody == GraphicVector.left) ||
                                                        (_graphicBody == GraphicVector.right && _sideBody == GraphicVector.right))
                temp.GetComponent<Bullet>().SetMoveVector(Bullet.BulletMoveVector.up);

            else if ((_graphicBody == GraphicVector.left && _sideBody == GraphicVector.right) ||
                                                        (_graphicBody == GraphicVector.right && _sideBody == GraphicVector.left))
                temp.GetComponent<Bullet>().SetMoveVector(Bullet.BulletMoveVector.down);

            else if ((_graphicBody == GraphicVector.down && _sideBody == GraphicVector.right) ||
                                                        (_graphicBody == GraphicVector.up && _sideBody == GraphicVector.left))
                temp.GetComponent<Bullet>().SetMoveVector(Bullet.BulletMoveVector.right);

            else if ((_graphicBody == GraphicVector.down && _sideBody == GraphicVector.left) ||
                                                        (_graphicBody == GraphicVector.up && _sideBody == GraphicVector.right))
                temp.GetComponent<Bullet>().SetMoveVector(Bullet.BulletMoveVector.left);
        }
    }
}
