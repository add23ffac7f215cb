/*
 * A singleton that tracks the registered gate behaviours and, for each gate, the button record
 * that marks it ready. Loading clears both collections, then InitByLocation instantiates gate
 * prefabs from the level's gate records and reattaches button records to registered gates by
 * position. UseGate adds a ready mark and opens a whole number group once every registered gate of
 * that number is marked, and Save writes each gate and its mark back. Removing a gate drops its
 * mark and queues the mark's record for deletion.
 */
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using factoryFramework.database;
using NorbeLor.Gates;
using UnityEngine;

/// <summary>
/// Keeps the gates of the location. Gates sharing a number open together: each one is made ready
/// by using it, and when all of them are ready they all open. Gates are saved as gate records and
/// the ready marks as button records, and rebuilt from them on load.
/// </summary>
public class GateManager : Singleton<GateManager>
{
    public GameObject gatePrefab;

    readonly List<GateBehaviour> gates = new List<GateBehaviour>();
    readonly Dictionary<GateBehaviour, DBDataGate> readyGates = new Dictionary<GateBehaviour, DBDataGate>();

    public GateManager()
    {
        // The instance is set in the constructor, so it exists before any Unity callback of this
        // component runs.
        Singleton<GateManager>.Instance = this;
    }

    // A location starts loading: the previous location's gates go.
    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void OnLoad(ApplicationEvents.OnLoad e)
    {
        gates.Clear();
        readyGates.Clear();
    }

    // The map is there: the saved gates come back on it.
    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        var records = Singleton<DBController>.Instance.GetObjects<DBDataGate>(LevelController.currentLevel).ToList();

        foreach (var data in records.Where(d => d.Class == DBDataGate.GateClass.gate))
        {
            // A gate whose record OID is already held by a registered gate is not instantiated a
            // second time.
            if (gates.Any(g => g != null && g.data != null && g.data.OID == data.OID))
                continue;
            GameObject o = Instantiate(gatePrefab, new Vector3(data.positionX, data.positionY, 0), Quaternion.identity);
            o.transform.SetParent(Map.Instance.transform);
            o.SetActive(true);
            o.GetComponent<GateBehaviour>().data = data;
        }

        // Button records can attach only to gates already in the list when this loop runs, matched
        // by FindGate on the position stored at Save.
        foreach (var data in records.Where(d => d.Class == DBDataGate.GateClass.button))
        {
            var gate = FindGate(new Vector2(data.positionX, data.positionY));
            // A mark with no gate at its position, or a second mark for the same gate, is queued
            // for deletion instead of kept.
            if (gate == null || readyGates.ContainsKey(gate))
            {
                Singleton<DBController>.Instance.AddToDeletableList(data);
                continue;
            }
            readyGates[gate] = data;
            gate.SetReady();
        }
    }

    GateBehaviour FindGate(Vector2 pos)
    {
        // Matches within 0.1 world units, and entries destroyed by Unity compare equal to null and
        // are skipped.
        return gates.FirstOrDefault(g => g != null && Vector2.Distance(g.transform.position, pos) < 0.1f);
    }

    public void AddGateBehaviour(GateBehaviour gate)
    {
        if (!gates.Contains(gate))
            gates.Add(gate);
    }

    public void RemoveGateBehaviour(GateBehaviour gate)
    {
        gates.Remove(gate);
        DBDataGate data;
        if (readyGates.TryGetValue(gate, out data))
        {
            readyGates.Remove(gate);
            // Only a record with a non-negative OID is queued for deletion; otherwise the mark is
            // just dropped from the dictionary.
            if (data.OID >= 0)
                Singleton<DBController>.Instance.AddToDeletableList(data);
        }
    }

    public void UseGate(GateBehaviour gate)
    {
        if (gate.isOpen || readyGates.ContainsKey(gate))
            return;

        // The new button record has no position yet, and Save copies it from the gate.
        readyGates[gate] = new DBDataGate { Class = DBDataGate.GateClass.button, Number = gate.gateNum, IsOpen = true };
        gate.StartReady();
        gate.SetReady();

        // Example: with three registered gates numbered 2, using two of them only marks them
        // ready, while using the third finds all three marked and opens each one that is not
        // already open.
        var group = gates.Where(g => g != null && g.gateNum == gate.gateNum).ToList();
        if (group.Any(g => !readyGates.ContainsKey(g)))
            return;

        foreach (var g in group)
        {
            if (g.isOpen)
                continue;
            g.StartOpen();
            g.SetOpen();
        }
    }

    public void Save()
    {
        foreach (var gate in gates.ToList())
        {
            if (gate == null)
                continue;
            gate.Save();

            DBDataGate ready;
            if (readyGates.TryGetValue(gate, out ready))
            {
                // Positions are refreshed on every save so the mark can be matched to its gate
                // again on load.
                ready.positionX = gate.transform.position.x;
                ready.positionY = gate.transform.position.y;
                Singleton<DBController>.Instance.AddObject<DBDataGate>(ready);
            }
        }
    }
}
