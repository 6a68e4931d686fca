/*
 * Gives each object in a group its own small z offset and keeps its z snapped to a grid of
 * offsetSpace plus that offset, so objects in one group sit at distinct depths. Offsets are handed
 * out in Awake order and the latest one is stored per group in a static dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class SE9UniqueZOffset : MonoBehaviour {
    private static Dictionary<SE9UniqueZOffsetGroup, float> maxOffsetDict;

    public SE9UniqueZOffsetGroup group;

    private float offset;
    private Transform cachedTrans;

    private void Awake() {
        cachedTrans = transform;
        
        if (maxOffsetDict == null) {
            maxOffsetDict = new Dictionary<SE9UniqueZOffsetGroup, float>();
        }

        float groupMaxOffset;
        // The first object in a group gets 0, and each later one gets the group's last offset plus
        // offsetUnit; with the defaults, the third object gets 0.0002.
        if (maxOffsetDict.TryGetValue(group, out groupMaxOffset)) {
            offset = groupMaxOffset + group.offsetUnit;
        }
        else {
            offset = 0;
        }

        // The defaults allow about a thousand offsets before reaching 0.1. After that, offsets
        // either restart at 0 and can repeat, or an error is logged.
        if (offset >= group.offsetSpace) {
            if (group.allowReuseOffsetIfExhausted) {
                offset = 0;
            }
            else {
                SE9Logger.LogError("offset space exhausted!");
                return;
            }
        }

        maxOffsetDict[group] = offset;
    }

    private void LateUpdate() {
        var pos = group.useLocalPosition ? cachedTrans.localPosition : cachedTrans.position;

        pos.z -= offset;
        // For example, z 1.23 with offset 0.0002: 1.2298 rounds to 1.2, which gives 1.2002.
        pos.z = Mathf.Round(pos.z / group.offsetSpace) * group.offsetSpace;
        pos.z += offset;

        if (group.useLocalPosition) {
            if (cachedTrans.localPosition != pos) {
                cachedTrans.localPosition = pos;
            }
        }
        else {
            if (cachedTrans.position != pos) {
                cachedTrans.position = pos;
            }
        }
    }
}
