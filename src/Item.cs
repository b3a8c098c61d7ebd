/*
 * Describes a shop item with halved stat values, descending comparers for sorting and a price
 * consistency check that logs a message.
 */
using UnityEngine;

[System.Serializable]
public class Item {
  public string id;
  public string name;
  public int lv;
  public float xp;
  public float ep;
  public float mp;
  public int price;
  public bool buy;
  
  /// <summary>
  /// Arguments arrive in the order ep, xp, mp, and each is halved when stored.
  /// </summary>
  public Item(string id, string name, int lv, int ep, int xp, int mp, int price, bool buy){
    this.id = id;
    this.name = name;
    this.lv = lv;
    this.ep = ep * 0.5f;
    this.xp = xp * 0.5f;
    this.mp = mp * 0.5f;
    this.price = price;
    this.buy = buy;
  }
  
  /// <summary>
  /// Descending comparer. The float difference is truncated, so items closer than 1 compare equal:
  /// 2.5 against 2.0 gives 0.
  /// </summary>
  public static int SortByMP(Item a, Item b){
    return (int)(b.mp - a.mp);
  }
  
  public static int SortByEP(Item a, Item b){
    return (int)(b.ep - a.ep);
  }
  
  public static int SortByXP(Item a, Item b){
    return (int)(b.xp - a.xp);
  }
  
  public static int SortByPrice(Item a, Item b){
    return (b.price - a.price);
  }
  public virtual void Check(){
    // Expects price to be 20 times the halved stat sum. Arguments ep 2, xp 4, mp 4 store 1, 2, 2,
    // giving 100; any other price logs the item name.
    if (price != (xp + ep + mp) * 20) Debug.Log(name + "有毛病");
  }
}
