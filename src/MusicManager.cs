/*
 * Plays looping music by category, giving each category its own AudioSource. That source is
 * created on this GameObject the first time the category is played and kept afterwards.
 * PlayCategory fades the current category's source out while fading the new one up to
 * GameRoot.DefaultMusicVolume, and StopCategory fades one out. Update advances every fade each
 * frame with SmoothStep and pauses sources that reach zero. Only one category is current at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicManager : MonoBehaviour {

    #region Helper Classes

    public enum eCategory {
        None,
        MainMenu,
        GamePlay,
        Death,
    }

    /// <summary>
    /// Fade state for one category: the volume moves from fadeStartVolume to targetVolume as
    /// fadeTime runs up to fadeDuration seconds.
    /// </summary>
    [System.Serializable]
    class CategoryData {
        public CategoryData(AudioSource zAudioSource) {
            audioSource = zAudioSource;
        }

        public AudioSource audioSource;
        public float targetVolume;
        public float fadeTime;
        public float fadeDuration;
        public float fadeStartVolume;
    }

    #endregion //Helper Classes

    #region Member Variables

    // Music clips
    public AudioClip[] gameplayClips;
    /// <summary>
    /// Gameplay clips are taken in turn and wrap around: with three clips, the order is 0, 1, 2, 0.
    /// </summary>
    int nextGameplayIdx = 0;
    public AudioClip deathClip;
    public AudioClip menuClip;

    // Music categories
    eCategory _currentCategory = eCategory.None;
    public float defaultCrossFadeDuration = 1.5f;

    Dictionary<eCategory, CategoryData> categoryDataDict = new Dictionary<eCategory, CategoryData>(4);

    #endregion //Member Variables

    public eCategory CurrentCategory {
        get { return _currentCategory; }
    }

    private CategoryData GetDataForCategory(eCategory category) {
        return GetDataForCategory(category, false);
    }

    private CategoryData GetDataForCategory(eCategory category, bool createIfNotFound) {
        // Get source if it already exists
        if(categoryDataDict.ContainsKey(category)) {
            return categoryDataDict[category];
        }

        // Create the source if it doesn't already exist
        if(createIfNotFound) {
            // New sources start silent, so the first fade begins from 0.
            AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSource.volume = 0; // default to 0 though we will fade it in;
            CategoryData catData = new CategoryData(audioSource);
            categoryDataDict.Add(category, catData);
            return catData;
        }

        // Could not be found / created
        return null;
    }

    public void StopCategory(eCategory category) {
        CategoryData oldData = GetDataForCategory(category);

        if(oldData != null) {
            // Keeps the category's previous fadeDuration; if that is 0, the source drops to
            // silence on the next Update.
            oldData.fadeStartVolume = oldData.audioSource.volume;
            oldData.targetVolume = 0.0f;
            oldData.fadeTime = 0.0f;
        }

        // A stopped category can be played again.
        if(category == _currentCategory) _currentCategory = eCategory.None;
    }

    public void PlayCategory(eCategory category) {
        PlayCategory(category, defaultCrossFadeDuration);
    }

    public void PlayCategory(eCategory category, float crossFadeDuration) {
        // Can't play already playing category
        if(category == _currentCategory) return;

        CategoryData oldData = GetDataForCategory(this._currentCategory);
        CategoryData newData = GetDataForCategory(category, true);

        AudioClip newClip = null;

        switch(category) {
            case eCategory.GamePlay:
                // Needs at least one gameplay clip.
                newClip = gameplayClips[nextGameplayIdx];
                nextGameplayIdx = (nextGameplayIdx + 1) % gameplayClips.Length;
                break;
            case eCategory.MainMenu:
                newClip = menuClip;
                break;
            case eCategory.Death:
                newClip = deathClip;
                break;
        }

        if(oldData != null) {
            oldData.fadeStartVolume = oldData.audioSource.volume;
            oldData.targetVolume = 0.0f;
            oldData.fadeTime = 0.0f;
            oldData.fadeDuration = crossFadeDuration;
        } else {
            // With nothing playing, the new music jumps straight to its target volume instead of
            // fading.
            newData.fadeDuration = 0.0f;
        }

        // With no clip for the category, the old music still fades out, but the current category
        // stays unchanged.
        if(newClip == null) {
            return;
        }

        newData.fadeStartVolume = newData.audioSource.volume;
        newData.targetVolume = GameRoot.DefaultMusicVolume;
        newData.fadeTime = 0.0f;
        if(oldData != null) newData.fadeDuration = crossFadeDuration;
        newData.audioSource.clip = newClip;
        newData.audioSource.loop = true;
        // The source keeps its current volume, so a category that was faded partway out resumes
        // fading up from there.
        newData.audioSource.volume = newData.fadeStartVolume;

        if(!newData.audioSource.isPlaying) {
            newData.audioSource.Play();
        }

        this._currentCategory = category;
    }

    void Update() {
        foreach(CategoryData catData in categoryDataDict.Values) {
            AudioSource audioSource = catData.audioSource;

            // Nothing to do if music is at target volume already
            if(audioSource.volume == catData.targetVolume) {
                continue;
            }

            // Manage fade
            audioSource.volume = catData.fadeDuration > 0.0f ? Mathf.SmoothStep(catData.fadeStartVolume, catData.targetVolume, catData.fadeTime / catData.fadeDuration) : catData.targetVolume;
            catData.fadeTime += Time.deltaTime;

            if(audioSource.volume == catData.targetVolume) {
                // We've reached our goal
                catData.fadeTime = 0.0f;
                // A source faded to 0 is paused rather than left playing silently.
                if(catData.targetVolume <= 0.0f) audioSource.Pause();
            }
        }
    }

    /// <summary>
    /// Sets the pitch of a category's source; categories never played are skipped.
    /// </summary>
    public void ChangeTimeScale(eCategory category, float newTimeScale) {
        CategoryData cData = GetDataForCategory(category);

        if(cData != null && cData.audioSource != null) {
            cData.audioSource.pitch = newTimeScale;
        }
    }
}
