/*
 * Four direction values: up is 0, down 1, left 2, right 3.
 */
namespace NorbeLor.EnemyObject.Idol
{
    public enum GraphicVector
    {
        up,
        down,
        left,
        right
    }
}
