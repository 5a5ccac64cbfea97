// Does the engine's part: makes the controller and its scene's widgets, sends Start and a click.
using System;
using UnityEngine;

// The controller sits alone on its GameObject, so the messages sent below reach only it; its four
// widgets live on other objects and must be assigned before Start.
var controller = new GameObject("CrossPromotion").AddComponent<CrossPromotionController>();
controller.crossPromotion = new GameObject("Panel").AddComponent<UISprite>();
controller.iconCrossPromotionTop = new GameObject("Top").AddComponent<UITexture>();
controller.iconCrossPromotionMid = new GameObject("Mid").AddComponent<UITexture>();
controller.iconCrossPromotionBot = new GameObject("Bot").AddComponent<UITexture>();
controller.gameObject.SendMessage("Start");

Console.WriteLine("Panel shown: " + controller.crossPromotion.enabled);
foreach (var icon in new[] { controller.iconCrossPromotionTop, controller.iconCrossPromotionMid, controller.iconCrossPromotionBot })
    Console.WriteLine(icon.gameObject.name + ": " + (icon.mainTexture == null ? "none" : icon.mainTexture.width + "x" + icon.mainTexture.height));
// An argument such as Mid selects OnClickCrossPromotionMid; the stub's SendMessage ignores a name
// that no component defines.
if (args.Length > 0)
    controller.gameObject.SendMessage("OnClickCrossPromotion" + args[0]);
