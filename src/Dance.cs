/*
 * Holds a song's level, start and length, reading the length from the audio clip of the same name
 * under Songs/. It turns length and score into rewards through DB multipliers.
 */
using UnityEngine;

[System.Serializable]
public class Dance {
  public string name;
  public int lv;
  public float start;
  public float length;
  public int highScore;
  
  public Dance(string name, int lv, float start){
    this.name = name;
    this.lv = lv;
    this.start = start;
    length = (Resources.Load("Songs/" + name) as AudioClip).length;
  }

  public virtual float PerfectScore(){
    // Gives 100 points per 4 seconds, rounded: a 120 s song gives 3000.
    return Mathf.Round(length * 0.25f) * 100;
  }
  
  public virtual int EP(){
    return (int) Mathf.Round(length/6 * DB.EPMultiplier());
  }
  
  public virtual int XP(int score){
    // The score fraction is capped at 1. For a 120 s song, score 1500 and multiplier 1, XP =
    // round(120*0.5/6) = 10.
    float rate = Mathf.Min(score / this.PerfectScore(), 1);
    return (int) Mathf.Round(length * rate/6 * DB.XPMultiplier());
  }
  
  public virtual int MP(int score){
    float rate = Mathf.Min(score / this.PerfectScore(), 1);
    return (int) Mathf.Round(length * rate/6* DB.MPMultiplier());
  }
}
