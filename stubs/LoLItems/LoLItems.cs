// Stand-in for the LoLItems mod (Debo.LoLItems, not served): registers Heartsteel, Liandrys and the
// GargoyleStoneplate equipment with their English text and numbers, as LoLItems does; Cull stays unregistered.
using System.Runtime.CompilerServices;
using BepInEx;
using RoR2;

namespace LoLItems
{
    [BepInPlugin("Debo.LoLItems", "LoLItems", "1.0.0")]
    public sealed class LoLItemsPlugin : BaseUnityPlugin
    {
        void Awake()
        {
            Heartsteel.myItemDef = new ItemDef();
            Add("Heartsteel", "Heartsteel");
            Add("HeartsteelItem", "Gain permanent health on kill with no cap. Every few seconds deal a portion of your health as extra damage on hit.");
            Add("HeartsteelDesc", "Adds <style=cIsHealth>0.6</style> <style=cStack>(+0.4)</style> base health per kill with no cap. Every <style=cIsUtility>10</style> seconds deal <style=cIsDamage>2.5%</style> of your max health as damage on hit.");
            Add("HeartsteelLore", "Lore was meant to go here, but Sion trampled it.");
            Liandrys.myItemDef = new ItemDef();
            Add("Liandrys", "Liandry's Anguish");
            Add("LiandrysItem", "Burn enemies on hit for a % of their max health.");
            Add("LiandrysDesc", "On hit burn enemies for <style=cIsDamage>2.5%</style> <style=cStack>(+1.25%)</style> max health over 3 seconds.");
            Add("LiandrysLore", "A crying mask is a great halloween costume.");
            Add("LiandrysBuff", "Liandry's Anguish is burning this unit.");
            GargoyleStoneplate.myEquipmentDef = new EquipmentDef();
            Add("GargoyleStoneplate", "Gargoyle Stoneplate");
            Add("GargoyleStoneplateItem", "Temporarily gain armor and a barrier based on your maximum health.");
            Add("GargoyleStoneplateDesc", "Temporarily gain <style=cIsHealing>100</style> armor for <style=cIsUtility>5s</style> and a barrier for <style=cIsHealing>60%</style> of your maximum health.");
            Add("GargoyleStoneplateLore", "Whoever thought of breaking this off of a gargoyle's body and strapping it onto their own body was a genius.");
        }

        static void Add(string token, string english) => Language.english.stringsByToken[token] = english;
    }

    // The game calls these methods; NoInlining keeps each call on the method that Harmony patches.
    public static class Heartsteel
    {
        public static ItemDef myItemDef;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDisplayInformation(float healthGained) => "<br><br>Health gained: " + healthGained;
    }

    public static class Liandrys
    {
        public static ItemDef myItemDef;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDisplayInformation(float damageDealt) => "<br><br>Damage dealt: " + damageDealt;
    }

    public static class GargoyleStoneplate
    {
        public static EquipmentDef myEquipmentDef;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDisplayInformation(float barrierGiven) => "<br><br>Barrier given: " + barrierGiven;
    }

    public static class Cull
    {
        public static ItemDef myItemDef;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDisplayInformation(float goldGained) => "<br><br>Total gold gained: " + goldGained;
    }
}
