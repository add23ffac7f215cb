/*
 * Event types for the achievement flow. Each is an immutable payload that its static Call helper
 * raises through BaseEvent.Call. Progress events carry a condition type together with a value or
 * an item, and only running stages consume them. Stages then raise completion or data-changed
 * events that carry themselves. The award and new-stage events carry the stage they concern, and
 * the window-close event carries the whole achievement.
 */
using UnityEngine;
using ExEvent;

public class AchievementEvents
{
   
    public sealed class OnProgressAdd : BaseEvent
    {
        /// <summary>
        /// The value is added to a stage's progress, or replaces it when the achievement uses set
        /// mode.
        /// </summary>
        public OnProgressAdd(AchievementConditionTypes type, float value)
        {
            this.type = type;
            this.value = value;
        }

        public AchievementConditionTypes type
        {
            get;
            private set;
        }
        public float value
        {
            get;
            private set;
        }

        public static void Call(AchievementConditionTypes type, float value)
        {
            BaseEvent.Call(new OnProgressAdd(type, value));
        }
    }
    public sealed class OnProgressAddWithItem : BaseEvent
    {
        /// <summary>
        /// Stages compare the item with their condition's item, and only USE_ITEM stages react.
        /// </summary>
        public OnProgressAddWithItem(AchievementConditionTypes type, AbstractItem item)
        {
            this.type = type;
            this.item = item;
        }

        public AchievementConditionTypes type
        {
            get;
            private set;
        }
        public AbstractItem item
        {
            get;
            private set;
        }

        public static void Call(AchievementConditionTypes type, AbstractItem item)
        {
            // Logs every call before raising the event.
            MonoBehaviour.print("Call add progress " + type + " " + item);
             BaseEvent.Call(new OnProgressAddWithItem(type, item));
        }
    }
    /// <summary>
    /// Raised by a stage right after its status becomes COMPLETED.
    /// </summary>
    public sealed class OnCompleteAchievementStage : BaseEvent
    {
        public OnCompleteAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage
        {
            get;
            private set;
        }
     

        public static void Call(AchievementStage stage)
        {
            BaseEvent.Call(new OnCompleteAchievementStage (stage));
        }
    }
    /// <summary>
    /// Raised after a progress change that leaves the stage running, so it never fires on the
    /// change that completes the stage.
    /// </summary>
    public sealed class OnChangeAchievementStageData : BaseEvent
    {
        public OnChangeAchievementStageData(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage
        {
            get;
            private set;
        }


        public static void Call(AchievementStage stage)
        {
            BaseEvent.Call(new OnChangeAchievementStageData(stage));
        }
    }
    public sealed class OnClickGetAwardForAchievementStage : BaseEvent
    {
        public OnClickGetAwardForAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage
        {
            get;
            private set;
        }


        public static void Call(AchievementStage stage)
        {
            BaseEvent.Call(new OnClickGetAwardForAchievementStage(stage));
        }
    }
    public sealed class OnGetAwardAchievementStage : BaseEvent
    {
        public OnGetAwardAchievementStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage
        {
            get;
            private set;
        }


        public static void Call(AchievementStage stage)
        {
            BaseEvent.Call(new OnGetAwardAchievementStage(stage));
        }
    }
    public sealed class OnStartNewStage : BaseEvent
    {
        public OnStartNewStage(AchievementStage stage)
        {
            this.stage = stage;
        }

        public AchievementStage stage
        {
            get;
            private set;
        }


        public static void Call(AchievementStage stage)
        {
            BaseEvent.Call(new OnStartNewStage(stage));
        }
    }
    /// <summary>
    /// Unlike the other events, this one carries the whole achievement rather than a single stage.
    /// </summary>
    public sealed class OnCloseAwardWindow : BaseEvent
    {
        public OnCloseAwardWindow(AchievementData achievement)
        {
            this.achievement = achievement;
        }

        public AchievementData achievement
        {
            get;
            private set;
        }


        public static void Call(AchievementData achievement)
        {
            BaseEvent.Call(new OnCloseAwardWindow(achievement));
        }
    }
}
