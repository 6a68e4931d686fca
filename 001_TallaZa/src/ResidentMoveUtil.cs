/*
 * Helpers for resident movement: converting between nine compass directions and their fixed
 * vectors, deciding whether an NPC may live without a home, and choosing a lane that avoids
 * crowding. MovingVector uses a unit x step and a fixed z step for the north and south parts. Lane
 * choice counts characters on a lane within one section of a point, and moves away from the base
 * lane when two or more are there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ResidentMoveで使うユーティリティ・クラス。
/// </summary>
public class ResidentMoveUtil
{
    /// <summary>
    /// Only these two character ids count as allowed to be homeless.
    /// </summary>
    private static characters_id[] canBeHomelessNameList = new[] { characters_id.Alice, characters_id.Lewis };
    /// <summary>
    /// Shared by every ChooseLaneAvoidingJam call and cleared at the start of each one, so it holds
    /// candidates for a single call only.
    /// </summary>
    private static List<Lane> ChooseLaneAvoidingJam_WorkList = new List<Lane>(3);

    /// <summary>
    /// Compares with Vector3 ==, which Unity treats as approximate; a vector that matches none,
    /// such as (0.5, 0, 0), gives stop.
    /// </summary>
    public static MovingDirection MovingVectorToMovingDirection(Vector3 movingVector)
    {
        MovingDirection result = MovingDirection.stop;

        if (movingVector == MovingVector.STOP)
        {
            result = MovingDirection.stop;
        }
        else if (movingVector == MovingVector.NORTH)
        {
            result = MovingDirection.north;
        }
        else if (movingVector == MovingVector.NORTH_EAST)
        {
            result = MovingDirection.northEast;
        }
        else if (movingVector == MovingVector.EAST)
        {
            result = MovingDirection.east;
        }
        else if (movingVector == MovingVector.SOUTH_EAST)
        {
            result = MovingDirection.southEast;
        }
        else if (movingVector == MovingVector.SOUTH)
        {
            result = MovingDirection.south;
        }
        else if (movingVector == MovingVector.SOUTH_WEST)
        {
            result = MovingDirection.southWest;
        }
        else if (movingVector == MovingVector.WEST)
        {
            result = MovingDirection.west;
        }
        else if (movingVector == MovingVector.NORTH_WEST)
        {
            result = MovingDirection.northWest;
        }

        return result;
    }
    /// <summary>
    /// The reverse mapping; any value outside the nine directions gives STOP.
    /// </summary>
    public static Vector3 MovingDirectionToMovingVector(MovingDirection movingDirection)
    {
        switch (movingDirection)
        {
            case MovingDirection.stop:      return MovingVector.STOP;
            case MovingDirection.north:     return MovingVector.NORTH;
            case MovingDirection.northEast: return MovingVector.NORTH_EAST;
            case MovingDirection.east:      return MovingVector.EAST;
            case MovingDirection.southEast: return MovingVector.SOUTH_EAST;
            case MovingDirection.south:     return MovingVector.SOUTH;
            case MovingDirection.southWest: return MovingVector.SOUTH_WEST;
            case MovingDirection.west:      return MovingVector.WEST;
            case MovingDirection.northWest: return MovingVector.NORTH_WEST;
            default:                        return MovingVector.STOP;
        }
    }

    /// <summary>
    /// True only for INpc instances whose CharacterId is in the list; every other resident gives
    /// false.
    /// </summary>
    public static bool IsCanBeHomelessResident(PlayerCharacter resident)
    {
        if (resident is INpc)
        {
            var npc = resident as INpc;
            foreach (var name in canBeHomelessNameList)
            {
                // NPCの名前リストに含まれてたらtrue
                if (name == npc.CharacterId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 住人の混雑を避けるため、レーンを元の値か左右のどちらかに変更して返す。
    /// 元のレーンに2人以上住人がいた場合は左右のどちらかを返す。
    /// </summary>
    /// <param name="section">セクション番号</param>
    /// <param name="baseLane">レーン</param>
    /// <returns></returns>
    public static Lane ChooseLaneAvoidingJam(float section, Lane baseLane)
    {
        var countForBase = CountNearbyResidents(section, baseLane);

        // lane0 is never kept and always becomes lane1, whatever the count.
        if (baseLane == Lane.lane0)
        {
            return Lane.lane1;
        }

        var list = ChooseLaneAvoidingJam_WorkList;
        list.Clear();
        if (countForBase < 2) { list.Add(baseLane); }
        // Neighbours stay within lane1 to lane3, so from lane1 or lane3 a crowded base leaves only
        // lane2, and the list is never empty.
        if (baseLane > Lane.lane1) { list.Add(baseLane - 1); }
        if (baseLane < Lane.lane3) { list.Add(baseLane + 1); }

        // 返す
        return SE9Utility.PickRandom(list);
    }

    /// <summary>
    /// 全住人の中から指定のセクションとレーンにいる住人の数を数える。
    /// </summary>
    /// <param name="section">セクション番号</param>
    /// <param name="lane">レーン</param>
    /// <returns></returns>
    public static int CountNearbyResidents(float section, Lane lane)
    {
        var result = 0;

        var nearbyResidents = CharacterObjectManager.Instance.GetAll();

        foreach (var resident in nearbyResidents)
        {
            // A character counts when it is within 1.0 section, e.g. section 4.5 counts characters
            // from 3.5 to 5.5.
            if (
                LSMoveObjectUtil.CalcLaneOf(resident) == lane &&
                Math.Abs(LSMoveObjectUtil.CalcSectionNumberOf(resident) - section) <= 1.0)
            {
                result++;
            }
        }

        return result;
    }
}

public static class MovingVector
{
    /// <summary>
    /// The z step for the north (negative z) and south (positive z) parts. Diagonals keep a full x
    /// step, so they are longer than the straight directions.
    /// </summary>
    const float xzRatio = 0.15789473f;
    public static readonly Vector3 STOP       = Vector3.zero;
    public static readonly Vector3 NORTH      = new Vector3(       0.0f, 0.0f, -xzRatio);
    public static readonly Vector3 NORTH_EAST = new Vector3(       1.0f, 0.0f, -xzRatio);
    public static readonly Vector3 EAST       = new Vector3(       1.0f, 0.0f,      0.0f);
    public static readonly Vector3 SOUTH_EAST = new Vector3(       1.0f, 0.0f,  xzRatio);
    public static readonly Vector3 SOUTH      = new Vector3(       0.0f, 0.0f,  xzRatio);
    public static readonly Vector3 SOUTH_WEST = new Vector3(      -1.0f, 0.0f,  xzRatio);
    public static readonly Vector3 WEST       = new Vector3(      -1.0f, 0.0f,      0.0f);
    public static readonly Vector3 NORTH_WEST = new Vector3(      -1.0f, 0.0f, -xzRatio);
}
