/*
 * Serializable holder for the list of frame tutorial types that are still waiting to be shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AvailableFrameTutorialsContainer {
	[SerializeField]
	public List<FrameTutorialTypes> at;
}
