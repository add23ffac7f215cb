/*
 * Drives grandma's Spine animation on track 0: a looping idle, a looping jump (an achievement award
 * is waiting) and a one-shot talk that returns to idle by itself when it completes.
 */
using System;
using Spine;
using Spine.Unity;

public class GrandmaCharacterController : Singleton<GrandmaCharacterController>
{
	public SkeletonAnimation anim;

	public string idle;

	public string talk;

	public string jump;

	private Action action;

	public GrandmaCharacterController()
	{
		Singleton<GrandmaCharacterController>.Instance = this;
	}

	private void Start()
	{
		this.anim.state.Complete += this.StateOnComplete;
	}

	public void StartIdle()
	{
		this.action = null;
		this.anim.state.SetAnimation(0, this.idle, true);
	}

	public void StartSpeak()
	{
		this.anim.state.SetAnimation(0, this.talk, false);
		this.action = this.StartIdle;
	}

	public void StartJump()
	{
		this.action = null;
		this.anim.state.SetAnimation(0, this.jump, true);
	}

	private void StateOnComplete(TrackEntry trackEntry)
	{
		if (this.action != null)
		{
			Action a = this.action;
			this.action = null;
			a();
		}
	}
}
