// Does the game's part: settings, then a day.
using RimWorld;
using Verse;
using static System.Console;

var mod = new DynamicThreatScale.DynamicThreatScale(new ModContentPack());
WriteLine(mod.SettingsCategory());
mod.DoSettingsWindowContents(new UnityEngine.Rect());
mod.WriteSettings();

// With no command-line argument, args[0] throws; the wealth is parsed in the current culture.
var game = new Game { maps = { new Map { wealth = float.Parse(args[0]) } } };
// 60,000 ticks at 2,500 per hour make one full 24-hour day, so every hour of the day is passed
// once.
for (int tick = 0; tick < 60000; tick++)
    game.Tick();
WriteLine($"Threat points: {StorytellerUtility.DefaultThreatPointsNow(game.maps[0])}");
var difficulty = Find.Storyteller.difficulty;
WriteLine($"threatScale: {difficulty.threatScale}");
WriteLine($"adaptationGrowthRateFactorOverZero: {difficulty.adaptationGrowthRateFactorOverZero}");
