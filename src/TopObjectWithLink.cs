/*
 * Declares a subclass of TopObjectPlace that adds nothing of its own.
 */
using UnityEngine;

public class TopObjectWithLink : TopObjectPlace
{
   
}
