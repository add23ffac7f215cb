/*
 * A legacy Siaqodb store is built by hand in the persistent data folder, then the game's first
 * start is checked to have copied its parameters, map chunk and item into the game's database. A
 * second start after Host.Reset then shows that the copy is not repeated over data saved since.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MigrationTests : GameTest
{
    [Fact]
    public void ALegacyStoreIsMovedIntoSQLiteAtTheFirstStartOnly()
    {
        const string itemGuid = "5d1c3a0e-7b2f-4c6a-9e8d-1f2a3b4c5d6e";
        var sqo = new Sqo.Siaqodb(Path.Combine(Application.persistentDataPath, "sqo"));
        sqo.StoreObject(new DBParametrData(SaveController.MAP_GENERATED, 0) { BoolValue = true });
        sqo.StoreObject(new DBParametrData(200, 0) { IntValue = 1234 });
        var chunk = new ChunkData();
        for (int x = 0; x < DBController.CHUNK_SIDE_SIZEX; x++)
            for (int y = 0; y < DBController.CHUNK_SIDE_SIZEY; y++)
                chunk.cells[x * DBController.CHUNK_SIDE_SIZEY + y] = x == 2 && y == 3
                    ? new DBDataEmptyBLock { PositionX = x, PositionY = -y, Flags = "", RndSprites = "" }
                    : new DBDataFilledBlock { PositionX = x, PositionY = -y, IsDigable = true };
        sqo.StoreObject(chunk);
        sqo.StoreObject(new DBDateItem { PositionX = 1, PositionY = -1, Guid = itemGuid, State = ItemBehaviour.ItemState.InBag });
        sqo.Close();

        StartAndPlay();
        var db = Singleton<DBController>.Instance;
        Assert.Equal(1234, db.GetParamData(200, 0).IntValue);
        // The one empty cell arrives as an EMPTY block at (2, -3).
        Assert.Equal(BlockType.EMPTY, db.GetObjects<DBDataUBlock>(0).Single(b => b.PositionX == 2 && b.PositionY == -3).BlockType);
        Assert.Contains(db.GetObjects<DBDateItem>(0), i => i.Guid == itemGuid);
        // The legacy store is marked as moved, so a wiped save does not bring it back.
        Assert.Contains(new Sqo.Siaqodb(Path.Combine(Application.persistentDataPath, "sqo")).Query<DBParametrData>(), p => p.paramid == 5000);

        // The next start keeps what the game saved since.
        MoneyController.Instance.AddMoney(5);
        PauseAndSave();
        Assert.Empty(Host.Errors);
        Host.Reset();
        StartAndPlay();
        // 1239 is the imported 1234 plus the 5 added, so the second start kept the saved balance
        // and did not import 1234 again.
        Assert.Equal(1239, MoneyController.Instance.Money);
        Assert.Empty(Host.Errors);
    }
}
