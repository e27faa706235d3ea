using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the menu sounds and the song's notes; each clip is loaded from Resources by its name.
/// </summary>
public class SoundController : MonoBehaviour {

    public enum SingleType { MENU_CLICK, GAMEOVER, FIREWORK }

    public static SoundController instance;
    public static SoundController GetInstance()
    {
        return instance;
    }

    private AudioSource source;

    void Awake() {
        instance = this;
        source = GetComponent<AudioSource>();
    }

    public void PlaySingle(SingleType _type) {
        PlayClip (_type.ToString ());
    }

    /// <summary>
    /// First-hand notes of one tile, all at once.
    /// </summary>
    public void PlayNoteHand(List<string> _notes) {
        foreach (string nt in _notes) {
            PlayNoteHand (nt);
        }
    }

    public void PlayNoteHand(string _note) {
        PlayClip (_note);
    }

    /// <summary>
    /// "c.e.g" sounds three notes at once; "" and "empty" are rests.
    /// </summary>
    public void PlayNoteSecondHand(string _note) {
        foreach (string nt in _note.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)) {
            if (nt != "empty") {
                PlayClip (nt);
            }
        }
    }

    void PlayClip(string _name) {
        AudioClip clip = Resources.Load (_name) as AudioClip;
        if (clip != null) {
            source.PlayOneShot (clip);
        }
    }
}
