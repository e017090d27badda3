/*
 * Plays a unit's sounds through the AudioSource components on its GameObject and fades the first
 * source in or out. PlaySound clamps the source index, skips the call if that source is busy or no
 * clip is named, sets pitch and fade state, and then hands the clip to the shared sound manager.
 * FixedUpdate applies the fade on every physics step. Setup, or an inspector assignment, must
 * provide Unit before the movement and drop-on-ground helpers are used.
 */
using UnityEngine;

public class cGameUnitSound : MonoBehaviour {
    public cGameUnit Unit;
    public AudioSource[] audioSources;

    /// <summary>
    /// The fade flags and rates are shared by all sources, but FixedUpdate only changes the volume
    /// of audioSources[0].
    /// </summary>
    private bool fadeIn, fadeOut;
    private float factorIn, factorOut;
    private float fadeTime ;
    
    public string ClipName_SoundMovement {
        get { 
            // With no CLIP_MOVE set, tanks and vehicles fall back to an enum-named clip. Other
            // unit types get null, which PlaySound treats as nothing to play.
            if( Unit.unit.CLIP_MOVE == null || Unit.unit.CLIP_MOVE == string.Empty ) {
                if( Unit.unit.UnitType == UnitType.TANK )
                    return eSoundsGUNS.S008617835_tank_centurion_start_stop02.ToString();
                else if( Unit.unit.UnitType == UnitType.VEHICLE )
                    return eSoundsGUNS.Truck_military_m816.ToString();

                return null;
            }

            return Unit.unit.CLIP_MOVE;
        }
    }

	 void Awake () {
        audioSources = GetComponents<AudioSource>();
    }

    public void Setup( cGameUnit unit) { 
        Unit = unit;
    }

    

    /// <summary>
    /// An index past the end is clamped to the last source; for example, 5 with three sources gives
    /// index 2.
    /// </summary>
    public AudioSource GetAudioSourceByIdx(int idx) {
        if (idx >= audioSources.Length)
            idx = audioSources.Length - 1;
        return audioSources[idx];
    }


    /// <summary>
    /// The rate is 1 / fadeTime per second, so a fadeTime of 2 moves the volume by 0.5 each second
    /// and goes from full to silent in 2 seconds. A fade-out stops the source once it reaches zero.
    /// </summary>
    void FixedUpdate() {
        if (fadeIn) {
            audioSources[0].volume += Time.deltaTime * factorIn;
            if (audioSources[0].volume >= 1f)
                fadeIn = false;
        }
        if (fadeOut) {
            audioSources[0].volume -= Time.deltaTime * factorOut;
            if (audioSources[0].volume <= 0f) {
                fadeOut = false;
                audioSources[0].Stop();
            }
        }
    }

    public void Stop() {
        foreach (var tmp in audioSources)
            tmp.Stop();
    }

	public void PlaySound( string tipo, string clipname, float pitchMod = 0f, int audioSourceIdx = 0) {
        PlaySound( tipo, clipname, pitchMod, eSoundFade.None, 0.0f, 0);
    }

    public void PlaySound( string tipo, string clipname, float pitchMod, eSoundFade fade, float fadeTime, int audioSourceIdx = 0) {
        if (audioSourceIdx >= audioSources.Length)
            audioSourceIdx = audioSources.Length - 1;
        // A source that is already playing is left alone rather than restarted, so repeated calls
        // during a clip are ignored.
        if (audioSources[audioSourceIdx].isPlaying)
            return;

        if( clipname == null || clipname.Length == 0 )
            return;


        // A nonzero pitchMod picks a random pitch around 1; for example, 0.3 gives a value between
        // 0.7 and 1.3.
        if( pitchMod == 0f)
            audioSources[audioSourceIdx].pitch = 1f;
        else
            audioSources[audioSourceIdx].pitch = Random.Range( 1f- pitchMod, 1f+ pitchMod); 

        if (fade == eSoundFade.None) {
            audioSources[audioSourceIdx].volume = 1.0f;
            fadeIn = false;
            fadeOut = false;
        }
        else if( fade == eSoundFade.FadeIn) {
            fadeIn = true;
            fadeOut = false;
            // A fadeTime of 0 makes this rate infinite in float arithmetic, so the volume jumps in
            // a single step.
            factorIn = 1f / fadeTime;
            audioSources[audioSourceIdx].volume = 0f;
        }   
        else if (fade == eSoundFade.FadeOut) {
            fadeOut = true;
            fadeIn = false;
            factorOut = 1f / fadeTime;
        }

       


        // The fade settings only take effect if the manager plays the clip on the source passed
        // here.
        Utilities.soundManager.PlaySound( tipo, clipname, pitchMod, audioSources[audioSourceIdx] );
    }

    public void PlaySound_Movement() {
        float pitch = 0f, fadeTime = 0f;
        if (Unit.unit.UnitType == UnitType.INFANTRY) {
            pitch = 0f;
            fadeTime = 0f;
        }
        else {
            pitch = 0f;
            if( Unit.unit.Length == 1 )
                fadeTime = 0f;
            else
                fadeTime = 0f;
        }
        PlaySound("GUNS", ClipName_SoundMovement, pitch, eSoundFade.None, fadeTime, 0);
    }

    /// <summary>
    /// Returns silently when the unit, its data or its square is missing. Leafy terrain and rooms
    /// pick their sound by terrain; any other terrain picks by unit type.
    /// </summary>
    public void PlaySound_DropOnGround() {
        if (Unit == null || Unit.unit == null || Unit.unit.Square == null)
            return;
        MapTerrainType t = Unit.unit.Square.TerrainType;
        if (t == MapTerrainType.FOREST || t == MapTerrainType.BUSHES || t == MapTerrainType.BOCAGE)
            PlaySound("VARIOUS", eSoundsVARIOUS.foliage_hit_medium_02.ToString(), -0.4f, 0);
        else if (t == MapTerrainType.ROOM)
            PlaySound("VARIOUS", eSoundsVARIOUS.footstep_stone_large_04.ToString(), -0.2f, 0);
        else {
            if (Unit.unit.UnitType == UnitType.INFANTRY)
                PlaySound("VARIOUS", eSoundsVARIOUS.footstep_dirt_large_02.ToString(), 0.3f, 0);
            else if (Unit.unit.UnitType == UnitType.VEHICLE)
                PlaySound("VARIOUS", eSoundsVARIOUS.footstep_dirt_large_05.ToString(), 0.3f, 0);
            else
                PlaySound("VARIOUS", eSoundsVARIOUS.footstep_wood_large_03.ToString(), 0.3f, 0);
        }
    }

    /// <summary>
    /// The fade starts from the current volume of the first source rather than from full volume.
    /// </summary>
    public void FadeOut(float fadeTime) { 
        factorOut = 1f / fadeTime;
        fadeOut = true;
        fadeIn = false;

    }
    /// <summary>
    /// The first source is set to silent before the ramp, so the fade always climbs from 0 up to 1.
    /// </summary>
    public void FadeIn(float fadeTime) { 
        factorIn = 1f / fadeTime;
        fadeOut = false;
        fadeIn = true;
        audioSources[0].volume = 0f;

    }
}
