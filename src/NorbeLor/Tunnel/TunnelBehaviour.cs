using UnityEngine;

namespace NorbeLor.Tunnel
{
    /// <summary>
    /// One end of a tunnel: when the world button's progress completes, the dog comes out at the
    /// other end with the same number.
    /// </summary>
    public class TunnelBehaviour : MonoBehaviour
    {
        public int number;
        public Transform exitPoint;

        [HideInInspector]
        public DBDataTunnel data;

        void OnEnable()
        {
            TunnelsController.Instance.AddTunnel(this);
        }

        void OnDestroy()
        {
            if (TunnelsController.Instance != null)
                TunnelsController.Instance.RemoveTunnel(this);
        }

        public void OnProgressComplited()
        {
            var other = TunnelsController.Instance.GetOtherEnd(this);
            if (other == null)
                return;

            var point = other.exitPoint != null ? other.exitPoint.position : other.transform.position;
            var player = Singleton<PlayerController>.Instance;
            player.transform.position = new Vector3(point.x, point.y, player.transform.position.z);
        }
    }
}
