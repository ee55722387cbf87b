/*
 * Drives the mod through the stub game and checks that the wealth boost to threat points leaves
 * threatScale untouched, that adaptation changes in the evening hour, survives a reload and resets
 * when switched off, and that settings entered in the window round-trip through the config file.
 */
using DynamicThreatScale;
using RimWorld;
using Verse;
using Xunit;

// One class: the tests share static state.
public class ModTests
{
    static readonly DynamicThreatScale.DynamicThreatScale Mod = new(new ModContentPack());

    /// <summary>
    /// The constructor makes the new Game current, so Find.Storyteller then points at its
    /// storyteller; the map is added only after any saved data has been read.
    /// </summary>
    static Game Colony(float wealth, System.Xml.Linq.XElement saved = null) => new(saved) { maps = { new Map { wealth = wealth } } };

    static void Tick(Game game, int ticks)
    {
        while (ticks-- > 0)
            game.Tick();
    }

    [Fact]
    public void ThreatPointsAreBoostedByWealthForTheCallOnly()
    {
        Map map = Colony(2500000).maps[0];
        DynamicThreatScaleModSettings.ratioEveryMillionWealth = 0f;
        float plain = StorytellerUtility.DefaultThreatPointsNow(map);
        DynamicThreatScaleModSettings.ratioEveryMillionWealth = 0.4f;
        // At 2.5 million wealth a ratio of 0.4 doubles the points, yet at 1 million they stay at
        // wealth times threatScale.
        Assert.Equal(2 * plain, StorytellerUtility.DefaultThreatPointsNow(map));
        Assert.Equal(1f, Find.Storyteller.difficulty.threatScale);
        Assert.Equal(1000000f, StorytellerUtility.DefaultThreatPointsNow(Colony(1000000).maps[0]));
    }

    [Fact]
    public void AdaptationGrowsOnceEachEveningAndResetsWhenOff()
    {
        Game game = Colony(2500000);
        Difficulty difficulty = Find.Storyteller.difficulty;
        difficulty.adaptationGrowthRateFactorOverZero = 1.5f;
        DynamicThreatScaleModSettings.ratioAdaptation = 0.4f;
        DynamicThreatScaleModSettings.adaptationDoChangeSo = true;
        // With 2,500 ticks an hour, 44,999 ticks still fall in hour 17; the next 2,500 ticks pass
        // into hour 18.
        Tick(game, 18 * 2500 - 1);
        Assert.Equal(1.5f, difficulty.adaptationGrowthRateFactorOverZero);
        Tick(game, 2500);
        Assert.Equal(3f, difficulty.adaptationGrowthRateFactorOverZero);
        // Save runs before the new Game replaces Game.current, so difficulty must be fetched again
        // from the reloaded game.
        game = Colony(2500000, game.Save());
        difficulty = Find.Storyteller.difficulty;
        Tick(game, 18 * 2500);
        Assert.Equal(3f, difficulty.adaptationGrowthRateFactorOverZero);
        DynamicThreatScaleModSettings.adaptationDoChangeSo = false;
        Tick(game, 60);
        Assert.Equal(1.5f, difficulty.adaptationGrowthRateFactorOverZero);
        // A game with no maps must tick without throwing.
        Tick(new Game(), 60);
    }

    [Fact]
    public void SettingsWindowSetsValuesThatAreSavedAndLoaded()
    {
        System.Console.SetIn(new System.IO.StringReader("0.5\n0.3\ny\n"));
        Mod.DoSettingsWindowContents(new UnityEngine.Rect());
        Assert.Equal(0.5f, DynamicThreatScaleModSettings.ratioEveryMillionWealth);
        Assert.Equal(0.3f, DynamicThreatScaleModSettings.ratioAdaptation);
        Assert.True(DynamicThreatScaleModSettings.adaptationDoChangeSo);
        Mod.WriteSettings();
        DynamicThreatScaleModSettings.ratioAdaptation = 0f;
        DynamicThreatScaleModSettings.adaptationDoChangeSo = false;
        Mod.GetSettings<DynamicThreatScaleModSettings>();
        Assert.Equal(0.3f, DynamicThreatScaleModSettings.ratioAdaptation);
        Assert.True(DynamicThreatScaleModSettings.adaptationDoChangeSo);
    }
}
