/*
 * Plays, loops and stops pet sound effects by mapping each PetSoundEffectTag to a
 * SoundManager.SeType and passing it to SoundManager. The three play methods ignore the None tag.
 * GetGlobalSEType returns SeType.end for any tag it has no case for.
 */
using TallaZa.Data;

public static class PetUtility
{
    // SE再生
    public static void PlaySE(PetSoundEffectTag tag)
    {
        // Only None is filtered out; any other tag without a mapping still reaches SoundManager as
        // SeType.end.
        if (tag == PetSoundEffectTag.None)
        {
            return;
        }

        var cueSheetTag = GetGlobalSEType(tag);
        SoundManager.Instance.PlaySe(cueSheetTag);
    }

    // SEループ再生
    public static void LoopPlaySE(PetSoundEffectTag tag)
    {
        if (tag == PetSoundEffectTag.None)
        {
            return;
        }
        // Uses the same mapping as PlaySE; StopLoopSE must receive the same tag to stop this loop.
        var cueSheetTag = GetGlobalSEType(tag);
        SoundManager.Instance.LoopPlaySe(cueSheetTag);
    }

    // SEループ停止
    public static void StopLoopSE(PetSoundEffectTag tag)
    {
        if (tag == PetSoundEffectTag.None)
        {
            return;
        }

        var cueSheetTag = GetGlobalSEType(tag);
        SoundManager.Instance.LoopStopSe(cueSheetTag);
    }

    // SE取得
    public static SoundManager.SeType GetGlobalSEType(PetSoundEffectTag tag)
    {
        // 一致するCueSheetTagを探す
        var cueSheetTag = SoundManager.SeType.end;
        // Fixed one-to-one table from pet tags to sound entries. A new tag needs a case here or it
        // maps to end.
        switch (tag)
        {
            case PetSoundEffectTag.GetEgg:
                cueSheetTag = SoundManager.SeType.se42;
                break;
            case PetSoundEffectTag.TsunTsun:
                cueSheetTag = SoundManager.SeType.se43;
                break;
            case PetSoundEffectTag.KochoKocho:
                cueSheetTag = SoundManager.SeType.se44;
                break;
            case PetSoundEffectTag.NadeNade:
                cueSheetTag = SoundManager.SeType.se45;
                break;
            case PetSoundEffectTag.PenPen:
                cueSheetTag = SoundManager.SeType.se46;
                break;
            case PetSoundEffectTag.FeedToEgg:
                cueSheetTag = SoundManager.SeType.se47;
                break;
            case PetSoundEffectTag.FeedToLarva:
                cueSheetTag = SoundManager.SeType.se48;
                break;
            case PetSoundEffectTag.FeedToAdult:
                cueSheetTag = SoundManager.SeType.se49;
                break;
            case PetSoundEffectTag.StartOfEvolutionToLarva:
                cueSheetTag = SoundManager.SeType.se50;
                break;
            case PetSoundEffectTag.EndOfEvolutionToLarva:
                cueSheetTag = SoundManager.SeType.se51;
                break;
            case PetSoundEffectTag.StartOfEvolutionToAdult:
                cueSheetTag = SoundManager.SeType.se52;
                break;
            case PetSoundEffectTag.EndOfEvolutionToAdult:
                cueSheetTag = SoundManager.SeType.se53;
                break;
            case PetSoundEffectTag.FeedAnimationToFlask:
                cueSheetTag = SoundManager.SeType.se54;
                break;
            case PetSoundEffectTag.FeedAnimationToTube:
                cueSheetTag = SoundManager.SeType.se55;
                break;
            default:
                break;
        }

        return cueSheetTag;
    }
}
