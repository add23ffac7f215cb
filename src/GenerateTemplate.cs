/*
 * The hand-made layout a pre-created location is generated from.
 */
using UnityEngine;

public class GenerateTemplate : MonoBehaviour
{
}
