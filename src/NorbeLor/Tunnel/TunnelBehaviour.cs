using System.Collections.Generic;
using UnityEngine;

namespace NorbeLor.Tunnel
{
    /// <summary>
    /// One end of a tunnel: when the world button's progress completes, the dog comes out at the
    /// other end with the same number. A level template places an end with its "number".
    /// </summary>
    public class TunnelBehaviour : ICanBeInTemplate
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

        public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
        {
            MapController.Instance.ExplodeZone(0, new Vector2(posX, posY), false, false, null, false, false, false, true);

            GameObject o = Instantiate(gameObject, new Vector3(posX, posY, 0), Quaternion.identity);
            o.transform.SetParent(Map.Instance.transform);
            o.GetComponent<TunnelBehaviour>().number = int.Parse(spawnParam.Find(p => p.key == "number").value);
            o.SetActive(true);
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
