/*
 * Shows three cross-promotion icons, each opening a store page when clicked. Start hides the panel
 * and runs a coroutine that either queries the Parse class for rows marked "show" = "yes", ordered
 * by "order", and downloads each row's icon, or loads three icons cached in persistentDataPath. A
 * successful download of exactly three icons updates the on-disk cache and stores the URLs, titles
 * and a UTC timestamp in SingletonPlayerPref. The click handlers read those stored URLs, not the
 * in-memory lists.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrossPromotionController : MonoBehaviour
{

    /// <summary>
    /// Name of the Parse class that the download query reads promotion rows from.
    /// </summary>
    public const string crossParse = "CrossAndroid";

    public UISprite crossPromotion;

    public UITexture iconCrossPromotionTop;
    public UITexture iconCrossPromotionMid;
    public UITexture iconCrossPromotionBot;

    public List<Texture2D> dummyIconsCrossPromotion = new List<Texture2D>();
    public List<string> dummyUrlsCrossPromotion = new List<string>();
    public List<string> dummyNamesCrossPromotion = new List<string>();

    
    /// <summary>
    /// Filled during a download: a URL and a name are added for every row, but an icon only when
    /// its bytes decode, so the three lists can differ in length.
    /// </summary>
    List<Texture2D> iconsCrossPromotion = new List<Texture2D>();
    List<string> urlsCrossPromotion = new List<string>();
    List<string> namesCrossPromotion = new List<string>();


    void Start ()
    {
        // Clears the textures and disables the sprite so nothing is visible until the coroutine
        // assigns icons.
        HideCrossPromotion();
        StartCoroutine(DownloadCrossPromotion());
    }
    IEnumerator DownloadCrossPromotion()
    {
        // Cleared so that a repeated run does not append to earlier results.
        iconsCrossPromotion.Clear();
        urlsCrossPromotion.Clear();
        namesCrossPromotion.Clear();

        // Goes online when any cached file is missing or ValidTimeCrossPromotion reports that the
        // refresh interval has elapsed; only when all three files exist and the interval has not
        // passed are the icons read from disk.
        if (!File.Exists(Path.Combine(Application.persistentDataPath, "iconTop.png")) ||
            !File.Exists(Path.Combine(Application.persistentDataPath, "iconMid.png")) ||
            !File.Exists(Path.Combine(Application.persistentDataPath, "iconBot.png")) ||
            ValidTimeCrossPromotion(SingletonPlayerPref.Instance.TimeCrossPromotion))
        {
            var query = Parse.ParseObject.GetQuery(crossParse)
                                          .WhereEqualTo("show", "yes")
                                          .OrderBy("order");

            var task = query.FindAsync();
            // Polls the task once per frame so the main thread is not blocked while the query
            // runs.
            while (!task.IsCompleted)
            {
                yield return null;
            }

            // On failure the coroutine ends with the panel still hidden.
            if (task.IsFaulted || task.IsCanceled)
                yield break;

            foreach (var item in task.Result)
            {
                urlsCrossPromotion.Add(item.Get<string>("url"));
                namesCrossPromotion.Add(item.Get<string>("title"));
                // Every row overwrites this value, so the last row's "time" wins;
                // ValidTimeCrossPromotion compares it against elapsed hours.
                SingletonPlayerPref.Instance.CheckTimeCrossPromotion = item.Get<float>("time");

                Parse.ParseFile file = item.Get<Parse.ParseFile>("icon");
                WWW webResource = new WWW(file.Url.ToString());

                // Yielding the WWW suspends the coroutine until that icon's download finishes.
                yield return webResource;

                // LoadImage resizes the texture to the decoded image, so 192x192 is only the
                // initial size.
                Texture2D icon = new Texture2D(192, 192, TextureFormat.RGB24, false);
                if (icon.LoadImage(webResource.bytes))
                {
                    iconsCrossPromotion.Add(icon);
                }
            }

            // Icons are applied and cached only when exactly three decoded; otherwise the panel
            // stays hidden and the timestamp is left unchanged, so the next start queries again.
            if (iconsCrossPromotion.Count == 3)
            {
                iconCrossPromotionTop.mainTexture = iconsCrossPromotion[0];
                iconCrossPromotionMid.mainTexture = iconsCrossPromotion[1];
                iconCrossPromotionBot.mainTexture = iconsCrossPromotion[2];
                ShowCrossPromotion();

                SaveTextureInDisk(iconsCrossPromotion[0], 0);
                SaveTextureInDisk(iconsCrossPromotion[1], 1);
                SaveTextureInDisk(iconsCrossPromotion[2], 2);

                SingletonPlayerPref.Instance.UrlIconTopCrossPromotion = urlsCrossPromotion[0];
                SingletonPlayerPref.Instance.UrlIconMidCrossPromotion = urlsCrossPromotion[1];
                SingletonPlayerPref.Instance.UrlIconBotCrossPromotion = urlsCrossPromotion[2];

                SingletonPlayerPref.Instance.NameIconTopCrossPromotion = namesCrossPromotion[0];
                SingletonPlayerPref.Instance.NameIconMidCrossPromotion = namesCrossPromotion[1];
                SingletonPlayerPref.Instance.NameIconBotCrossPromotion = namesCrossPromotion[2];

                // UTC ticks, read back by ValidTimeCrossPromotion on a later start.
                SingletonPlayerPref.Instance.TimeCrossPromotion = DateTime.UtcNow.Ticks;
            }
        }

        else
        {
            // Indices 0, 1 and 2 map to the top, mid and bottom files checked above.
            iconCrossPromotionTop.mainTexture = ReadTextureFromDisk(0);
            iconCrossPromotionMid.mainTexture = ReadTextureFromDisk(1);
            iconCrossPromotionBot.mainTexture = ReadTextureFromDisk(2);

            ShowCrossPromotion();
        }
    }
    public void HideCrossPromotion()
    {
        iconCrossPromotionTop.mainTexture = null;
        iconCrossPromotionMid.mainTexture = null;
        iconCrossPromotionBot.mainTexture = null;

        crossPromotion.enabled = false;
    }
    public void ShowCrossPromotion()
    {
        crossPromotion.enabled = true;
    }
    #region Click Cross
    public void OnClickCrossPromotionTop()
    {
        Debug.Log("OnClickCrossPromotionTop: " + SingletonPlayerPref.Instance.UrlIconTopCrossPromotion);
        // Uses the URL saved in SingletonPlayerPref, which is written only after a download of
        // three icons.
        LabCave.Bridge.viewStoreProduct(SingletonPlayerPref.Instance.UrlIconTopCrossPromotion);

    }
    public void OnClickCrossPromotionMid()
    {
        Debug.Log("OnClickCrossPromotionMid: " + SingletonPlayerPref.Instance.UrlIconMidCrossPromotion);
        LabCave.Bridge.viewStoreProduct(SingletonPlayerPref.Instance.UrlIconMidCrossPromotion);
    }
    
    public void OnClickCrossPromotionBot()
    {
        Debug.Log("OnClickCrossPromotionBot: " + SingletonPlayerPref.Instance.UrlIconBotCrossPromotion);
        LabCave.Bridge.viewStoreProduct(SingletonPlayerPref.Instance.UrlIconBotCrossPromotion);
    }
    #endregion
    #region Disk Helper
    /// <summary>
    /// Indices outside 0 to 2 write nothing.
    /// </summary>
    public void SaveTextureInDisk(Texture2D texture, int index)
    {
        byte[] bytes = texture.EncodeToPNG();

        if (index == 0)
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "iconTop.png"), bytes);
        else if (index == 1)
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "iconMid.png"), bytes);
        else if (index == 2)
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "iconBot.png"), bytes);
    }
    public Texture2D ReadTextureFromDisk(int index)
    {
        // For an index outside 0 to 2, this undecoded texture is returned as is.
        Texture2D texture = new Texture2D(192, 192, TextureFormat.RGB24, false);

        if (index == 0)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconTop.png"));
            texture.LoadImage(bytes);
            return texture;
        }
        else if (index == 1)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconMid.png"));
            texture.LoadImage(bytes);
            return texture;
        }
        else if (index == 2)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "iconBot.png"));
            texture.LoadImage(bytes);
            return texture;
        }

        return texture;
    }
    public bool ValidTimeCrossPromotion(long time)
    {
        // Example: a timestamp 36 hours old with CheckTimeCrossPromotion at 24 gives 36 > 24, so
        // the result is true and a refresh happens; a stored 0 measures from year one and is
        // therefore true for any realistic threshold.
        TimeSpan span = new TimeSpan(DateTime.UtcNow.Ticks - time);

        return span.TotalHours > SingletonPlayerPref.Instance.CheckTimeCrossPromotion;
    }
    #endregion
}
