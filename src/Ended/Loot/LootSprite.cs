/*
 * Holds a loot sprite, its loot type and a payload that is either an amount or data; only the
 * payload can be reassigned, and only within the assembly.
 */
using UnityEngine;

public class LootSprite
{
  public LootSprite(LootType lootType, Sprite sprite, object amountOrData)
  {
    this.sprite = sprite;
    this.lootType = lootType;
    this.amountOrData = amountOrData;
  }

  public Sprite sprite { get; private set; }
  public LootType lootType { get; private set; }
  public object amountOrData { get; internal set; }
}
