/*
 * A MonoBehaviour that defines only an empty Start method.
 */
using UnityEngine;

public class CheckTime : MonoBehaviour 
{
	public void Start()
	{
	}
}
