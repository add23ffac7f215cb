/*
 * A collection item lying in the world. Its collection comes from the location data it was made
 * from (AchievmentGroup); it is not a simple item, so ItemsController saves it through this type.
 * Once it reaches the bag it is handed to the collection controller, which collects it.
 */
using System;

public class AchivementItemBehaviour : ItemBehaviour
{
    public override bool IsSimple
    {
        get
        {
            return false;
        }
    }

    void OnEnable()
    {
        CheckAchievment -= OnCheckAchievment;
        CheckAchievment += OnCheckAchievment;
    }

    void OnCheckAchievment(object sender, EventArgs e)
    {
        Singleton<CollectionController>.Instance.itemToComplete = this;
    }
}
