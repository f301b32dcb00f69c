/*
 * Serializable key/value pairs that `DataTypeLookup` copies into its string-keyed dictionaries.
 */
using System;

[Serializable]
public class ItemTypePair
{
    public string Key;
    public ItemType Value;
}

[Serializable]
public class SkillTypePair
{
    public string Key;
    public SkillType Value;
}
