/*
 * Gives an object a string id field, tagged by an empty PropertyAttribute subclass.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute
{

}

public class UniqueId : MonoBehaviour
{
    [UniqueIdentifierAttribute]
    public string uniqueId;
}
