// Tests of the game's core rules: flags, items, equipment, levels, saving.
using System.IO;
using Example;
using Game;
using UnityEngine;
using Xunit;
using Id = ItemData.Id;

/// <summary>
/// Each test calls Boot.Start first and works on a new SaveData; only the save test assigns one to
/// SaveData.Instance.
/// </summary>
public class CoreRulesTests
{
    [Fact]
    public void FlagByNameOrEnumIsOneFlag_MissingOrClearedIsFalse()
    {
        Boot.Start();
        var s = new SaveData();
        // A name that was never set reads false rather than failing.
        Assert.False(s.IsFlag("どこにもない"));
        s.SetFlag(SaveData.Flags.エンディング, true);
        Assert.True(s.IsFlag("エンディング"));
        s.SetFlag("エンカウントなし", true);
        Assert.True(s.IsFlag(SaveData.Flags.エンカウントなし));
        // Name and enum address one flag, so clearing it by name reads false through the enum.
        s.SetFlag("エンディング", false);
        Assert.False(s.IsFlag(SaveData.Flags.エンディング));
    }

    [Fact]
    public void ItemCountClampsBetweenZeroAndMax_ListHoldsOwnedItemsOfAType()
    {
        Boot.Start();
        var s = new SaveData();
        s.AddItemNum(Id.クギ, 3);
        // 3 then −1 leaves 2; +100 then stops at the item's maximum, and −100 stops at zero
        // instead of going negative.
        s.AddItemNum(Id.クギ, -1);
        Assert.Equal(2, s.GetItemNum(Id.クギ));
        s.AddItemNum(Id.クギ, 100);
        Assert.Equal(ItemData.GetMaxCount(Id.クギ), s.GetItemNum(Id.クギ));
        s.AddItemNum(Id.クギ, -100);
        Assert.Equal(0, s.GetItemNum(Id.クギ));
        s.AddItemNum(Id.指輪, 1);
        s.AddItemNum(Id.鍋, 1);
        s.AddItemNum(Id.棒, 1);
        // Only owned items of the asked type are listed, so 指輪 goes to Accessory; 鍋 was added
        // before 棒 yet is listed after it, so the list does not keep the order of adding.
        Assert.Equal(new[] { Id.棒, Id.鍋 }, s.GetItemList(ItemData.Type.Weapon));
        Assert.Equal(new[] { Id.指輪 }, s.GetItemList(ItemData.Type.Accessory));
        Assert.Empty(s.GetItemList(ItemData.Type.Item));
    }

    [Fact]
    public void EquipmentFillsItsSlot_AddsItsPower_CountsWearers()
    {
        Boot.Start();
        var s = new SaveData();
        var c = s.Character[1];
        // The test expects ItemData and the character at index 1 to agree in refusing ホウキ.
        Assert.False(ItemData.GetEquip(Id.ホウキ, 1));
        Assert.False(c.CanEquip(Id.ホウキ));
        Assert.True(c.CanEquip(Id.ハンマー));
        // Totals are read before equipping, so the checks below can show that each slot adds its
        // item's attack and defense on top.
        int attack = c.GetTotalAttack(), defense = c.GetTotalDefense();
        c.SetEquip(Id.鍋);
        c.SetEquip(Id.指輪);
        // Two characters wearing 指輪 make its equip count 2; clearing one accessory slot brings it
        // to 1 and leaves the weapon on.
        s.Character[2].SetEquip(Id.指輪);
        Assert.Equal(Id.鍋, c.GetEquip(ItemData.Type.Weapon));
        Assert.Equal(Id.指輪, c.GetEquip(ItemData.Type.Accessory));
        Assert.Equal(attack + ItemData.GetAttack(Id.鍋) + ItemData.GetAttack(Id.指輪), c.GetTotalAttack());
        Assert.Equal(defense + ItemData.GetDefense(Id.鍋) + ItemData.GetDefense(Id.指輪), c.GetTotalDefense());
        Assert.Equal(2, s.GetItemEquipNum(Id.指輪));
        c.ResetEquip(ItemData.Type.Accessory);
        Assert.Equal(Id.None, c.GetEquip(ItemData.Type.Accessory));
        Assert.False(c.IsEquip(Id.指輪));
        Assert.True(c.IsEquip(Id.鍋));
        Assert.Equal(1, s.GetItemEquipNum(Id.指輪));
    }

    [Fact]
    public void LevelRisesAtExpThresholds_HeartAndMpClampToTheLevelsMax()
    {
        Boot.Start();
        var c = new SaveData().Character[0];
        Assert.Equal(0, c.Level);
        // One Exp below the level 1 threshold stays at level 0, and reaching it exactly gives
        // level 1 with that level's maxima.
        c.Exp = LevelData.GetExp(0, 1) - 1;
        Assert.Equal(0, c.Level);
        c.Exp = LevelData.GetExp(0, 1);
        Assert.Equal(1, c.Level);
        Assert.Equal(LevelData.GetHp(0, 1), c.MaxHeart);
        Assert.Equal(LevelData.GetMp(0, 1), c.MaxMp);
        Assert.True(LevelData.GetHp(0, 0) < c.MaxHeart);
        // A huge Exp stops at level 19 (0-based); Heart and Mp then clamp to that level's maxima
        // going up and to 0 going down.
        c.Exp = 1000000;
        Assert.Equal(19, c.Level);
        c.Heart += 1000000;
        c.Mp += 1000000;
        Assert.Equal(LevelData.GetHp(0, 19), c.Heart);
        Assert.Equal(LevelData.GetMp(0, 19), c.Mp);
        c.Heart -= 1000000;
        c.Mp -= 1000000;
        Assert.Equal(0, c.Heart);
        Assert.Equal(0, c.Mp);
    }

    [Fact]
    public void SaveWritesTheSlotFile_LoadGivesTheGameBack_MissingFileLoadsNothing()
    {
        Boot.Start();
        var s = SaveData.Instance = new SaveData();
        s.RoomScene = "洋館１階";
        s.SetFlag("洋館１階_扉", true);
        s.AddItemNum(Id.クギ, 4);
        s.Character[2].Name = "まい";
        s.Character[0].Exp = 60;
        s.Character[0].Heart = 7;
        GameData.Instance.Save("slot0", new Vector3(1.5f, -2f, 0f));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "slot0.json")));
        // A blank instance goes in first, so the asserts below pass only if Load puts what it read
        // into SaveData.Instance.
        SaveData.Instance = new SaveData();
        Assert.True(GameData.Instance.Load("slot0"));
        var l = SaveData.Instance;
        Assert.Equal(new Vector3(1.5f, -2f, 0f), l.Position);
        Assert.Equal("洋館１階", l.RoomScene);
        Assert.True(l.IsFlag("洋館１階_扉"));
        Assert.Equal(4, l.GetItemNum(Id.クギ));
        Assert.Equal("まい", l.Character[2].Name);
        Assert.Equal(60, l.Character[0].Exp);
        Assert.Equal(7, l.Character[0].Heart);
        // No slot1 file was written, so loading it gives null.
        Assert.Null(MyCommon.Load<SaveData>("slot1.json"));
    }
}
