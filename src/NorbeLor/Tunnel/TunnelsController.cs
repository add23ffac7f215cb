/*
 * Keeps a list of tunnel ends, pairs them by number and writes them to the database and rebuilds
 * them from it. On load, OnLoad instantiates the prefab under the map for each saved gate record
 * that no listed tunnel already holds. AddTunnel and RemoveTunnel maintain the list that
 * GetOtherEnd and Save read. Save writes each listed tunnel's number and position back into its
 * record.
 */
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using factoryFramework.database;
using UnityEngine;

namespace NorbeLor.Tunnel
{
    /// <summary>
    /// Keeps the tunnel ends of the location, pairs them by number, and saves and rebuilds them.
    /// </summary>
    public class TunnelsController : Singleton<TunnelsController>
    {
        public GameObject tunnelPrefab;

        readonly List<TunnelBehaviour> tunnels = new List<TunnelBehaviour>();

        public TunnelsController()
        {
            Singleton<TunnelsController>.Instance = this;
        }

        [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
        public void OnLoad(ApplicationEvents.OnLoad e)
        {
            foreach (var data in Singleton<DBController>.Instance.GetObjects<DBDataTunnel>(LevelController.currentLevel).ToList())
            {
                if (data.Class != DBDataTunnel.TunnelClass.gate)
                    continue;
                // Skips records whose OID a listed tunnel already holds, so a repeated load does
                // not spawn duplicates.
                if (tunnels.Any(t => t != null && t.data != null && t.data.OID == data.OID))
                    continue;

                GameObject o = Instantiate(tunnelPrefab, new Vector3(data.positionX, data.positionY, 0), Quaternion.identity);
                o.transform.SetParent(Map.Instance.transform);
                o.SetActive(true);
                var tunnel = o.GetComponent<TunnelBehaviour>();
                tunnel.data = data;
                // This number is what GetOtherEnd pairs by.
                tunnel.number = data.NumElement;
            }
        }

        public void AddTunnel(TunnelBehaviour tunnel)
        {
            if (!tunnels.Contains(tunnel))
                tunnels.Add(tunnel);
        }

        public void RemoveTunnel(TunnelBehaviour tunnel)
        {
            tunnels.Remove(tunnel);
        }

        public TunnelBehaviour GetOtherEnd(TunnelBehaviour tunnel)
        {
            // Returns the first other listed tunnel with the same number, or null. With ends
            // numbered 3, 5, 3, asking from the first gives the third.
            return tunnels.FirstOrDefault(t => t != null && t != tunnel && t.number == tunnel.number);
        }

        public void Save()
        {
            // Iterates a copy, so the loop is not disturbed if the list changes meanwhile.
            foreach (var tunnel in tunnels.ToList())
            {
                if (tunnel == null)
                    continue;
                // A tunnel without a record gets a new one, so it is saved too.
                if (tunnel.data == null)
                    tunnel.data = new DBDataTunnel();

                tunnel.data.Class = DBDataTunnel.TunnelClass.gate;
                tunnel.data.NumElement = tunnel.number;
                tunnel.data.positionX = tunnel.transform.position.x;
                tunnel.data.positionY = tunnel.transform.position.y;
                Singleton<DBController>.Instance.AddObject<DBDataTunnel>(tunnel.data);
            }
        }
    }
}
