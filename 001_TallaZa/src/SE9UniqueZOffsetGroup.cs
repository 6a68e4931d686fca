/*
 * Shared settings for one z-offset group; SE9UniqueZOffset uses the asset itself as its dictionary
 * key.
 */
using UnityEngine;

public class SE9UniqueZOffsetGroup : ScriptableObject {
    public float offsetUnit = 0.0001f;
    public float offsetSpace = 0.1f;
    public bool allowReuseOffsetIfExhausted = true;
    public bool useLocalPosition = true;
}
