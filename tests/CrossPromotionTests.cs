/*
 * Drives the controller through the engine, Parse and prefs stubs, with one temporary folder
 * serving as both the Parse data folder and the prefs folder. xUnit makes a fresh instance per
 * test, so each test gets a new folder, controller and widgets; it writes the rows and icons it
 * needs, sends Start, then checks the widgets, the cached icon files and the prefs. Every pref is
 * a file in that folder, so the shared prefs singleton starts each test empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Prefs, the data folder and the console are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CrossPromotionTests : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly SingletonPlayerPref prefs = SingletonPlayerPref.Instance;
    readonly CrossPromotionController controller = new GameObject("CrossPromotion").AddComponent<CrossPromotionController>();

    public CrossPromotionTests()
    {
        Application.persistentDataPath = folder;
        Environment.SetEnvironmentVariable("PARSE_DATA", folder);
        controller.crossPromotion = new GameObject("Panel").AddComponent<UISprite>();
        controller.iconCrossPromotionTop = new GameObject("Top").AddComponent<UITexture>();
        controller.iconCrossPromotionMid = new GameObject("Mid").AddComponent<UITexture>();
        controller.iconCrossPromotionBot = new GameObject("Bot").AddComponent<UITexture>();
    }

    /// <summary>
    /// The time field equals order, and icon takes the File shape whose relative url the Parse stub
    /// resolves against the data folder, so 2.png becomes folder/2.png.
    /// </summary>
    static object Row(string name, int order, string show, string icon) =>
        new { title = name, url = name + ".link", order, show, time = order, icon = new { __type = "File", url = icon } };

    // n.png is n pixels wide.
    void WriteRows(string midIcon)
    {
        // Blank squares of side 1, 2 and 3, so a shown icon's width tells which file it came from.
        foreach (var size in new[] { 1, 2, 3 })
            File.WriteAllBytes(Path.Combine(folder, size + ".png"), new Texture2D(size, size, TextureFormat.RGB24, false).EncodeToPNG());
        // Rows are out of order and include a show "no" row at order 0; if that row were taken,
        // the expected widths would be 1, 1, 2 instead of 1, 2, 3.
        File.WriteAllText(Path.Combine(folder, "CrossAndroid.json"), JsonSerializer.Serialize(new[] {
            Row("bot", 10, "yes", "3.png"), Row("hidden", 0, "no", "1.png"), Row("top", 1, "yes", "1.png"), Row("mid", 2, "yes", midIcon) }));
    }

    public void Dispose() => Directory.Delete(folder, true);

    void Start() => controller.gameObject.SendMessage("Start");

    int[] ShownWidths() => new[] { controller.iconCrossPromotionTop, controller.iconCrossPromotionMid, controller.iconCrossPromotionBot }
        .Select(icon => icon.mainTexture?.width ?? 0).ToArray();

    [Fact]
    public void FetchShowsSavesAndStoresTheRowsInOrder()
    {
        WriteRows("2.png");
        var before = DateTime.UtcNow.Ticks;
        Start();

        Assert.True(controller.crossPromotion.enabled);
        Assert.Equal(new[] { 1, 2, 3 }, ShownWidths());
        Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(0, 3).Select(index => controller.ReadTextureFromDisk(index).width));
        Assert.Equal(new[] { "top.link", "mid.link", "bot.link", "top", "mid", "bot" }, new[] {
            prefs.UrlIconTopCrossPromotion, prefs.UrlIconMidCrossPromotion, prefs.UrlIconBotCrossPromotion,
            prefs.NameIconTopCrossPromotion, prefs.NameIconMidCrossPromotion, prefs.NameIconBotCrossPromotion });
        // 10 is the time of the bot row.
        Assert.Equal(10f, prefs.CheckTimeCrossPromotion);
        Assert.InRange(prefs.TimeCrossPromotion, before, DateTime.UtcNow.Ticks);
    }

    /// <summary>
    /// The mid icon fails in two ways: its file is missing, or the file exists but holds JSON
    /// rather than an image.
    /// </summary>
    [Theory, InlineData("missing.png"), InlineData("CrossAndroid.json")]
    public void FewerThanThreeIconsShowSaveAndStampNothing(string midIcon)
    {
        WriteRows(midIcon);
        Start();

        Assert.False(controller.crossPromotion.enabled);
        Assert.Equal(new[] { 0, 0, 0 }, ShownWidths());
        // Files named icon* are treated as the cache; none may be written when one of the three
        // icons fails.
        Assert.Empty(Directory.GetFiles(folder, "icon*"));
        Assert.Equal(0, prefs.TimeCrossPromotion);
    }

    [Fact]
    public void CachedIconsShowWithoutTheRows()
    {
        WriteRows("2.png");
        Start();
        // Without this file the Parse stub finds no rows, so the second Start can only show what
        // the first one cached.
        File.Delete(Path.Combine(folder, "CrossAndroid.json"));
        Start();

        Assert.True(controller.crossPromotion.enabled);
        Assert.Equal(new[] { 1, 2, 3 }, ShownWidths());
    }

    [Fact]
    public void ClickOpensTheStoredLink()
    {
        WriteRows("2.png");
        Start();
        var console = new StringWriter();
        // The store bridge stub prints the product, so the console shows which link the click
        // passed on.
        Console.SetOut(console);
        controller.gameObject.SendMessage("OnClickCrossPromotionMid");

        Assert.Contains("viewStoreProduct: mid.link", console.ToString());
    }

    [Fact]
    public void CacheLimitAndDiskIndexRules()
    {
        prefs.CheckTimeCrossPromotion = 2;
        // With a 2-hour limit, true is expected only once the stamp is older than the limit.
        Assert.True(controller.ValidTimeCrossPromotion(DateTime.UtcNow.AddHours(-2.01).Ticks));
        Assert.False(controller.ValidTimeCrossPromotion(DateTime.UtcNow.AddHours(-1.99).Ticks));

        // Index 3 lies past the three slots: nothing is expected on disk, and reading it back
        // gives a 192 by 192 texture.
        controller.SaveTextureInDisk(new Texture2D(1, 1, TextureFormat.RGB24, false), 3);
        var blank = controller.ReadTextureFromDisk(3);
        Assert.Empty(Directory.GetFiles(folder, "*.png"));
        Assert.Equal((192, 192), (blank.width, blank.height));
    }
}
