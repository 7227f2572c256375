/*
 * Translates LoLItems item and equipment text into Simplified Chinese at display time without
 * changing gameplay. On startup it finds which translated classes in the LoLItems assembly have a
 * definition already set, records their tokens, and hooks the game's token lookup so those tokens
 * come back in Chinese. It also rewrites each such class's GetDisplayInformation so that
 * recognized string literals pass through a localizing call. Each of these paths checks Chinese,
 * so text only changes when the setting is on and the current language is zh-CN. An error during
 * setup removes whatever hooks were already installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using R2API.Utils;
using RoR2;
using UnityEngine;

namespace LoLItemsZh
{
    [BepInPlugin(Guid, "LoLItems_zh", "1.0.1")]
    [BepInDependency("Debo.LoLItems", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.DifferentModVersionsAreOk)]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Guid = "local.lolitems.zh";

        static Plugin instance;
        /// <summary>
        /// Tokens of classes whose definition field was set at startup; only these are translated
        /// by LanguagePostfix and counted after load.
        /// </summary>
        readonly HashSet<string> activeTokens = new HashSet<string>(StringComparer.Ordinal);
        readonly HashSet<string> activeClasses = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Tokens already warned about, so each token logs at most once; the unrecognized-text
        /// warning also stops once 100 tokens are recorded.
        /// </summary>
        readonly HashSet<string> warned = new HashSet<string>(StringComparer.Ordinal);
        ConfigEntry<bool> enabledSetting;
        Harmony harmony;
        bool languageHooked;
        /// <summary>
        /// True only while a live instance exists, the config entry is enabled and the current
        /// language's name is exactly zh-CN.
        /// </summary>
        static bool Chinese => instance != null && instance.enabledSetting.Value &&
            RoR2.Language.currentLanguage != null && RoR2.Language.currentLanguage.name == "zh-CN";

        void Awake()
        {
            instance = this;
            enabledSetting = Config.Bind("General", "Enabled", true,
                "启用 LoLItems 简体中文翻译。仅影响文本，不改变装备机制。");
            try
            {
                // LoLItems is a soft dependency; if it is absent, this dictionary lookup throws
                // and the catch below leaves the mod inactive.
                var lolitems = BepInEx.Bootstrap.Chainloader.PluginInfos["Debo.LoLItems"].Instance.GetType().Assembly;
                foreach (var group in Translation.All.GroupBy(e => e.ClassName))
                {
                    var type = lolitems.GetType("LoLItems." + group.Key, false);
                    if (type == null) continue;
                    // A class counts only if its static myItemDef or myEquipmentDef already holds
                    // a value, which GetValue(null) reads as a static field.
                    var def = AccessTools.Field(type, "myItemDef") ?? AccessTools.Field(type, "myEquipmentDef");
                    if (def == null || def.GetValue(null) == null) continue;
                    activeClasses.Add(group.Key);
                    foreach (var e in group) activeTokens.Add(e.Token);
                }
                harmony = new Harmony(Guid);
                On.RoR2.Language.GetLocalizedStringByToken += Lookup;
                languageHooked = true;
                RoR2Application.onLoad += AfterGameLoad;

                int statsMethods = 0;
                foreach (var className in activeClasses)
                {
                    var type = lolitems.GetType("LoLItems." + className, false);
                    var method = AccessTools.Method(type, "GetDisplayInformation");
                    if (method == null) continue;
                    harmony.Patch(method, transpiler: new HarmonyMethod(typeof(Plugin), nameof(StatsTranspiler)));
                    statsMethods++;
                }
                Logger.LogInfo("LoLItems_zh ready: " + activeClasses.Count + " registered item/equipment definitions, " +
                    activeTokens.Count + " text tokens, " + statsMethods + " statistics methods. No item registrations or gameplay changes.");
            }
            catch (Exception ex)
            {
                if (languageHooked)
                {
                    On.RoR2.Language.GetLocalizedStringByToken -= Lookup;
                    languageHooked = false;
                }
                RoR2Application.onLoad -= AfterGameLoad;
                harmony?.UnpatchSelf();
                activeTokens.Clear();
                activeClasses.Clear();
                Logger.LogError("LoLItems_zh disabled after initialization error: " + ex);
            }
        }

        static string Lookup(On.RoR2.Language.orig_GetLocalizedStringByToken orig, RoR2.Language self, string token)
        {
            // The original lookup runs first, and the postfix may then replace its result.
            string result = orig(self, token);
            LanguagePostfix(self, token, ref result);
            return result;
        }

        void AfterGameLoad()
        {
            // Removing and then adding again leaves exactly one subscription of Lookup,
            // re-registered once the game has loaded.
            On.RoR2.Language.GetLocalizedStringByToken -= Lookup;
            On.RoR2.Language.GetLocalizedStringByToken += Lookup;
            if (!Chinese) return;
            int chinese = 0;
            foreach (var token in activeTokens)
            {
                string text = RoR2.Language.currentLanguage.GetLocalizedStringByToken(token);
                // Counts tokens whose text contains at least one CJK ideograph in the range U+3400
                // to U+9FFF; null text counts as no match.
                if (Regex.IsMatch(text ?? "", @"[\u3400-\u9fff]")) chinese++;
            }
            Logger.LogInfo("Language chain check: " + chinese + "/" + activeTokens.Count +
                " active tokens display Chinese; Heartsteel=" + RoR2.Language.currentLanguage.GetLocalizedStringByToken("Heartsteel"));
        }

        static void LanguagePostfix(RoR2.Language language, string token, ref string result)
        {
            // Only zh-CN lookups of active tokens are touched; other languages and tokens pass
            // through unchanged.
            if (!Chinese || language == null || language.name != "zh-CN" || !instance.activeTokens.Contains(token)) return;
            try
            {
                // The English text is the source for translation, even when zh-CN already resolved
                // something; if there is no separate English language, the resolved result is used
                // instead.
                string english = RoR2.Language.english != null && RoR2.Language.english != language
                    ? RoR2.Language.english.GetLocalizedStringByToken(token) : result;
                if (string.IsNullOrEmpty(english)) return;
                string translated = Translation.Translate(token, english);
                // A translation equal to its input means no match, so the result from orig is
                // kept.
                if (translated != english) result = translated;
                // Warns only when nothing was translated, the English has no CJK characters, and
                // it is not just the token echoed back by an unresolved lookup.
                if (translated == english && !Regex.IsMatch(english, @"[\u3400-\u9fff]") && english != token &&
                    instance.warned.Count < 100 && instance.warned.Add(token))
                    instance.Logger.LogWarning("Unrecognized English text retained for token " + token +
                        ". This mod may require an update for that LoLItems version.");
            }
            catch (Exception ex)
            {
                // Exceptions are caught so the game's lookup never fails here; result keeps its
                // earlier value.
                if (instance.warned.Add(token)) instance.Logger.LogWarning("Translation skipped for " + token + ": " + ex.Message);
            }
        }

        /// <summary>
        /// After each ldstr whose literal Translation recognizes, a call to LocalizeStatsLiteral is
        /// inserted; it pops that string and pushes the replacement, so stack depth is unchanged.
        /// Emitting the original instruction first keeps any labels on the ldstr.
        /// </summary>
        static IEnumerable<CodeInstruction> StatsTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            var method = AccessTools.Method(typeof(Plugin), nameof(LocalizeStatsLiteral));
            foreach (var instruction in instructions)
            {
                yield return instruction;
                if (instruction.opcode == OpCodes.Ldstr && Translation.IsStatsLiteral(instruction.operand as string))
                    yield return new CodeInstruction(OpCodes.Call, method);
            }
        }

        /// <summary>
        /// Public and static so the injected call can target it; Chinese is checked on every call,
        /// so a language change takes effect without re-patching.
        /// </summary>
        public static string LocalizeStatsLiteral(string original)
        {
            return Chinese ? Translation.StatsLiteral(original) : original;
        }

        /// <summary>
        /// Clearing instance only when it is this object makes Chinese false afterward without
        /// affecting a newer instance.
        /// </summary>
        void OnDestroy()
        {
            if (languageHooked) On.RoR2.Language.GetLocalizedStringByToken -= Lookup;
            RoR2Application.onLoad -= AfterGameLoad;
            harmony?.UnpatchSelf();
            if (instance == this) instance = null;
        }
    }
}
