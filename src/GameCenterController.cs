/*
 * Authenticates the local user with Unity's Social API one second after start and shows the social
 * button only when that succeeds. Analytics events are forwarded to AppMetrica outside debug
 * builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameCenterController : MonoBehaviour {

	public void ShowAchievementsPanel() {
		Social.ShowAchievementsUI ();
	}

	public static bool socialInited {
		get;
		private set;
	}
	
	void Awake () {
		// Hidden until authentication reports success.
		buttonSocial.SetActive (false);
	}

	void Start() {
		StartCoroutine(LoginCoroutine());
	}

	void OnApplicationPause(bool value) {
	}

	IEnumerator LoginCoroutine() {
		yield return new WaitForSeconds(1f);

		// An exception thrown while starting authentication is logged instead of stopping the
		// coroutine's caller.
		try {
			SetupGameCenter ();
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

	private void SetupGameCenter() {
		Social.localUser.Authenticate(success => {
			socialInited = success;
			CheckAndSetButtonEnabled();
		});
	}

	private void CheckAndSetButtonEnabled() {
		buttonSocial.SetActive(socialInited);
	}

	public static void ReportAchievement(AchievementStage stage, Action<bool> callback) {
		if (!GameCenterController.socialInited)
			return;
		
		var stageNumber = stage.achievementData.numberInGameCenter.ToString ();
		if (stageNumber.Length == 1)
			stageNumber = "0" + stageNumber;
	}

	public static void ReportEvent(string code, Hashtable hash) {
		Debug.Log("EVENT " + code);
		// Debug builds only log the event code.
		if (Debug.isDebugBuild)
			return;
		var dict = new Dictionary<string, object>();
		// Copies the Hashtable into a string-keyed dictionary; two keys with the same string form
		// would make Add throw.
		foreach (var key in hash.Keys) {
			dict.Add(key.ToString(), hash[key]);
		}
		AppMetrica.Instance.ReportEvent(code, dict);
	}

	public GameObject buttonSocial;
}
