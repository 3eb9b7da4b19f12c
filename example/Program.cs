// Plays the game's part: loads the mod, fills the item data, opens a forge's window and updates it
// once, as a frame does.
using System;

// Runs the mod's start-up before any window exists, so its patches are in place when the window is
// updated below.
new SeldaRel.SeldaRel_Init().InitMod(new Mod());

// Each ItemClass takes the next registry id, with id 0 kept for the empty item, so these five
// classes get ids 1 to 5 in this order.
ItemClass scrapIron = new ItemClass("resourceScrapIron", "iron", 1f, 3f);
ItemClass clay = new ItemClass("resourceClayLump", "clay", 2f, 5f);
new ItemClass("unit_iron", "iron");
new ItemClass("unit_clay", "clay");
ItemClass anvil = new ItemClass("toolAnvil", null, _craftingTimeFactor: 0.5f);

// The third input slot holds the empty item (type 0, count 0), and the single true module flag
// lets the anvil's 0.5 crafting-time factor apply.
TileEntityWorkstation forge = new TileEntityWorkstation(
    new[] { "iron", "clay" },
    new[] {
        new ItemStack(new ItemValue(scrapIron.Id), 500),
        new ItemStack(new ItemValue(clay.Id), 20),
        new ItemStack(new ItemValue(0), 0) },
    new[] { 1.2f, 4f, 0f },
    new[] { new ItemStack(new ItemValue(anvil.Id), 1) },
    new[] { true });
forge.IsBurning = true;
forge.BurnTotalTimeLeft = 3725f;

XUiM_Workstation workstation = new XUiM_Workstation(forge);
XUiC_ItemStack[] slots = { new XUiC_ItemStack(), new XUiC_ItemStack(), new XUiC_ItemStack() };
XUiV_Label burnTimeLeft = new XUiV_Label();
XUiC_WorkstationWindowGroup window = new XUiC_WorkstationWindowGroup(
    workstation, new XUiC_WorkstationFuelGrid(), new XUiC_CraftingQueue(), burnTimeLeft,
    new XUiC_WorkstationMaterialInputGrid(workstation, slots));

// One frame: the window's update runs the base chain, which updates the material grid and, through
// it, each slot controller.
window.Update(0.05f);

for (int i = 0; i < slots.Length; i++)
{
    Console.WriteLine($"Input slot {i}: " + (slots[i].timer.IsVisible ? slots[i].timer.Text : "hidden"));
}
// The burn time is 3725 s, which the tests expect to read as 01:02:05.
Console.WriteLine("Burn time left: " + burnTimeLeft.Text);
