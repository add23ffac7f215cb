/*
 * World button trigger for a gate: it caches the sibling GateBehaviour in Start and sets up each
 * shown button as that gate's button.
 */
using UnityEngine;
using NorbeLor.Gates;

[RequireComponent(typeof(GateBehaviour))]
public class GateButtonTrigger : WorldButtonTrigger
{
    GateBehaviour gate;

    void Start()
    {
        gate = GetComponent<GateBehaviour>();
    }

    public override void ShowButton()
    {
        base.ShowButton();
        button.InitAsGateButton(gate);
    }

    protected override bool CanOpen()
    {
        return base.CanOpen();
    }
}
