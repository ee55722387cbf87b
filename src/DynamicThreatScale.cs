/*
 * Raises the storyteller's threat scale and, if enabled, its adaptation growth rate in proportion
 * to colony wealth above one million. A Harmony prefix scales the difficulty's threatScale just
 * before default threat points are computed, and a postfix puts back the value saved in __state,
 * so the raise lasts only for that call. The mod class applies the patches, loads the settings and
 * edits them in a settings window. The settings live in static fields shared with the patch and
 * the ticker. A game component checks the hour every 60 ticks and rewrites the adaptation factor
 * from a base value it captured once.
 */
using HarmonyLib;
using Verse;
using RimWorld;
using UnityEngine;

namespace DynamicThreatScale
{
    [HarmonyPatch(typeof(StorytellerUtility), "DefaultThreatPointsNow")]
    public static class OverwriteThreatPoints_Patch
    {

        /// <summary>
        /// Stores the unscaled threatScale in __state before changing it so the postfix can restore
        /// it. Example: wealth 2,500,000 and ratio 0.4 give 1 + 2.5 × 0.4 = 2, doubling the scale.
        /// At or below 1,000,000 nothing changes.
        /// </summary>
        static void Prefix(ref float __state, IIncidentTarget target)
        {
            __state = Find.Storyteller.difficulty.threatScale;
            if (target.PlayerWealthForStoryteller > 1000000)
            {
                Find.Storyteller.difficulty.threatScale *= (1 + (target.PlayerWealthForStoryteller / 1000000) * DynamicThreatScaleModSettings.ratioEveryMillionWealth);
            }
        }

        /// <summary>
        /// Runs after the original method and writes back the prefix's saved value, so the scaled
        /// threatScale never persists between calls.
        /// </summary>
        static void Postfix(ref float __state)
        {
            Find.Storyteller.difficulty.threatScale = __state;
        }
    }
    public class DynamicThreatScale : Mod
    {
        string ratioAdaptation;
        string ratioEveryMillionWealth;
        public DynamicThreatScale(ModContentPack modContent) : base(modContent)
        {
            new Harmony("com.dynamicthreatscale.modauthor").PatchAll();
            DynamicThreatScaleModSettings.Instance = GetSettings<DynamicThreatScaleModSettings>();
        }

        public override string SettingsCategory() => "DynamicThreatScale";

        /// <summary>
        /// Draws three rows 60 units apart. The numeric fields write straight into the static
        /// settings, bounded from 0 to 1,000,000,000, and use the instance strings as edit buffers.
        /// </summary>
        public override void DoSettingsWindowContents(Rect inRect)
        {
            Rect rectTemp = new Rect(inRect);
            rectTemp.height = 50f;
            rectTemp.x = 0f;
            Widgets.TextFieldNumericLabeled<float>(rectTemp, "每百万财富带来的威胁规模(ThreatScaleEveryMillion)".Translate("Min=0f"), ref DynamicThreatScaleModSettings.ratioEveryMillionWealth, ref this.ratioEveryMillionWealth, 0.0f, 1000000000f);
            rectTemp.y = 60;
            Widgets.TextFieldNumericLabeled<float>(rectTemp, "适应性点数增幅(AdaptationRatio)".Translate("Min=0f"), ref DynamicThreatScaleModSettings.ratioAdaptation, ref this.ratioAdaptation, 0.0f, 1000000000f);
            rectTemp.y = 120f;
            Widgets.CheckboxLabeled(rectTemp, "适应性点数是否随财富值增幅(AdaptationCouldDoChange)".Translate(), ref DynamicThreatScaleModSettings.adaptationDoChangeSo, false, null, null, false);
            rectTemp.y = 180f;
        }
    }

    public class DynamicThreatScaleModSettings : ModSettings
    {
        public static DynamicThreatScaleModSettings Instance;
        public static bool adaptationDoChangeSo=false;
        public static float ratioAdaptation = 0.4f;
        public static float ratioEveryMillionWealth = 0.4f;
        public DynamicThreatScaleModSettings()
        {
            DynamicThreatScaleModSettings.Instance = this;
        }
        public override void ExposeData()
        {
            Scribe_Values.Look<bool>(ref DynamicThreatScaleModSettings.adaptationDoChangeSo, "adaptationDoChangeSo", false);
            // The value is saved under a key that differs from the field name; renaming the key
            // would drop values already stored.
            Scribe_Values.Look<float>(ref DynamicThreatScaleModSettings.ratioEveryMillionWealth, "ratioEveryHundredThousandWealth", 0.4f, false);
            Scribe_Values.Look<float>(ref DynamicThreatScaleModSettings.ratioAdaptation, "ratioAdaptation", 0.4f, false);
        }

    }

    public class DynamicThreatTicker : GameComponent
    {
        private int ticksUntilNextAction = 60;
        private bool adaptationChanged = false;
        private bool nightCycle = false;
        /// <summary>
        /// Holds the adaptation factor as first read from the difficulty. It is saved with the game
        /// so that later scaling starts from it instead of compounding on an already raised value.
        /// </summary>
        private float originAdaptation = 1f;
        public DynamicThreatTicker(Game game)
        {
        }
        public override void ExposeData()
        {
            Scribe_Values.Look<float>(ref originAdaptation, "originAdaptation", 1f);
            Scribe_Values.Look<bool>(ref adaptationChanged, "adaptationChanged", false);
        }
        public override void GameComponentTick()
        {
            ticksUntilNextAction--;
            // Fires each time the countdown reaches a multiple of 60, which is every 60 ticks,
            // since both reset values divide by 60.
            if (ticksUntilNextAction % 60 == 0)
            {
                ticksUntilNextAction = 60;
                if(!adaptationChanged)
                {
                    originAdaptation = Find.Storyteller.difficulty.adaptationGrowthRateFactorOverZero;
                    adaptationChanged = true;
                }

                ticksUntilNextAction = 60000;
                // nightCycle limits the raise to the first check at or after hour 18 of each day.
                // It clears once the hour falls back below 18.
                if (Find.CurrentMap != null && GenLocalDate.HourOfDay(Find.CurrentMap) >= 18)
                {
                    if(WealthUtility.PlayerWealth>1000000&&DynamicThreatScaleModSettings.adaptationDoChangeSo&&!nightCycle) {
                        // Example: origin 1, wealth 1,500,000 and ratio 0.4 give 1 × (1 + 1.5 ×
                        // 0.4) = 1.6.
                        Find.Storyteller.difficulty.adaptationGrowthRateFactorOverZero = originAdaptation * (1 + (WealthUtility.PlayerWealth / 1000000) * DynamicThreatScaleModSettings.ratioAdaptation);
                    }
                    else if(!DynamicThreatScaleModSettings.adaptationDoChangeSo)
                    {
                        // While the option is off, each evening check puts the base factor back.
                        Find.Storyteller.difficulty.adaptationGrowthRateFactorOverZero = originAdaptation;
                    }
                    this.nightCycle = true;
                }
                else
                {
                    this.nightCycle = false;
                }
            }


        }
    }
}
