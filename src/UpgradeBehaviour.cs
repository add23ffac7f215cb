/*
 * Tracks one upgrade level as an index into parallel cost and value arrays, persisted as a DB
 * parameter under loadKey plus SaveController.UPGRADER1. Load reads the stored level, or uses 0
 * when none exists, and passes it to SetValue, which updates the slider, the next-cost text and
 * the buy button. Upgrade spends the next level's cost when money allows, applies it and raises
 * OnUpgrade. The static GetCurrentLevelOfDog sums the levels of five controllers' upgraders and
 * maps the total through a threshold table.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBehaviour : MonoBehaviour
{
#pragma warning disable 0649
	private int UpgradeValue { get; set; }
	public int[] CostPerUpgrade;
	public int[] ValuePerUpgrade;
	public Slider Slider;
	public Text CostText;
	public GameObject buyButton;
	public Action OnUpgrade;
#pragma warning restore 0649

	/// <summary>
	/// Dog level i is reached once the summed upgrade levels reach LevelForUpgrade[i].
	/// </summary>
	private static int[] LevelForUpgrade = new int[] { 0, 5, 10, 15, 20, 24, 28, 32, 36 };

	private int loadKey;

	public float GetMaxValue()
	{
		// ValuePerUpgrade is indexed by level, so it needs an entry for every reachable level.
		return ValuePerUpgrade[UpgradeValue];
	}
	
	public int GetUpgradeLevel()
	{
		return UpgradeValue;
	}

	public void Load(int key)
	{
		loadKey = key;
		// The parameter key is the per-upgrader key offset by UPGRADER1, and Save writes to the
		// same key.
		var data = DBController.Instance.GetParamData(loadKey + SaveController.UPGRADER1);
		if (data != null)
		{
			SetValue(data.IntValue);
		}
		else
		{
			SetValue(0);
		}
	}

	#region temp upgrade

	public void SetValue(int val)
	{
		UpgradeValue = val;
		Slider.value = val;
		// CostPerUpgrade[k] is the price of reaching level k. With costs {0,100,250}, level 1
		// shows 250, while level 2 is the last level, so it hides the buy button and leaves the
		// text unchanged.
		if (CostPerUpgrade != null && CostPerUpgrade.Length > val)
		{
			if (val + 1 < CostPerUpgrade.Length)
			{
				CostText.text = CostPerUpgrade[val + 1].ToString();
			}
			if (val == CostPerUpgrade.Length - 1)
			{
				buyButton.SetActive(false);
			}
		}
	}

	public void Save()
	{
		var currentData = DBController.Instance.GetParamData(loadKey + SaveController.UPGRADER1);
		if(currentData == null)
		{
			// A new record is created when none was saved before.
			currentData = new DBParametrData(loadKey + SaveController.UPGRADER1);
		}
		currentData.IntValue = UpgradeValue;
		DBController.Instance.AddObject(currentData, false);
	}

	[Serializable]
	private class SerializedUpgrade
	{
		[SerializeField]
		public int Level;
	}

	#endregion temp upgrade
	public void Upgrade()
	{
		int nextVal = UpgradeValue + 1;
		// With costs {0,100,250}, level 0 and 120 money, 100 is deducted and the level becomes 1.
		// Insufficient money or the top level leaves everything unchanged.
		if (CostPerUpgrade != null && CostPerUpgrade.Length > nextVal && MoneyController.Instance.Money >= CostPerUpgrade[nextVal])
		{
			MoneyController.Instance.AddMoney(-CostPerUpgrade[UpgradeValue + 1]);
			SetValue(nextVal);
			if (OnUpgrade != null)
			{
				OnUpgrade();
			}
		}
	}

	public void NewSave()
	{
		Save();
	}

	public void Load()
	{
		Load(loadKey);
	}

	public static int GetCurrentLevelOfDog()
	{
		var currentLevel = 0;

		currentLevel += LightController.Instance.Upgrader.GetUpgradeLevel();
		currentLevel += FoodController.Instance.Upgrader.GetUpgradeLevel();
		currentLevel += HealthController.Instance.Upgrader.GetUpgradeLevel();
		currentLevel += ScareController.Instance.Upgrader.GetUpgradeLevel();
		currentLevel += BagController.Instance.Upgrader.GetUpgradeLevel();

		// Returns the index just below the first threshold above the sum. A sum of 12 stops at 15
		// and returns 2, a sum of 0 returns 0, and a sum of 40 exceeds every threshold and returns
		// 8.
		for(var i = 0; i < LevelForUpgrade.Length; i++)
		{
			if(LevelForUpgrade[i] > currentLevel)
			{
				return i - 1;
			}
		}
		return LevelForUpgrade.Length - 1;
	}
}
