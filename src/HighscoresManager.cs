/*
 * Keeps up to ten best scores in memory, as display text, and in PlayerPrefs as two arrays paired
 * by index: dates under one key and scores under another. Initialize must run before Add. It
 * either rebuilds the list from storage or writes a placeholder. Each Add then re-sorts, trims and
 * saves through Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HighscoresManager {
    private static List<string> Dates;
    private static List<int> Scores;
    public static string HighscoresInOneLine;
    public static List<HighscoresLine> HighscoresInfo;     

    /// <summary>
    /// Shown whenever there are no valid saved dates.
    /// </summary>
    private static string empty = "\nYou hadn't played yet.";

    public static void Initialize()
    {
        HighscoresManager.Dates = new List<string>();
        HighscoresManager.Scores = new List<int>();
        HighscoresManager.HighscoresInfo = new List<HighscoresLine>();
        
        DateTime temp;
        string[] tempStr = PlayerPrefsX.GetStringArray("HighscoresPandaStr");
        if (tempStr != null)
        {           
            // A missing key gives an empty array rather than null, so a first run lands in the
            // Length 0 branch.
            if (tempStr.Length > 0)
                if (DateTime.TryParse(tempStr[0], out temp))
                {
                    int[] tempInt = PlayerPrefsX.GetIntArray("HighscoresPandaInt");
                    for (int i = 0; i < tempStr.Length; i++)
                        HighscoresManager.HighscoresInfo.Add(new HighscoresLine(tempInt[i], DateTime.Parse(tempStr[i])));
                    Update();
                }
                else HighscoresInOneLine = empty;
            else
            {
                HighscoresInOneLine = empty;
                PlayerPrefsX.SetStringArray("HighscoresPandaStr", new string[] { string.Empty });
                PlayerPrefsX.SetIntArray("HighscoresPandaInt", new int[] { 0 });
            }
        }
        else
        {
            HighscoresInOneLine = empty;
            PlayerPrefsX.SetStringArray("HighscoresPandaStr", new string[] { string.Empty });
            PlayerPrefsX.SetIntArray("HighscoresPandaInt", new int[] { 0 });
        }
    }
    public static void Add(int score)
    {
        HighscoresLine line = new HighscoresLine(score);
        HighscoresManager.HighscoresInfo.Add(line);
        Update();
    }

    private static void Update()
    {
        // Uses the HighscoresLine order, so after trimming, index 0 holds the best score.
        HighscoresManager.HighscoresInfo.Sort();
        if (HighscoresManager.HighscoresInfo.Count > 10) HighscoresManager.HighscoresInfo.RemoveRange(10, HighscoresManager.HighscoresInfo.Count - 10);
        HighscoresManager.Dates.Clear();
        HighscoresManager.Scores.Clear();
        HighscoresManager.HighscoresInOneLine = string.Empty;
        for (int i=0; i< HighscoresInfo.Count; i++)
        {
            // Dates are saved as short date strings, so the time of day is lost on reload and
            // same-day entries then tie on date.
            Dates.Add(HighscoresInfo[i].date.ToShortDateString());
            Scores.Add(HighscoresInfo[i].score);
            if (i == 0)
                HighscoresManager.HighscoresInOneLine += (i + 1) + ". " + HighscoresInfo[i].date.ToShortDateString() + " - " + HighscoresInfo[i].score;
            else
                HighscoresManager.HighscoresInOneLine += "\n" + (i + 1) + ". " + HighscoresInfo[i].date.ToShortDateString() + " - " + HighscoresInfo[i].score;
        }       

        PlayerPrefsX.SetStringArray("HighscoresPandaStr", Dates.ToArray());
        PlayerPrefsX.SetIntArray("HighscoresPandaInt", Scores.ToArray());
    }
}
