/*
 * Plays one of three cloud animators when any collider enters the trigger and reverses whichever
 * are active on exit, choosing the cloud from PortalController progress on each Show.
 */
using UnityEngine;

public class PortalCloudBehaviour : MonoBehaviour
{
    public Animator animFull, animQuestion, animNotFull;

	public void HideAndDisable() {
		Hide();
	}
    public virtual void OnTriggerEnter2D(Collider2D other) {
		Show();
    }
    public virtual void OnTriggerExit2D(Collider2D other) {
		Hide();
    }

	public void Hide() {
		if (animFull.gameObject.activeInHierarchy) {
			animFull.Play("CloudAnimReverse");
		}
		if (animNotFull.gameObject.activeInHierarchy) {
			animNotFull.Play("CloudAnimReverse");
		}
		if (animQuestion.gameObject.activeInHierarchy) {
			animQuestion.Play("CloudAnimReverse");
		}
	}
	public void Show() {
		Animator anim = null;
		bool isDigged = Singleton<PortalController>.Instance.PartWasDigged();
		if (isDigged) {
			if (Singleton<PortalController>.Instance.AllPartsCollected()) {
				// When all parts are collected but a next location is set, anim stays null and no
				// cloud shows.
				if (LevelController.currentLevelData.nextLocation == null) {
					anim = animFull; 
				}
			}
			else{
				anim = animNotFull; 
			}
		}
		else {
 			anim = animQuestion; 
		}
		
		if (anim != null) {
		anim.gameObject.SetActive(true);
		anim.Play("CloudAnim");
		// The parent is activated as well, because a child stays hidden while its parent is
		// inactive.
		anim.transform.parent.gameObject.SetActive(true);
		}
	}

	public void OnSetParts() {
		if (!animFull.gameObject.activeInHierarchy) {
			Hide();
		}
		Show();
	}

}
