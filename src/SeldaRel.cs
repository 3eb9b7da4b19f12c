/*
 * Adds remaining-time readouts to workstation windows by patching the game's UI through Harmony.
 * When the mod loads, the init class applies every patch class in the assembly. The input-grid
 * prefix replaces the grid's Update: it runs the base XUiController.Update through a
 * reverse-patched stub, then writes an HH:MM:SS countdown on each smelting input slot, using
 * GetTotalTime to price the rest of the stack. A separate postfix rewrites the window group's
 * burn-time label after the original Update has run.
 */
using System;
using Com.Bilug.Log;
using HarmonyLib;
using UnityEngine;

public class SeldaRel
{
    public class SeldaRel_Init : IModApi
    {
        public void InitMod(Mod _modInstance)
        {
            Log.Out(" Loading Patch: " + GetType().ToString());
            // Log and Warning messages are printed without stack traces; other log types keep
            // their current setting.
            UnityEngine.Application.SetStackTraceLogType(
                UnityEngine.LogType.Log, 
                UnityEngine.StackTraceLogType.None);
            UnityEngine.Application.SetStackTraceLogType(
                UnityEngine.LogType.Warning, 
                UnityEngine.StackTraceLogType.None);
            // The Harmony id is the init class's type name, and PatchAll picks up every
            // HarmonyPatch-attributed class in this assembly, including the nested ones below.
            var harmony = new Harmony(GetType().ToString());
            harmony.PatchAll(System.Reflection.Assembly.GetExecutingAssembly());
        }
    }

    // XUiC_WorkstationWindowGroup 
    //      windows (for input output crafting queue)/slotwindows/inputgrid
    // XUiC_WorkstationMaterialInputGrid
    //    Update()
    [HarmonyPatch(
        typeof(XUiC_WorkstationMaterialInputGrid))]
    [HarmonyPatch("Update")]
    [HarmonyPatch(new Type[] { typeof(float) })]
    public class PatchXUiC_WorkstationMaterialInputGridUpdate
    {
        // Returning false skips the original Update entirely, so everything it would have done for
        // this grid must be redone here.
        static bool Prefix(XUiC_WorkstationMaterialInputGrid __instance, 
                             ref float _dt,
                             ref XUiM_Workstation ___workstationData,
                             ref XUiController[] ___itemControllers)
        {
            // Runs the base XUiController.Update body, not the grid's override, so child
            // controllers still update while the grid's own logic is replaced.
            PatchXUiController.Update(__instance, _dt);

            // Bounding by both arrays keeps the index valid whether the workstation has more input
            // slots than item controllers or the reverse.
            for (int i = 0; i < ___workstationData.TileEntity.Input.Length
                            && i < ___itemControllers.Length; i++)
            {
                float timerForSlot = ___workstationData.TileEntity.GetTimerForSlot(i);

                if (timerForSlot > 0f)
                {
                    // The displayed time is the rest of the stack plus the current item's
                    // remaining timer plus 0.95. For example, 10 items at 5 seconds each with a
                    // 3.2 timer gives 45 + 3.2 + 0.95 = 49.15, shown as 00:00:49.
                    float timeLeft = GetTotalTime(___workstationData.TileEntity, i) 
                                    + timerForSlot 
                                    + 0.95f;

                    ((XUiC_ItemStack)___itemControllers[i]).timer.IsVisible = true;
                    ((XUiC_ItemStack)___itemControllers[i]).timer.Text =
                        $"{Mathf.Floor(timeLeft/3600f).ToCultureInvariantString("00")}"
                        + $":{Mathf.Floor(timeLeft%3600f/60f).ToCultureInvariantString("00")}"
                        + $":{Mathf.Floor(timeLeft%60f).ToCultureInvariantString("00")}";
                }
                else
                {
                    ((XUiC_ItemStack)___itemControllers[i]).timer.IsVisible = false;
                }
            }
            ___workstationData.GetIsBurning();

            return false;
        }

        // Gets the time for the items queued behind the one currently melting. It reads the
        // workstation's private fields by reflection and returns 0 when the slot's item class is
        // unknown or its forge category matches no material name.
        static float GetTotalTime(
                        TileEntityWorkstation tileEntity,
                        int slotId)
        {
            string[] materialNames
                = AccessTools.Field(
                    typeof(TileEntityWorkstation),
                    "materialNames")
                    .GetValue(tileEntity) as string[];
            ItemStack[] input
                = AccessTools.Field(
                    typeof(TileEntityWorkstation), 
                    "input")
                    .GetValue(tileEntity) as ItemStack[];
            bool[] isModuleUsed
                = AccessTools.Field(
                    typeof(TileEntityWorkstation), 
                    "isModuleUsed")
                    .GetValue(tileEntity) as bool[];
            ItemStack[] tools
                = AccessTools.Field(
                    typeof(TileEntityWorkstation),
                    "tools")
                    .GetValue(tileEntity) as ItemStack[];
            ItemClass itemClass
                = ItemClass.GetForId(input[slotId].itemValue.type);

            float timePerItem = 0f;
            if (itemClass != null)
            {
                for (int i = 0; i < materialNames.Length; i++)
                {
                    // A material counts only if the item's forge category equals one of the
                    // workstation's material names, ignoring case, and a "unit_" item class exists
                    // for it.
                    if (itemClass.MadeOfMaterial.ForgeCategory != null
                        && itemClass.MadeOfMaterial.ForgeCategory
                                .EqualsCaseInsensitive(materialNames[i]))
                    {
                        ItemClass unitClass
                            = ItemClass.GetItemClass("unit_" + materialNames[i], false);
                        if (unitClass != null
                            && unitClass.MadeOfMaterial.ForgeCategory != null)
                        {
                            // Time per item is the item's weight times its MeltTimePerUnit, or
                            // times 1 when that is not positive. For example, weight 5 with no
                            // melt time gives 5.
                            timePerItem = itemClass.GetWeight()
                                  * ((itemClass.MeltTimePerUnit > 0f) ? 
                                    itemClass.MeltTimePerUnit : 1f);
                            // Tool effects apply only when the first module flag is set. Each
                            // tool's CraftingTime passive may adjust timePerItem through both ref
                            // arguments, and the returned multiplier then scales it.
                            if (isModuleUsed[0])
                            {
                                for (int j = 0; j < tools.Length; j++)
                                {
                                    float value = 1f;
                                    tools[j].itemValue.ModifyValue(null, null,
                                        PassiveEffects.CraftingTime,
                                        ref timePerItem, ref value, 
                                        FastTags.Parse(itemClass.Name), true);
                                    timePerItem *= value;
                                }
                            }
                        }
                    }
                }
            }
            
            // One item is left out because its remaining time comes from the slot timer. A count
            // of 1 therefore adds 0, and a count of 0 returns a single item's time.
            return (timePerItem > 0f && input[slotId].count >= 1) ? 
                        timePerItem * (input[slotId].count - 1) : 
                        timePerItem;
        }
    }

    // XUiC_WorkstationWindowGroup 
    //      windows (for input output crafting queue)/slotwindows/inputgrid
    //
    // Shows the total burn time left of the workstation.
    [HarmonyPatch(
        typeof(XUiC_WorkstationWindowGroup))]
    [HarmonyPatch("Update")]
    [HarmonyPatch(new Type[] { typeof(float) })]
    public class PatchXUiC_WorkstationWindowGroup
    {
        // void Update(float _dt)
        static void Postfix(XUiC_WorkstationWindowGroup __instance,
                             ref float _dt,
                             ref XUiC_WorkstationFuelGrid ___fuelWindow,
                             ref XUiC_CraftingQueue ___craftingQueue,
                             ref XUiV_Label ___burnTimeLeft)
        {
            // The label is written only when the fields and the workstation data all exist;
            // otherwise the original Update's text is left as it is.
            if (___fuelWindow != null
                && ___craftingQueue != null
                && ___burnTimeLeft != null 
                && __instance.WorkstationData != null)
            {
                float totalBurnTimeLeft
                    = __instance.WorkstationData.GetTotalBurnTimeLeft();

                // The hours field is not wrapped, so burn times over 99 hours show three or more
                // digits.
                ___burnTimeLeft.Text =
                    $"{Mathf.Floor(totalBurnTimeLeft / 3600f).ToCultureInvariantString("00")}"
                    + $":{Mathf.Floor(totalBurnTimeLeft % 3600f / 60f).ToCultureInvariantString("00")}"
                    + $":{Mathf.Floor(totalBurnTimeLeft % 60f).ToCultureInvariantString("00")}";
            }
        }
    }

    [HarmonyPatch]
    public class PatchXUiController
    {
        /// <summary>
        /// The empty body is replaced at patch time with a copy of XUiController.Update. Calling it
        /// with a derived instance therefore runs the base implementation without virtual dispatch
        /// to the override.
        /// </summary>
        [HarmonyReversePatch(HarmonyReversePatchType.Original)]
        [HarmonyPatch(typeof(XUiController), "Update")]
        public static void Update(object instance, float _dt)
        {
        }
    }
}
