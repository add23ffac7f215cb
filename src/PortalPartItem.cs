/*
 * Declares an item type that adds nothing to ItemBehaviour.
 */
using UnityEngine;

public class PortalPartItem : ItemBehaviour
{

}
