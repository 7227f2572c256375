// Stand-in for Risk of Rain 2's RoR2 assembly and its generated On.RoR2 hooks (the game, not served):
// languages and their text behind a hook chain, RoR2Application.onLoad, and empty item and equipment definitions.
using System;
using System.Collections.Generic;

namespace RoR2
{
    public class Language
    {
        public static Language currentLanguage;
        public static Language english;
        public readonly string name;
        public readonly Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(string name) => this.name = name;

        public string GetLocalizedStringByToken(string token) => global::On.RoR2.Language.Run(this, token);

        // Its own text, else English's, else the token itself.
        internal string OwnString(string token) =>
            stringsByToken.TryGetValue(token, out string text) ? text : english != null && english != this ? english.OwnString(token) : token;
    }

    public static class RoR2Application
    {
        public static Action onLoad;
    }

    /// <summary>
    /// Empty here; the game's ItemDef is a ScriptableObject holding the item's tokens and tier.
    /// </summary>
    public class ItemDef
    {
    }

    public class EquipmentDef
    {
    }
}

namespace On.RoR2
{
    public static class Language
    {
        public delegate string orig_GetLocalizedStringByToken(global::RoR2.Language self, string token);
        public delegate string hook_GetLocalizedStringByToken(orig_GetLocalizedStringByToken orig, global::RoR2.Language self, string token);

        static hook_GetLocalizedStringByToken hooks;

        public static event hook_GetLocalizedStringByToken GetLocalizedStringByToken
        {
            add => hooks += value;
            remove => hooks -= value;
        }

        // Each hook gets the next inner one as orig; the last added runs outermost.
        internal static string Run(global::RoR2.Language self, string token)
        {
            orig_GetLocalizedStringByToken orig = (language, key) => language.OwnString(key);
            foreach (hook_GetLocalizedStringByToken hook in hooks?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                var inner = orig;
                orig = (language, key) => hook(inner, language, key);
            }
            return orig(self, token);
        }
    }
}
