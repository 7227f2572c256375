// Does the host's part for LoLItems_zh: the game's languages, BepInEx loading LoLItems and then this
// plug-in, the game's onLoad; then prints the text of the tokens named and the items' statistics.
using System;
using System.Linq;
using BepInEx.Bootstrap;
using RoR2;

Language.english = new Language("en");
// The first argument picks the current language; without one it is zh-CN.
Language.currentLanguage = new Language(args.Length > 0 ? args[0] : "zh-CN");
// LoLItems loads first so its item definitions and English text exist when this plug-in's Awake
// runs.
Chainloader.Load<LoLItems.LoLItemsPlugin>();
Chainloader.Load<LoLItemsZh.Plugin>();
RoR2Application.onLoad?.Invoke();

// Extra arguments name the tokens to print; otherwise every English token is printed.
foreach (var token in args.Length > 1 ? args.Skip(1) : Language.english.stringsByToken.Keys.ToList())
    Console.WriteLine(token + ": " + Language.currentLanguage.GetLocalizedStringByToken(token));
Console.WriteLine("Heartsteel statistics: " + LoLItems.Heartsteel.GetDisplayInformation(12));
Console.WriteLine("Liandrys statistics: " + LoLItems.Liandrys.GetDisplayInformation(340));
Console.WriteLine("GargoyleStoneplate statistics: " + LoLItems.GargoyleStoneplate.GetDisplayInformation(95));
