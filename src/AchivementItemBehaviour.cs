/*
 * A collection item lying in the world. Its collection comes from the location data it was made
 * from (AchievmentGroup); it is not a simple item, so ItemsController saves it through this type.
 */
public class AchivementItemBehaviour : ItemBehaviour
{
    public override bool IsSimple
    {
        get
        {
            return false;
        }
    }
}
