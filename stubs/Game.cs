// Stand-in for the game: only the types and members the mod uses. The game itself is not rebuilt;
// the host (example/ or the tests) builds the window, the workstation and the item data.
using System;
using System.Collections.Generic;
using System.Globalization;

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod
{
}

public class XUiView
{
    public bool IsVisible { get; set; }
}

public class XUiV_Label : XUiView
{
    public string Text { get; set; }
}

public class XUiController
{
    readonly XUiController[] children;

    public XUiController(params XUiController[] _children)
    {
        children = _children;
    }

    // The base update chain: updates each child controller.
    public virtual void Update(float _dt)
    {
        foreach (XUiController child in children)
        {
            child.Update(_dt);
        }
    }
}

public class XUiC_ItemStack : XUiController
{
    public XUiV_Label timer = new XUiV_Label();
}

public class XUiC_WorkstationFuelGrid : XUiController
{
}

public class XUiC_CraftingQueue : XUiController
{
}

public class XUiC_WorkstationMaterialInputGrid : XUiController
{
    XUiM_Workstation workstationData;
    XUiController[] itemControllers;

    public XUiC_WorkstationMaterialInputGrid(XUiM_Workstation _workstationData,
                                             XUiController[] _itemControllers)
        : base(_itemControllers)
    {
        workstationData = _workstationData;
        itemControllers = _itemControllers;
    }

    public override void Update(float _dt)
    {
        base.Update(_dt);
    }
}

public class XUiC_WorkstationWindowGroup : XUiController
{
    XUiC_WorkstationFuelGrid fuelWindow;
    XUiC_CraftingQueue craftingQueue;
    XUiV_Label burnTimeLeft;
    public XUiM_Workstation WorkstationData;

    // Any of the windows may be null: a workstation with no fuel has no fuel window.
    public XUiC_WorkstationWindowGroup(XUiM_Workstation _workstationData,
                                       XUiC_WorkstationFuelGrid _fuelWindow,
                                       XUiC_CraftingQueue _craftingQueue,
                                       XUiV_Label _burnTimeLeft,
                                       params XUiController[] _windows)
        : base(_windows)
    {
        WorkstationData = _workstationData;
        fuelWindow = _fuelWindow;
        craftingQueue = _craftingQueue;
        burnTimeLeft = _burnTimeLeft;
    }

    public override void Update(float _dt)
    {
        base.Update(_dt);
    }
}

public class XUiM_Workstation
{
    public TileEntityWorkstation TileEntity;

    public XUiM_Workstation(TileEntityWorkstation _tileEntity)
    {
        TileEntity = _tileEntity;
    }

    public bool GetIsBurning()
    {
        return TileEntity.IsBurning;
    }

    public float GetTotalBurnTimeLeft()
    {
        return TileEntity.BurnTotalTimeLeft;
    }
}

public class TileEntityWorkstation
{
    string[] materialNames;
    ItemStack[] input;
    bool[] isModuleUsed;
    ItemStack[] tools;
    // The time left for the item being processed in each input slot.
    float[] timers;
    public bool IsBurning;
    public float BurnTotalTimeLeft;

    public TileEntityWorkstation(string[] _materialNames, ItemStack[] _input, float[] _timers,
                                 ItemStack[] _tools, bool[] _isModuleUsed)
    {
        materialNames = _materialNames;
        input = _input;
        timers = _timers;
        tools = _tools;
        isModuleUsed = _isModuleUsed;
    }

    public ItemStack[] Input => input;

    public float GetTimerForSlot(int _slot)
    {
        return timers[_slot];
    }
}

public class ItemStack
{
    public ItemValue itemValue;
    public int count;

    public ItemStack(ItemValue _itemValue, int _count)
    {
        itemValue = _itemValue;
        count = _count;
    }
}

public class ItemValue
{
    // 0 is the empty item.
    public int type;

    public ItemValue(int _type)
    {
        type = _type;
    }

    // Applies the crafting-time factor of the item's class; an item with no class changes nothing.
    public void ModifyValue(object _entity, object _recipe, PassiveEffects _passiveEffect,
                            ref float _originalValue, ref float _perc_value, FastTags _tags,
                            bool _useMods)
    {
        ItemClass itemClass = ItemClass.GetForId(type);
        if (itemClass != null && _passiveEffect == PassiveEffects.CraftingTime)
        {
            _perc_value *= itemClass.CraftingTimeFactor;
        }
    }
}

public enum PassiveEffects { CraftingTime }

public struct FastTags
{
    public string[] Names;

    public static FastTags Parse(string _tags)
    {
        return new FastTags { Names = _tags.Split(',') };
    }
}

public class MaterialBlock
{
    public string ForgeCategory;
}

public class ItemClass
{
    // The registry the host fills; id 0 is the empty item.
    static readonly List<ItemClass> list = new List<ItemClass> { null };

    public readonly int Id;
    public string Name;
    public MaterialBlock MadeOfMaterial;
    public float MeltTimePerUnit;
    public float CraftingTimeFactor;
    float weight;

    // Registers the class under the next id.
    public ItemClass(string _name, string _forgeCategory, float _weight = 0f,
                     float _meltTimePerUnit = 0f, float _craftingTimeFactor = 1f)
    {
        Name = _name;
        MadeOfMaterial = new MaterialBlock { ForgeCategory = _forgeCategory };
        weight = _weight;
        MeltTimePerUnit = _meltTimePerUnit;
        CraftingTimeFactor = _craftingTimeFactor;
        Id = list.Count;
        list.Add(this);
    }

    public float GetWeight()
    {
        return weight;
    }

    public static ItemClass GetForId(int _id)
    {
        return _id > 0 && _id < list.Count ? list[_id] : null;
    }

    public static ItemClass GetItemClass(string _name, bool _caseInsensitive)
    {
        return list.Find(c => c != null && string.Equals(c.Name, _name, _caseInsensitive
            ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
    }
}

public static class StringExtensions
{
    public static string ToCultureInvariantString(this float _value, string _format)
    {
        return _value.ToString(_format, CultureInfo.InvariantCulture);
    }

    public static bool EqualsCaseInsensitive(this string _s, string _other)
    {
        return string.Equals(_s, _other, StringComparison.OrdinalIgnoreCase);
    }
}
