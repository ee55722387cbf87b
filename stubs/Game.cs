// Stand-in for the parts of RimWorld and Unity that the mod calls, not the game itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;
using Verse;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, height;
        public Rect(Rect source) { this = source; }
    }

    public class Texture2D { }
}

namespace Verse
{
    public class ModContentPack { }

    public abstract class ModSettings
    {
        public virtual void ExposeData() { }
    }

    public abstract class Mod
    {
        ModSettings settings;
        string FilePath => "Config/" + GetType().Name + ".xml";
        public Mod(ModContentPack content) { }
        public T GetSettings<T>() where T : ModSettings, new()
        {
            // Unlike RimWorld, which loads settings once and hands back the same object
            // afterwards, this stub builds a new object and rereads the file on every call.
            settings = new T();
            if (File.Exists(FilePath))
                Scribe_Values.Expose(XElement.Load(FilePath), false, settings.ExposeData);
            return (T)settings;
        }
        // Called when the settings window closes.
        public void WriteSettings()
        {
            Directory.CreateDirectory("Config");
            Scribe_Values.Expose(new XElement("settings"), true, settings.ExposeData).Save(FilePath);
        }
        public virtual string SettingsCategory() => "";
        public virtual void DoSettingsWindowContents(Rect inRect) { }
    }

    public static class Scribe_Values
    {
        internal static XElement node;
        internal static bool saving;
        internal static XElement Expose(XElement root, bool save, Action exposeData)
        {
            (node, saving) = (root, save);
            exposeData();
            return root;
        }
        public static void Look<T>(ref T value, string label, T defaultValue, bool forceSave = false)
        {
            // This stub writes every value and ignores forceSave, while RimWorld skips a value
            // equal to its default unless forceSave is set.
            if (saving)
                node.Add(new XElement(label, Convert.ToString(value, CultureInfo.InvariantCulture)));
            else
            {
                XElement element = node.Element(label);
                value = element == null ? defaultValue : (T)Convert.ChangeType(element.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    public static class Widgets
    {
        public static void TextFieldNumericLabeled<T>(Rect rect, string label, ref T val, ref string buffer, float min, float max)
        {
            // Reads a console line where RimWorld draws an on-screen field.
            Console.Write($"{label} [{val}]: ");
            buffer = Console.ReadLine();
            if (float.TryParse(buffer, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) && number >= min && number <= max)
                val = (T)Convert.ChangeType(number, typeof(T));
        }
        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn, bool disabled, Texture2D texChecked, Texture2D texUnchecked, bool placeCheckboxNearText)
        {
            Console.Write($"{label} [{(checkOn ? "y" : "n")}]: ");
            string line = Console.ReadLine();
            if (line == "y" || line == "n")
                checkOn = line == "y";
        }
    }

    public static class Translator
    {
        // No translations: a key is its own text.
        public static string Translate(this string key, params object[] args) => key;
    }

    public static class Find
    {
        public static Storyteller Storyteller => Game.current.storyteller;
        public static Map CurrentMap => Game.current.maps.FirstOrDefault();
    }

    public abstract class GameComponent
    {
        public virtual void GameComponentTick() { }
        public virtual void ExposeData() { }
    }

    public class Map : IIncidentTarget
    {
        public float wealth;
        public int timeZone;
        public float PlayerWealthForStoryteller => wealth;
    }

    public class Game
    {
        internal static Game current;
        public Storyteller storyteller = new Storyteller();
        public List<Map> maps = new List<Map>();
        public int ticksGame;
        readonly List<GameComponent> components;
        public Game(XElement saved = null)
        {
            current = this;
            components = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(GameComponent)) && !t.IsAbstract)
                .Select(t => (GameComponent)Activator.CreateInstance(t, this)).ToList();
            if (saved != null)
                Scribe_Values.Expose(saved, false, ExposeData);
        }
        public XElement Save() => Scribe_Values.Expose(new XElement("game"), true, ExposeData);
        void ExposeData()
        {
            Scribe_Values.Look(ref storyteller.difficulty.adaptationGrowthRateFactorOverZero, "adaptation", 1f);
            foreach (GameComponent component in components)
                component.ExposeData();
        }
        public void Tick()
        {
            ticksGame++;
            foreach (GameComponent component in components)
                component.GameComponentTick();
        }
    }
}

namespace RimWorld
{
    public interface IIncidentTarget
    {
        float PlayerWealthForStoryteller { get; }
    }

    public class Difficulty
    {
        public float threatScale = 1f, adaptationGrowthRateFactorOverZero = 1f;
    }

    public class Storyteller
    {
        public Difficulty difficulty = new Difficulty();
    }

    public static class StorytellerUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float DefaultThreatPointsNow(IIncidentTarget target) => target.PlayerWealthForStoryteller * Find.Storyteller.difficulty.threatScale;
    }

    public static class WealthUtility
    {
        public static float PlayerWealth => Game.current.maps.Sum(m => m.wealth);
    }

    public static class GenLocalDate
    {
        // 2,500 ticks an hour, 24 hours a day, plus the map's time zone.
        public static int HourOfDay(Map map) => (Game.current.ticksGame / 2500 + map.timeZone) % 24;
    }
}
