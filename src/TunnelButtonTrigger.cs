/*
 * Adapts the world button trigger for tunnels: after the base shows the button, it sets the button
 * up with the tunnel on the same object. RequireComponent guarantees that the component exists
 * when Start looks it up.
 */
using UnityEngine;
using NorbeLor.Tunnel;

[RequireComponent(typeof(TunnelBehaviour))]
public class TunnelButtonTrigger : WorldButtonTrigger {

    TunnelBehaviour tunnel;
    
    void Start()
    {
        tunnel = GetComponent<TunnelBehaviour>();
    }
    
    public override void ShowButton()
    {
        base.ShowButton();
        button.InitAsTunnelButton(tunnel);
    }
    
    protected override bool CanOpen()
    {
        return base.CanOpen();
    }
}
