/*
 * Groups animator-driven objects by a number so that a whole group can be shown or hidden at once.
 * Awake registers each instance in a static map from Group to a set of members. It then requires
 * ShowHideStrings to hold the show trigger at index 0 and the hide trigger at index 1. ShowGroup
 * and HideGroup fire that trigger on every member of a group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ComplexTrigger: MonoBehaviour{
	
	public int Group;
	public Animator Animator;
	public string [] ShowHideStrings;

	/// <summary>
	/// Static, so membership is shared by all instances; a HashSet keeps each trigger only once per
	/// group.
	/// </summary>
	private static SortedDictionary <int, HashSet <ComplexTrigger>> TriggerGroups = new SortedDictionary <int, HashSet <ComplexTrigger>> ();

	public bool IsShown {
		get {
			return isShown;
		}
		set {
			isShown = value;
		}
	}

	/// <summary>
	/// Show
	/// </summary>
	private bool isShown;

	private void Awake ()
	{
		// Registration runs before validation, so an instance with bad strings is still added to
		// its group before the exception.
		Add ();
		if (ShowHideStrings == null || ShowHideStrings.Length < 2) {
			throw new Exception ("ShowHideStrings is incorrect!");
		}
	}

	/// <summary>
	/// Add trigger to group
	/// </summary>
	private void Add() {
		HashSet<ComplexTrigger> triggerGroup;
		// TryGetValue leaves the set null for a new group, which is then created and stored.
		TriggerGroups.TryGetValue(Group, out triggerGroup);
		if (triggerGroup == null) {
			triggerGroup = new HashSet<ComplexTrigger>();
			TriggerGroups[Group] = triggerGroup;
		}
		triggerGroup.Add(this);
	}

	private void OnDestroy() {
		TriggerGroups[Group].Remove(this);
	}

	void Show () {
		Animator.SetTrigger (ShowHideStrings[0]);
	}
	
	void Hide () {
		Animator.SetTrigger (ShowHideStrings[1]);
	}

	public static void ShowGroup (int gr) {
		// An unknown group number does nothing.
		if (TriggerGroups.ContainsKey(gr)) {
			foreach (var tr in TriggerGroups[gr]) {
				tr.Show();
			}
		}
	}

	public static void HideGroup (int gr) {
		if (TriggerGroups.ContainsKey(gr)) {
			foreach (var tr in TriggerGroups[gr]) {
				tr.Hide();
			}
		}
	}

	public void OnTriggerEnter2D(Collider2D other) {
		if (CheckCollider (other)) {
		
		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if (CheckCollider (other)) {
		
		}
	}

	private bool CheckCollider(Collider2D coll) {
		return coll.GetComponent<PlayerController>() != null;
	}
}
