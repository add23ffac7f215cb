/*
 * State of an achievement stage, saved as its int value in DBAchievementData. A stage counts while
 * RUNNING, waits for its award while COMPLETED, and AWARDED marks the last stage of an achievement
 * whose award was taken.
 */
public enum AchievementStageStatus
{
    RUNNING = 0,
    COMPLETED = 1,
    AWARDED = 2
}
