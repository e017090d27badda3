/*
 * Holds one score row: name, score, objectives, type and prizes.
 */
using System;

public class ScoreEntry
{
    public string Name { get; set; }
    public int Score { get; set; }
    public int Objectives { get; set; }
    public ScoreEntryType Type { get; set; }
    public string Prizes { get; set; }
}
