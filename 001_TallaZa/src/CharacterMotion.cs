/*
 * Identifies a character animation either by an asset bundle entry or by a built-in motion enum
 * value, and loads that animation onto an SsSprite. LoadSsAnimationTo checks the bundle first, so
 * the bundle takes precedence. Otherwise it maps the enum value to a resource name and loads it
 * from Resources under a fixed folder. Equality and hashing use both fields: the bundle is
 * compared with == and hashed by object identity.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

public struct CharacterMotion
    : IEquatable<CharacterMotion>
{
    /// <summary>
    /// Prefix joined to the mapped resource name, so Walk resolves to the Resources path
    /// Animation/Character/doll_walk_ssa.
    /// </summary>
    private const string BUILTIN_ANIMATION_DIR = "Animation/Character/";

    public CharacterMotion(AssetBundleData assetBundleData)
        : this()
    {
        // A motion built from a bundle must carry one, and BuiltinType is left at its default.
        if (assetBundleData == null)
        {
            throw new ArgumentNullException("assetBundleData");
        }

        this.AssetBundleData = assetBundleData;
    }

    /// <summary>
    /// Name matching ignores case, so "walk" and "WALK" both give Walk. An unknown name makes
    /// Enum.Parse throw instead of falling back to None.
    /// </summary>
    public CharacterMotion(string builtinName)
        : this((CharacterMotionType)Enum.Parse(typeof(CharacterMotionType), builtinName, true))
    {
    }

    public CharacterMotion(CharacterMotionType builtinType)
        : this()
    {
        this.BuiltinType = builtinType;
    }

    /// <summary>
    /// Default struct with no bundle. IsNone compares its BuiltinType against
    /// CharacterMotionType.None.
    /// </summary>
    public static CharacterMotion None
    {
        get { return new CharacterMotion(); }
    }

    public AssetBundleData AssetBundleData { get; private set; }
    public CharacterMotionType BuiltinType { get; private set; }

    /// <summary>
    /// True only when neither source is set, which is the one case where LoadSsAnimationTo returns
    /// false without attempting a load.
    /// </summary>
    public bool IsNone
    {
        get { return this.AssetBundleData == null &&
                     this.BuiltinType == CharacterMotionType.None; }
    }

    /// <summary>
    /// Returns whether an animation was applied. resetAnimation only matters for built-in motions:
    /// true assigns the clip through the Animation property and false goes through
    /// ReplaceAnimation. The bundle path hands the sprite to LoadMainSsAnimation either way.
    /// </summary>
    public bool LoadSsAnimationTo(SsSprite ssSprite, bool resetAnimation = false)
    {
        if (this.AssetBundleData != null)
        {
            LSSmartAssetBundleRef smartRef = this.AssetBundleData.LoadSmartRef();
            // A null smart reference is reported as a failed load instead of throwing.
            if (smartRef == null)
            {
                return false;
            }

            return smartRef.LoadMainSsAnimation(ssSprite);
        }

        if (this.BuiltinType != CharacterMotionType.None)
        {
            SsAnimation anim = LoadBuiltinAnimation(this.BuiltinType);
            // A missing resource and an unmapped enum value both end here as false, and the sprite
            // is left untouched.
            if (anim == null)
            {
                return false;
            }

            if (resetAnimation)
            {
                ssSprite.Animation = anim;
            }
            else
            {
                ssSprite.ReplaceAnimation(anim);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// For None or any unmapped value, the name lookup logs a warning and this returns null without
    /// calling Resources.
    /// </summary>
    public static SsAnimation LoadBuiltinAnimation(CharacterMotionType type)
    {
        string name = GetBuiltinMotionName(type);
        if (name == null)
        {
            return null;
        }

        string path = BUILTIN_ANIMATION_DIR + name;
        // The type filter plus the as-cast gives null when no SsAnimation exists at the path.
        return Resources.Load(path, typeof(SsAnimation)) as SsAnimation;
    }

    /// <summary>
    /// Maps each supported enum value to its resource file name. A motion type with no case here
    /// loads nothing.
    /// </summary>
    private static string GetBuiltinMotionName(CharacterMotionType type)
    {
        switch (type)
        {
        case CharacterMotionType.Wait:           return "doll_wait_ssa";
        case CharacterMotionType.Walk:           return "doll_walk_ssa";
        case CharacterMotionType.Happy:          return "doll_happy_ssa";
        case CharacterMotionType.Hello:          return "doll_hello_ssa";
        case CharacterMotionType.Talk:           return "doll_talk_ssa";
        case CharacterMotionType.Yeah:           return "doll_yeah_ssa";
        case CharacterMotionType.Slip:           return "doll_slip_ssa";
        case CharacterMotionType.Stop:           return "doll_stop_ssa";
        case CharacterMotionType.Sleep:          return "doll_sleep_ssa";
        case CharacterMotionType.Skate:          return "doll_skater_ssa";
        case CharacterMotionType.Car:            return "doll_car_ssa";
        case CharacterMotionType.Scooter:        return "doll_scooter_ssa";
        case CharacterMotionType.Plod:           return "doll_plod_ssa";
        case CharacterMotionType.Head:           return "doll_head_ssa";
        case CharacterMotionType.Rotate:         return "doll_rotate_ssa";
        case CharacterMotionType.Run:            return "doll_run_ssa";
        case CharacterMotionType.Surprise:       return "doll_surprise_ssa";
        case CharacterMotionType.Found:          return "doll_found_ssa";
        case CharacterMotionType.Play:           return "doll_play_ssa";
        case CharacterMotionType.Skip:           return "doll_skip_ssa";
        case CharacterMotionType.Swing:          return "doll_swing_ssa";
        case CharacterMotionType.AliceQuest:     return "alice_quest_ssa";
        case CharacterMotionType.CaterpillarQuest: return "caterpillar_quest_ssa";
        case CharacterMotionType.ChloeQuest:     return "chloe_quest_ssa";
        case CharacterMotionType.HatterQuest:    return "hatter_quest_ssa";
        case CharacterMotionType.LewisQuest:     return "lewis_quest_ssa";
        case CharacterMotionType.MarcQuest:      return "marc_quest_ssa";
        case CharacterMotionType.Jumphappy:      return "doll_jumphappy_ssa";
        case CharacterMotionType.jumphappy_1:    return "doll_jumphappy_1_ssa";
        case CharacterMotionType.CaterpillarSmoking: return "caterpillar_smoking_ssa";
        case CharacterMotionType.Parachute: return "doll_parachute_ssa";
        case CharacterMotionType.PikoPiko: return "doll_pikopiko_ssa";
        case CharacterMotionType.PikoPikoJump: return "doll_pikopiko_jump_ssa";
        case CharacterMotionType.SalomeBroom: return "salome_broom_ssa";
        case CharacterMotionType.Ride1: return "doll_ride1_ssa";
        case CharacterMotionType.Ride2: return "doll_ride2_ssa";
        case CharacterMotionType.Ride3: return "doll_ride3_ssa";

        // None also lands here, since it has no case of its own.
        default:
            SE9Logger.LogWarning("unknown animation type! : " + type);
            return null;
        }
    }

    public bool Equals(CharacterMotion other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }
        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }
        if (obj.GetType() != typeof(CharacterMotion))
        {
            return false;
        }
        return this == (CharacterMotion)obj;
    }

    /// <summary>
    /// RuntimeHelpers.GetHashCode gives the bundle's identity hash, ignoring any GetHashCode
    /// override, and XORs it with the enum hash. A built-in motion hashes as 0 ^ its enum hash.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            return (this.AssetBundleData != null ? RuntimeHelpers.GetHashCode(this.AssetBundleData) : 0) ^ BuiltinType.GetHashCode();
        }
    }

    /// <summary>
    /// All other equality members route here. Two motions are equal when their bundles compare
    /// equal under == and their built-in types match.
    /// </summary>
    public static bool operator==(CharacterMotion a, CharacterMotion b)
    {
        return a.AssetBundleData == b.AssetBundleData &&
               a.BuiltinType == b.BuiltinType;
    }

    public static bool operator!=(CharacterMotion a, CharacterMotion b)
    {
        return !(a == b);
    }
}
