/*
 * Holds one task's location, unlock day offset and award entries.
 */
using UnityEngine;

public class TaskLocationData : MonoBehaviour
{
	public AbstractLocationData location;
	public int day;

	public AchivementAwardEntry[] award;
}
