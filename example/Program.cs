// Does the game's part: loads the mod, shows its settings window, then plays one day of a colony.
using RimWorld;
using Verse;
using static System.Console;

var mod = new DynamicThreatScale.DynamicThreatScale(new ModContentPack());
WriteLine(mod.SettingsCategory());
mod.DoSettingsWindowContents(new UnityEngine.Rect());
mod.WriteSettings();

var game = new Game { maps = { new Map { wealth = float.Parse(args[0]) } } };
for (int tick = 0; tick < 60000; tick++)
    game.Tick();
WriteLine($"Threat points: {StorytellerUtility.DefaultThreatPointsNow(game.maps[0])}");
WriteLine($"threatScale: {Find.Storyteller.difficulty.threatScale}");
WriteLine($"adaptationGrowthRateFactorOverZero: {Find.Storyteller.difficulty.adaptationGrowthRateFactorOverZero}");
