/*
 * Start and Update are empty, so attaching this component changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrashProgressBar : MonoBehaviour
{

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

}
