using System;
using System.IO;
using HarmonyLib;
using UnityEngine;
using Xunit;

// Harmony patches are process-wide, so the mod is loaded once, as the game does, and the tests
// stay in one class to run one after another.
public class SeldaRelTests
{
    static readonly string startOutput = Start();
    static readonly ItemClass ore = new ItemClass("ore", "iron", 2f, 5f);
    static readonly ItemClass clay = new ItemClass("clay", "clay", 3f, 0f);
    static readonly ItemClass lead = new ItemClass("lead", "lead", 2f, 5f);
    static readonly ItemClass[] units
        = { new ItemClass("unit_iron", "iron"), new ItemClass("unit_clay", "clay") };
    static readonly ItemClass tool = new ItemClass("tool", null, _craftingTimeFactor: 0.5f);

    static string Start()
    {
        // Console output is redirected around the start-up so that its log lines can be checked
        // later, and the previous writer is then put back.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        new SeldaRel.SeldaRel_Init().InitMod(new Mod());
        Console.SetOut(console);
        return output.ToString();
    }

    static ItemStack Stack(ItemClass _itemClass, int _count)
    {
        // A null class maps to id 0, the empty item, which is used for the unused second tool
        // slot.
        return new ItemStack(new ItemValue(_itemClass?.Id ?? 0), _count);
    }

    // Updates a grid of one slot holding _count items with 0.3 s left on the current one.
    static XUiV_Label SlotTimer(ItemClass _itemClass, int _count, bool _moduleUsed = false,
                                string[] _materialNames = null)
    {
        // The default material list includes lead, but no unit_lead class is registered. The
        // single module flag decides whether the 0.5 factor of the tool in tool slot 0 counts.
        TileEntityWorkstation forge = new TileEntityWorkstation(
            _materialNames ?? new[] { "iron", "clay", "lead" }, new[] { Stack(_itemClass, _count) },
            new[] { 0.3f }, new[] { Stack(tool, 1), Stack(null, 0) }, new[] { _moduleUsed });
        XUiC_ItemStack slot = new XUiC_ItemStack();
        new XUiC_WorkstationMaterialInputGrid(new XUiM_Workstation(forge), new[] { slot }).Update(0f);
        return slot.timer;
    }

    // Updates a grid of one controller over slots of one ore each, with these times left.
    static void UpdateGrid(XUiC_ItemStack _slot, params float[] _timers)
    {
        // Every time left becomes a slot of one ore, but only one controller is given, so there
        // can be more slots than controllers.
        TileEntityWorkstation forge = new TileEntityWorkstation(new[] { "iron" },
            Array.ConvertAll(_timers, _ => Stack(ore, 1)), _timers, new ItemStack[0], new[] { false });
        new XUiC_WorkstationMaterialInputGrid(new XUiM_Workstation(forge), new[] { _slot }).Update(0f);
    }

    static string BurnTimeLeft(float _seconds, bool _hasFuelWindow = true)
    {
        TileEntityWorkstation forge = new TileEntityWorkstation(
            new string[0], new ItemStack[0], new float[0], new ItemStack[0], new[] { false });
        forge.BurnTotalTimeLeft = _seconds;
        // The sentinel text shows whether the update wrote to the label at all.
        XUiV_Label label = new XUiV_Label { Text = "unchanged" };
        new XUiC_WorkstationWindowGroup(new XUiM_Workstation(forge),
            _hasFuelWindow ? new XUiC_WorkstationFuelGrid() : null, new XUiC_CraftingQueue(),
            label).Update(0f);
        return label.Text;
    }

    class CountingItemStack : XUiC_ItemStack
    {
        public int updates;

        /// <summary>
        /// The base update is not called, so this only counts how often the grid updates its child.
        /// </summary>
        public override void Update(float _dt)
        {
            updates++;
        }
    }

    [Fact]
    public void StartLogsTurnsOffStackTracesAndPatches()
    {
        Assert.StartsWith(" Loading Patch: SeldaRel+SeldaRel_Init", startOutput);
        Assert.Equal(StackTraceLogType.None, Application.GetStackTraceLogType(LogType.Log));
        Assert.Equal(StackTraceLogType.None, Application.GetStackTraceLogType(LogType.Warning));
        Assert.Single(Harmony.GetPatchInfo(
            AccessTools.Method(typeof(XUiC_WorkstationMaterialInputGrid), "Update")).Prefixes);
        Assert.Single(Harmony.GetPatchInfo(
            AccessTools.Method(typeof(XUiC_WorkstationWindowGroup), "Update")).Postfixes);
    }

    [Fact]
    public void SlotTimerShowsTimeLeftForTheWholeStackAndIdleSlotIsHidden()
    {
        // 0.3 + 2 x 5 x 399 + 0.95 = 3991.25 s
        XUiV_Label timer = SlotTimer(ore, 400);
        // Flooring 3991.25 s gives 3991 s, which is 1 h 6 min 31 s.
        Assert.Equal("01:06:31", timer.Text);
        Assert.True(timer.IsVisible);

        XUiC_ItemStack slot = new XUiC_ItemStack();
        // The label is first set visible so that the assertion can show the update turning it off
        // for a slot with no time left.
        slot.timer.IsVisible = true;
        UpdateGrid(slot, 0f);
        Assert.False(slot.timer.IsVisible);
    }

    [Fact]
    public void BurnTimeLabelShowsTotalBurnTimeLeft()
    {
        Assert.Equal("01:02:05", BurnTimeLeft(3725f));
    }

    [Fact]
    public void ToolFactorCountsOnlyWhileModuleZeroIsUsed()
    {
        // With the factor, 0.3 + 2 x 5 x 4 x 0.5 + 0.95 = 21.25 s, shown as 21 s. Without it, the
        // 40 s of melting gives 41.25 s, shown as 41 s.
        Assert.Equal("00:00:21", SlotTimer(ore, 5, _moduleUsed: true).Text);
        Assert.Equal("00:00:41", SlotTimer(ore, 5, _moduleUsed: false).Text);
    }

    [Fact]
    public void ItemWithNoUnitClassOrMaterialShowsOnlyTheSlotTime()
    {
        // Lead has no unit class, and the second forge does not list iron. In both cases only 0.3
        // + 0.95 = 1.25 s is left, which floors to 1 s.
        Assert.Equal("00:00:01", SlotTimer(lead, 5).Text);
        Assert.Equal("00:00:01", SlotTimer(ore, 5, _materialNames: new[] { "clay" }).Text);
    }

    [Fact]
    public void MeltTimePerUnitOfZeroCountsAsOne()
    {
        // 0.3 + 3 x 1 x 4 + 0.95 = 13.25 s
        Assert.Equal("00:00:13", SlotTimer(clay, 5).Text);
    }

    [Fact]
    public void GridWithFewerControllersThanSlotsStaysInBothArrays()
    {
        XUiC_ItemStack slot = new XUiC_ItemStack();
        // Two slots with only one controller must not index past either array, and that controller
        // shows the first slot.
        UpdateGrid(slot, 1f, 1f);
        Assert.Equal("00:00:01", slot.timer.Text);
    }

    [Fact]
    public void GridUpdateRunsTheBaseUpdateChainOnce()
    {
        CountingItemStack slot = new CountingItemStack();
        UpdateGrid(slot, 1f);
        // Exactly one update shows that the grid's patch does not run the child chain a second
        // time.
        Assert.Equal(1, slot.updates);
    }

    [Fact]
    public void WindowWithNoFuelWindowLeavesTheLabel()
    {
        // Without a fuel window, the label keeps its sentinel text.
        Assert.Equal("unchanged", BurnTimeLeft(3725f, _hasFuelWindow: false));
    }

    [Fact]
    public void HoursAreNotWrappedAt24()
    {
        // 90000 s is 25 full hours, shown as 25 rather than wrapping to 01.
        Assert.Equal("25:00:00", BurnTimeLeft(90000f));
        // 0.3 + 2 x 5 x 9000 + 0.95 = 90001.25 s
        Assert.Equal("25:00:01", SlotTimer(ore, 9001).Text);
    }
}
