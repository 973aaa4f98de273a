/*
 * Case rarity tiers stored in one byte, rising from Normal at 0 to Legendary at 4.
 */
using System;

[Serializable]
public enum CaseType : byte
{
    Normal = 0,
    Unusual = 1,
    Rare = 2,
    Epic = 3,
    Legendary = 4,
}
