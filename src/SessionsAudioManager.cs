/*
 * Plays the match-3 session's sound effects and switches background music, the new-generation
 * counterpart of SoundManager. Effects are AudioSources set in the inspector: one per MiscType in
 * the misc entries, plus the named game sounds below. They play at the active player's sound
 * volume, and a sound that is not assigned stays silent. PlaySoundMisc does not restart a sound
 * that is still playing; PlaySoundMiscAllowOverlap lets copies overlap. The static music methods
 * are SoundManager's.
 */
using UnityEngine;

public class SessionsAudioManager : MonoBehaviour
{
    public enum MiscType
    {
        BATTLE_BULLET_HIT_BUT_NO_CHAIN,
        BATTLE_CHAIN_DESTROYED,
        BATTLE_CHAIN_HIT,
        BATTLE_HIT_BOSS_WITCH,
        BATTLE_PLAYER_ART_BUTTON_REVEALED,
        BATTLE_PLAYER_ATTACK_BOOST,
        BATTLE_PLAYER_HEALING,
        BATTLE_SHOOTER_CHARGE,
        BATTLE_SHOOTER_HEAL,
        BATTLE_SHOOTER_RESURRECT,
        BOSS_APPEARS,
        BOSS_ATTACK,
        BOSS_ATTACK_BOMB,
        BOSS_ATTACK_DIRECT,
        BOSS_ATTACK_SHOOTER,
        BOSS_BOMB,
        BOSS_DEFEATED,
        BOSS_HIT,
        BREAKABLE_WALL_REMOVED,
        BULLET_FIRED,
        BUTTON_DORMANT_AWAKE,
        BUTTON_PUSH,
        CANCEL_ACTION,
        CANNON,
        CRATE_EXPLOSION,
        DOOR,
        DYNAMITE_EXPLOSION,
        EXPLODING_ROCK,
        FAIRY_ATTACK,
        FIND_GOALS,
        FIREWORKS,
        FISH_OUT,
        GOAL_REACHED,
        GOAL_TRAIL_END,
        GOLDEN_EGG,
        GOT_COINS,
        GOT_SOMETHING,
        GOT_STAR,
        GOT_VICTORY_BONUS,
        HAMMER,
        HAMMER_DONE,
        HIT_FISH,
        JUMPER,
        MAGNET,
        POWER_UP_APPEARED,
        POWER_UP_TOP_BAR_SELECTED,
        REPELLER,
        REVEAL_CELL,
        SINGLE_EXPLOSION,
        TELEPORT_IN,
        WINDOW_SHOW,
        YEARN_BALL
    }

    [System.Serializable]
    public class MiscEntry
    {
        public MiscType type;
        public AudioSource source;
    }

    public MiscEntry[] misc;
    /// <summary>
    /// Looping walk sound of the avatars, between BeginSteps and StopSteps.
    /// </summary>
    public AudioSource steps;
    public AudioSource meow;
    public AudioSource manualMatch;
    public AudioSource autoMatch;
    public AudioSource explosion;
    public AudioSource bossWasHit;
    public AudioSource playerWasHit;

    private static float SoundVolume => SessionPlayerProfile.active != null ? SessionPlayerProfile.active.globalConfig.SoundVolume : SessionPlayerProfile.DEFAULT_SOUND_VOLUME;

    /// <summary>
    /// Per-level reset: a walk sound left from the previous layout stops.
    /// </summary>
    public void BuildLayout()
    {
        StopSteps();
    }

    public void PlaySoundMisc(MiscType type)
    {
        AudioSource source = GetMisc(type);
        if (source != null && !source.isPlaying)
        {
            PlaySoundFree(source);
        }
    }

    public void PlaySoundMiscAllowOverlap(MiscType type)
    {
        AudioSource source = GetMisc(type);
        if (source != null)
        {
            source.PlayOneShot(source.clip, SoundVolume);
        }
    }

    private AudioSource GetMisc(MiscType type)
    {
        foreach (MiscEntry e in misc)
        {
            if (e.type == type)
            {
                return e.source;
            }
        }
        return null;
    }

    public void PlaySoundMeow() { PlaySoundFree(meow); }
    public void PlaySoundManualMatch() { PlaySoundFree(manualMatch); }
    public void PlaySoundAutoMatch() { PlaySoundFree(autoMatch); }
    public void PlaySoundExplosion() { PlaySoundFree(explosion); }
    public void PlaySoundBossWasHit() { PlaySoundFree(bossWasHit); }
    public void PlaySoundPlayerWasHit() { PlaySoundFree(playerWasHit); }

    public void BeginSteps()
    {
        if (steps != null && !steps.isPlaying)
        {
            PlaySoundFree(steps);
        }
    }

    public void StopSteps()
    {
        if (steps != null)
        {
            steps.Stop();
        }
    }

    /// <summary>
    /// Plays any AudioSource at the player's sound volume.
    /// </summary>
    public static void PlaySoundFree(AudioSource source)
    {
        if (source != null)
        {
            source.volume = SoundVolume;
            source.Play();
        }
    }

    public static void PlayNewMusic(AudioSource AudioSourceNew)
    {
        SoundManager.PlayNewMusic(AudioSourceNew);
    }

    public static void PlayNewMusic(string AudioSourceName)
    {
        SoundManager.PlayNewMusic(AudioSourceName);
    }

    public static void SetMusicVolume(float volume)
    {
        SoundManager.SetMusicVolume(volume);
    }
}
