/*
 * Tests the LoLItems_zh plug-in in the stub host. Each test sets up fresh English and current
 * languages, loads LoLItems and then the plug-in through the Chainloader, and checks what the
 * language hook chain returns and what the patched GetDisplayInformation methods return. Console
 * output goes to a StringWriter so that log lines can be asserted. Dispose destroys every loaded
 * plug-in and resets the shared static state, so the next test starts without hooks, patches,
 * onLoad handlers or a config file left over.
 */
using System;
using System.IO;
using BepInEx.Bootstrap;
using LoLItems;
using LoLItemsZh;
using RoR2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoLItemsZh.Tests
{
    // Language, the Chainloader, the hooks and the patches are static: each test loads and destroys its plug-ins.
    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// The same path the BaseUnityPlugin stub builds from the GUID, so a file written here is
        /// the one the plug-in's Config reads.
        /// </summary>
        const string ConfigPath = "BepInEx/config/" + Plugin.Guid + ".cfg";
        const string HeartsteelDescZh = "每次击杀永久增加 <style=cIsHealth>0.6</style><style=cStack>（每层+0.4）</style> 点基础生命值，没有上限。" +
            "每隔 <style=cIsUtility>10</style> 秒，命中时附加相当于自身最大生命值 <style=cIsDamage>2.5%</style>的伤害。";
        readonly StringWriter log = new StringWriter();
        readonly TextWriter console = Console.Out;

        public PluginTests() => Console.SetOut(log);

        public void Dispose()
        {
            // Destroy runs each plug-in's OnDestroy by name; that is the only way its hook and
            // patches come off, and without it later tests would still get Chinese.
            foreach (var info in Chainloader.PluginInfos.Values) UnityEngine.Object.Destroy(info.Instance);
            Chainloader.PluginInfos.Clear();
            // Cleared because a loaded plug-in may have added a handler to this static delegate.
            RoR2Application.onLoad = null;
            Console.SetOut(console);
            if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
        }

        // As the game starts: its languages, then LoLItems and LoLItems_zh through the Chainloader.
        static Plugin Start(string language = "zh-CN", bool withLoLItems = true)
        {
            // New Language objects drop every string a previous test added; LoLItems writes its
            // English text into Language.english, so it must exist before loading.
            Language.english = new Language("en");
            Language.currentLanguage = new Language(language);
            // LoLItems loads first, so its English text and its PluginInfos entry are in place
            // when the plug-in's Awake runs.
            if (withLoLItems) Chainloader.Load<LoLItemsPlugin>();
            return Chainloader.Load<Plugin>();
        }

        static string Text(string token) => Language.currentLanguage.GetLocalizedStringByToken(token);

        [Fact]
        public void Load_counts_only_registered_classes()
        {
            Start();
            // 13 is the 4 Heartsteel, 5 Liandrys and 4 GargoyleStoneplate tokens that LoLItems
            // registers; Cull's definition is never set, so its method is left out and stays in
            // English below.
            Assert.Contains("[Info   :LoLItems_zh] LoLItems_zh ready: 3 registered item/equipment definitions, 13 text tokens, 3 statistics methods.", log.ToString());
            Assert.Equal("<br><br>Total gold gained: 5", Cull.GetDisplayInformation(5));
        }

        [Fact]
        public void Item_text_is_Chinese_with_LoLItems_numbers()
        {
            Start();
            Assert.Equal("心之钢", Text("Heartsteel"));
            Assert.Equal(HeartsteelDescZh, Text("HeartsteelDesc"));
            Assert.Equal("该单位正受到兰德里的苦楚的灼烧。", Text("LiandrysBuff"));
            Assert.Equal("暂时获得护甲和基于最大生命值的屏障。", Text("GargoyleStoneplateItem"));
        }

        [Fact]
        public void Statistics_label_is_Chinese()
        {
            Start();
            Assert.Equal("<br><br><style=cStack>累计获得生命：</style> 12", Heartsteel.GetDisplayInformation(12));
        }

        [Fact]
        public void Chain_check_after_onLoad_puts_the_hook_outside_a_later_one()
        {
            Start();
            // The stub's hook chain runs the last added hook outermost, so this one answers before
            // the plug-in's hook does, as the next assertion shows.
            On.RoR2.Language.hook_GetLocalizedStringByToken later = (orig, self, token) => token == "Heartsteel" ? "Heartsteel" : orig(self, token);
            On.RoR2.Language.GetLocalizedStringByToken += later;
            try
            {
                Assert.Equal("Heartsteel", Text("Heartsteel"));
                // Running onLoad triggers the plug-in's chain check; the logged Heartsteel=心之钢
                // means its hook now sits outside the later one.
                RoR2Application.onLoad();
                Assert.Contains("Language chain check: 13/13 active tokens display Chinese; Heartsteel=心之钢", log.ToString());
            }
            finally
            {
                // Removed in finally because the hook list is static and would reach every later
                // test.
                On.RoR2.Language.GetLocalizedStringByToken -= later;
            }
        }

        [Theory]
        [InlineData("zh-CN", "false")]
        [InlineData("en", "true")]
        public void Off_switch_and_other_languages_keep_English(string language, string enabled)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // Parsed by the stub ConfigFile as section General, key Enabled. One case turns the
            // switch off under zh-CN, the other leaves it on but runs in English, and both must
            // give LoLItems' own text.
            File.WriteAllText(ConfigPath, "[General]\nEnabled = " + enabled + "\n");
            Start(language);
            Assert.Equal("Heartsteel", Text("Heartsteel"));
            Assert.Equal("<br><br>Health gained: 12", Heartsteel.GetDisplayInformation(12));
        }

        [Fact]
        public void Without_LoLItems_the_plugin_disables_itself()
        {
            Start(withLoLItems: false);
            Assert.Contains("[Error  :LoLItems_zh] LoLItems_zh disabled after initialization error:", log.ToString());
            Assert.Null(RoR2Application.onLoad);
            Assert.Equal("Heartsteel", Text("Heartsteel"));
            Assert.Equal("<br><br>Health gained: 12", Heartsteel.GetDisplayInformation(12));
        }

        [Fact]
        public void Destroyed_plugin_leaves_English()
        {
            var plugin = Start();
            Assert.Equal("心之钢", Text("Heartsteel"));
            UnityEngine.Object.Destroy(plugin);
            Assert.Null(RoR2Application.onLoad);
            Assert.Equal("Heartsteel", Text("Heartsteel"));
            Assert.Equal("<br><br>Health gained: 12", Heartsteel.GetDisplayInformation(12));
        }

        [Fact]
        public void Changed_English_stays_English_with_one_warning()
        {
            Start();
            // Replaces the English text after load: both lookups keep the new English, and the
            // warning is logged once, not once per lookup.
            Language.english.stringsByToken["HeartsteelLore"] = "Lore from another version.";
            Assert.Equal("Lore from another version.", Text("HeartsteelLore"));
            Assert.Equal("Lore from another version.", Text("HeartsteelLore"));
            Assert.Single(log.ToString().Split('\n'), line => line.Contains("Unrecognized English text retained for token HeartsteelLore"));
        }

        [Theory]
        [InlineData("NotALoLItemsToken", "Heartsteel")]
        [InlineData("Heartsteel", "心之钢")]
        [InlineData("HeartsteelDesc", "Adds <style=cIsHealth>0.6</style> base health per kill.")]
        public void Translate_keeps_the_original(string token, string original)
        {
            // Each case returns the original unchanged: an unknown token, text that is already
            // Chinese, and English that differs from LoLItems' text.
            Assert.Equal(original, Translation.Translate(token, original));
        }

        [Fact]
        public void Statistics_literal_needs_a_line_break()
        {
            // Without the leading line breaks the label is not treated as a statistics literal, so
            // StatsLiteral returns its input as is.
            Assert.False(Translation.IsStatsLiteral("Health gained: "));
            Assert.Equal("Health gained: 12", Translation.StatsLiteral("Health gained: 12"));
        }
    }
}
