/*
 * Map detail carrying the string id that DetailChunkLoader.GetById matches.
 */
using UnityEngine;

public class IdentifiedMapDetail : MapDetail
{
    public string DetailId;

}
