/*
 * Makes the linked TNT explode when an object tagged Enemy enters this 2D trigger.
 */
using UnityEngine;

public class TntEnemyTrigger : MonoBehaviour {

    public TNTBehaviour tnt;

    public void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Enemy")
        {
            tnt.Explode();
        }
    }
}
