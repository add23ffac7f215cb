/*
 * Holds one map chunk's grid position and its cells, a 4 by 5 array, tagged with the current
 * level.
 */
using factoryFramework.database;
public class ChunkData : DBDataAbstract
{
	[Sqo.Attributes.Index]
	public int x;
	
	[Sqo.Attributes.Index]
	public int y;

	public DBDataBlock[] cells;

	public ChunkData():base(LevelController.currentLevel)
	{
		cells = new DBDataBlock[DBController.CHUNK_SIDE_SIZEX * DBController.CHUNK_SIDE_SIZEY];
	}
}
