/*
 * Three kinds of idol: poisoner is 0, turret 1, splitter 2.
 */
namespace NorbeLor.EnemyObject.Idol
{
    public enum IdolType
    {
        poisoner,
        turret,
        splitter
    }
}
