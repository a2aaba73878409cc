/*
 * Manages audio for the Haystack sequence. Init builds the list of cue sheet requesters: one
 * dialog requester per sheet passed in, plus the music and ambience sheets. OnDestroyCustom stops
 * the players and releases every requester. UpdateMusic and UpdateAmbience lazily add
 * CriAtomSource components to this object and switch cues by phase number. Update drives an AISAC
 * control on the ambience player from the time scale, and PlaySound plays a single cue at the
 * origin.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorbeRen
{
    public class HaystackAudioManager : Singleton<HaystackAudioManager>
    {
        public const string UICueSheet = "UI_Haystack";
        public const string MusicSheetName = "MUS_Haystack";
        /// <summary>
        /// Holds the same sheet name as UICueSheet, so ambience and UI cues come from one sheet.
        /// </summary>
        private const string AmbSheetName = "UI_Haystack";

        public const string SFX_WINDOW_CLOSE = "UI_GlobeUI_Cancel";
        public const string SFX_OPEN_NODE_UI = "AMB_Flyby";
        public const string SFX_FLY_TO_NODE = "AMB_SatteliteFlyby";
        public const string SFX_WINDOW_OPEN = "UI_GlobeUI_PopUp";
        public const string SFX_SERVER_OPEN = "UI_Phase03_MenuOpen";
        public const string SFX_SERVER_CLOSE = "UI_Phase03_MenuClose";
        public const string SFX_TEXT_SCROLL = "UI_GlobeUI_TextScroll";
        public const string SFX_DOWNLOAD = "UI_GlobeUI_LoadComplete";
        public const string SFX_SAT_SHUTDOWN = "UI_Sattelite_ShutDown";
        public const string SFX_SAT_TURNON = "UI_Sattelite_TurnOn";
        public const string SFX_NODE_SELECT = "UI_NodeSelect";
        public const string SFX_CON_SELECT = "UI_GlobeUI_SelectController";

        CriAtomSource musicPlayer = null;
        CriAtomSource ambPlayer = null; //AMB_Phase01_Intro - plays before AMB_Phase01

        private List<CueSheetRequester> _audioRequesters;

        public void Init(string[] audioCueSheets)
        {
            _audioRequesters = new List<CueSheetRequester>();

            // -------------------- //
            // ADD AUDIO CUE SHEETS //
            // -------------------- //

            // Add dialog cue sheets from orb data
            foreach (string s in audioCueSheets)
            {
                _audioRequesters.Add(new DialogCueSheetRequester(s, true));
            }

            // Add music cue sheet
            _audioRequesters.Add(new AudioCueSheetRequester(MusicSheetName, true));
            _audioRequesters.Add(new AudioCueSheetRequester(AmbSheetName, true));


        }

        protected override void OnDestroyCustom()
        {
            if (musicPlayer != null)
            {
                musicPlayer.Stop();
            }

            if (ambPlayer != null)
            {
                ambPlayer.Stop();
            }

            // _audioRequesters is created only in Init, so a manager destroyed before Init has
            // nothing to release.
            if(_audioRequesters == null)
            {
                // N/A - we was enabled but never initalized
                return;
            }

            // Release the audio requesters
            foreach (CueSheetRequester cur in _audioRequesters)
            {
                cur.Release();
            }
        }

        public AudioCuePlayer PlaySound(string sheet, string cue)
        {
            return AudioCuePlayer.PlayAudioCue(sheet, cue, Vector3.zero, AudioCuePlayer.PlaySpeedMatch.AlwaysContinue);
        }

        void Update()
        {
            // The control value rises as time slows: a time scale of 0.5 or above gives 0, 0.25
            // gives 0.5, and 0 gives 1.
            if (ambPlayer != null)
                ambPlayer.SetAisac(0u, Mathf.Clamp01( 1.0f - Time.timeScale * 2));
        }

        public void UpdateMusic(int phase)
        {
            CreatePlayer(ref musicPlayer, MusicSheetName);

            // The previous cue is always stopped first, and phase 0 or below or above 4 leaves the
            // music silent. Phases 1 to 3 build the cue name from the number, so phase 2 plays
            // EP5_Haystack_Phase2; phase 4 plays a stinger cue.
            musicPlayer.Stop();

            if (phase > 0)
            {
                if (phase < 4)
                {
                    musicPlayer.Play("EP5_Haystack_Phase" + phase);
                }
                else if (phase == 4)
                {
                    musicPlayer.Play("Ep5_Heystack_Phase4_Stinger");
                }
            }
        }

        public void UpdateAmbience(int phase)
        {
            CreatePlayer(ref ambPlayer, AmbSheetName);

            // Phase 1 also fires the intro cue as a separate one-shot alongside the ambience
            // player. Phases 1 to 3 play AMB_Phase01 to AMB_Phase03, and phase 4 or higher only
            // stops the ambience.
            ambPlayer.Stop();

            if (phase > 0)
            {
                if (phase == 1)
                {
                    AudioCuePlayer.PlayAudioCue(AmbSheetName, "AMB_Phase01_Intro", Vector3.zero);
                }

                if (phase < 4)
                {
                    ambPlayer.Play("AMB_Phase0" + phase);
                }
            }
        }

        private void CreatePlayer(ref CriAtomSource source, string sheetName)
        {
            // Adds the component only once; later calls reuse the same source, so its cue sheet is
            // fixed by the first call.
            if (source == null)
            {
                source = gameObject.AddComponent<CriAtomSource>();
                source.cueSheet = sheetName;
                source.use3dPositioning = false;
            }
        }
    }
}
