/*
 * Drives a Spine character between a looping idle and a one-shot talk on track 0. StartTalk queues
 * StartIdle, which the Complete handler runs once when the talk ends, so the character returns to
 * idle by itself.
 */
using Spine;
using Spine.Unity;
using System;

public class OnGroundCharacterController : Singleton<OnGroundCharacterController>
{
	public SkeletonAnimation anim;

	public string idle;

	public string talk;

	private Action action;

	public OnGroundCharacterController()
	{
		Singleton<OnGroundCharacterController>.Instance = this;
	}

	private void Start()
	{
		this.anim.state.Complete += this.StateOnComplete;
	}

	public void StartIdle()
	{
		this.anim.state.SetAnimation(0, this.idle, true);
	}

	public void StartTalk()
	{
		this.anim.state.SetAnimation(0, this.talk, false);
		this.action = new Action(this.StartIdle);
	}

	private void StateOnComplete(TrackEntry trackEntry)
	{
		if (this.action != null)
		{
			this.action();
			this.action = null;
		}
	}
}
