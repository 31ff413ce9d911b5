/*
 * Orders score entries so higher scores sort first, with ties broken by the earlier date.
 */
using System;

/// <summary>
/// Сортировка по очкам. Если по очкам, то по дате
/// </summary>
public class HighscoresLine :IComparable<HighscoresLine>  {

    public DateTime date;
    public int score;

    public HighscoresLine(int score, DateTime date)
    {
        this.score = score;
        this.date = date;
    }
    public HighscoresLine(int score)
    {
        this.score = score;
        this.date = System.DateTime.Now;
    }

    public int CompareTo(HighscoresLine other)
    {        
        if (score == other.score)
            return date.CompareTo(other.date);
        // Reversed comparison: for 50 and 30, 30.CompareTo(50) is negative, which puts 50 first.
        return other.score.CompareTo(score);
    }
}
