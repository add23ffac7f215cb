/*
 * Hides or destroys its game object depending on whether the tutorial is running, then removes
 * this component so the check is made once. When no loading screen is active, Start runs the check
 * at once. Otherwise the InitByLocation or OnFinishLoad application-event handlers run it.
 */
using System;

using ApplicationEvents;

using ExEvent;

using UnityEngine;

using Object = UnityEngine.Object;

public class TutorialDependObject : EventBehaviour
{
    /// <summary>
    /// When set, the object is hidden or destroyed while the tutorial is running.
    /// </summary>
    public bool disableIfTutorial;

    /// <summary>
    /// When set, the object is hidden or destroyed while the tutorial is not running.
    /// </summary>
    public bool disableIfNotTutorial;

    /// <summary>
    /// Destroys the whole game object instead of deactivating it.
    /// </summary>
    public bool destroyInsteadOfDisable;

    private void Start()
    {
        if (LoadingScreen.IS_LOADING_NOW)
        {
            return;
        }

        // Passing null is fine because the handler never reads its argument.
        this.InitByLocation(null);
    }

    [ExEventHandler(typeof(ApplicationEvents.InitByLocation), false)]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        if (this.disableIfNotTutorial && !LevelController.ISTutorialStarted())
        {
            if (!this.destroyInsteadOfDisable)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }

        if (this.disableIfTutorial && LevelController.ISTutorialStarted())
        {
            if (!this.destroyInsteadOfDisable)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }

        // Destroys only this component; the game object stays, possibly inactive.
        UnityEngine.Object.Destroy(this);
    }

    [ExEventHandler(typeof(ApplicationEvents.OnFinishLoad), false)]
    public void OnLoad(ApplicationEvents.OnFinishLoad e)
    {
        if (this.disableIfNotTutorial && !LevelController.ISTutorialStarted())
        {
            if (!this.destroyInsteadOfDisable)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }

        if (this.disableIfTutorial && LevelController.ISTutorialStarted())
        {
            if (!this.destroyInsteadOfDisable)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }

        UnityEngine.Object.Destroy(this);
    }
}
