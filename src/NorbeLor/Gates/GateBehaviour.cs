/*
 * A gate on the map that registers itself with GateManager while enabled, tracks whether the
 * player is inside its trigger, and shows closed and ready states through two sprite overlays made
 * transparent when it opens or becomes ready. Spawn clones it at a position after calling
 * ExplodeZone there, reading its number from spawn parameters. Save writes its open flag, number
 * and position to the DB as a gate record, and assigning data restores the number and the open
 * look.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using factoryFramework.database;

namespace NorbeLor.Gates {
	public class GateBehaviour : ICanBeInTemplate, IGuidObject {

		private DBDataGate _data = null;

		private GuidForObject guidForObject;

		public int gateNum;

		private bool _inTrigger;

		[HideInInspector]
		public bool isOut;

		public SpriteRenderer gateCloseObject;
		public SpriteRenderer gateIndicatorClose;

		public DBDataGate data {
			get {
				return _data;
			}set{
				// Assigning data applies it at once through SetData; a null value throws there
				// when Number is read.
				_data = value;
				this.SetData(_data);
			}
		}

		public bool isOpen {
			get;
			set;
		}

		ProgressBarController _progressBar = null;

		public GuidForObject GuidForObject {
			get {
				// Looks the component up once and caches it; ItemGUID and ItemGUIDString both go
				// through this property.
				if (this.guidForObject == null)
					this.guidForObject = GetComponent<GuidForObject>();
				return this.guidForObject;
			}
		}
		public Guid ItemGUID {
			get {
				return this.GuidForObject.ItemGUID;
			}
		}
		public string ItemGUIDString {
			get {
				return this.GuidForObject.ItemGUIDString;
			}
		}

		void OnEnable () {
			GateManager.Instance.AddGateBehaviour (this);
		}
		void OnDestroy() {
			// Any exception from the removal is swallowed, so OnDestroy never throws from here.
			try {
				GateManager.Instance.RemoveGateBehaviour (this);
			} catch {}
		}

		void OnTriggerEnter2D (Collider2D collision) {
			var pl = collision.GetComponent<PlayerController> ();
			if (pl != null) {
				this.PlayerEnter ();
			}
		}
		void OnTriggerExit2D (Collider2D collision) {
			var pl = collision.GetComponent<PlayerController> ();
			if (pl != null) {
				this.PlayerExit ();
			}
		}

		private void PlayerEnter() {
			this._inTrigger = true;
			if (SleepController.Instance.IsSleeping)
				return;
		}
		private void PlayerExit() {
			this.isOut = false;
			this._inTrigger = false;
		}

		public void UseGate() {
			GateManager.Instance.UseGate (this);
		}

		public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null) {
			MapController.Instance.ExplodeZone (0, new Vector2 (posX, posY), false, false, null, false, false, false, true);

			// Clones this object, so the clone starts with this gate's field values before
			// SetParam overrides gateNum.
			GameObject o = Instantiate (this.gameObject, new Vector3 (posX, posY, 0), Quaternion.identity);
			o.SetActive (true);

			o.transform.SetParent (Map.Instance.transform);

			o.GetComponent<GateBehaviour> ().SetParam (spawnParam);
		}

		public void SetParam(List<KeyValuePairSer> spawnParam) {
			if (spawnParam == null)
				return;
			foreach (var item in spawnParam) {
				switch (item.key) {
					case "number":
						// Only the number key is read, other keys are ignored, and int.Parse
						// throws on a value that is not an integer.
						this.gateNum = int.Parse (item.value);
					break;
				}
			}
		}

		public void SetOpen () {
			this.isOpen = true;
			// Alpha 0 hides the closed overlay while it stays in the scene.
			this.gateCloseObject.color = new Color (1f, 1f, 1f, 0f);
		}
		public void SetReady () {
			this.gateIndicatorClose.color = new Color (1f, 1f, 1f, 0f);
		}

		public void StartOpen () {
			// Needs clips named GateOpen and GateReady on the Animation component.
			this.GetComponent<Animation>().Play("GateOpen");
		}
		public void StartReady () {
			this.GetComponent<Animation>().Play("GateReady");
		}

		public void Save() {
			// Reuses the record set through data when there is one, so the same DB object is
			// updated; a new gate gets a fresh record.
			if (this._data == null)
				this._data = new DBDataGate ();
			
			_data.Class = DBDataGate.GateClass.gate;
			
			this._data.IsOpen = this.isOpen;
			this._data.Number = this.gateNum;

			this._data.positionX = this.transform.position.x;
			this._data.positionY = this.transform.position.y;
			
			DBController.Instance.AddObject<DBDataGate> (this._data, false);
		}

		public void SetData(DBDataGate data) {
			this._data = data;
			gateNum = this._data.Number;
			// Only an open record changes the look; a closed record leaves the overlays as they
			// are.
			if (this._data.IsOpen)
				this.SetOpen ();
		}

	}
}
