using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Prilerel.Audio {
	/// <summary>
	/// Plays the game's XACT cues. A cue is named after its SoundType, or after the name given to PlayCue (the
	/// music moods). Cues started here are kept per SoundType so they can be stopped; music (Music and
	/// gameScreenMusic) follows PlayMusic, everything else PlaySounds.
	/// </summary>
	public static class AudioManager {
		static readonly object _lock = new object();
		static AudioEngine _engine;
		static WaveBank _waveBank;
		static SoundBank _soundBank;
		static readonly Dictionary<SoundType, List<Cue>> _playing = new Dictionary<SoundType, List<Cue>>();
		static readonly HashSet<SoundType> _screenSounds = new HashSet<SoundType>();
		static bool _playSounds = true;
		static bool _playMusic = true;

		/// <summary>The user's settings, to which PlaySounds and PlayMusic return after a temporary change.</summary>
		public static bool DefaultPlaySound { get; set; } = true;
		public static bool DefaultPlayMusic { get; set; } = true;

		/// <summary>Sound effects on or off; off stops the effects that are playing.</summary>
		public static bool PlaySounds {
			get { return _playSounds; }
			set {
				_playSounds = value;
				if (!value)
					StopAll(false);
			}
		}

		/// <summary>Music on or off; off stops the music that is playing.</summary>
		public static bool PlayMusic {
			get { return _playMusic; }
			set {
				_playMusic = value;
				if (!value)
					StopAll(true);
			}
		}

		/// <summary>
		/// Loads the XACT project: contentRoot\Audio\project.xgs with its wave bank project.xwb and sound
		/// bank project.xsb (paths relative to the program's folder).
		/// </summary>
		public static void Initialize(string contentRoot, string project) {
			string audio = Path.Combine(contentRoot, "Audio", project);
			_engine = new AudioEngine(audio + ".xgs");
			_waveBank = new WaveBank(_engine, audio + ".xwb");
			_soundBank = new SoundBank(_engine, audio + ".xsb");
		}

		static bool IsMusic(SoundType type) {
			return type == SoundType.Music || type == SoundType.gameScreenMusic;
		}

		/// <summary>Whether a cue of the type plays: its switch is on and the sound bank is loaded.</summary>
		static bool Enabled(SoundType type) {
			return _soundBank != null && (IsMusic(type) ? _playMusic : _playSounds);
		}

		static List<Cue> Cues(SoundType type) {
			List<Cue> cues;
			if (!_playing.TryGetValue(type, out cues))
				_playing[type] = cues = new List<Cue>();
			return cues;
		}

		/// <summary>Plays the sound once, if sounds are on.</summary>
		public static void PlaySound(SoundType type) {
			lock (_lock) {
				if (!Enabled(type))
					return;
				Cue cue = _soundBank.GetCue(type.ToString());
				cue.Play();
				Cues(type).Add(cue);
			}
		}

		/// <summary>Starts the cue unless one of its type is still playing, which is returned instead.</summary>
		public static Cue PlayCue(SoundType type) {
			return PlayCue(type, null, false);
		}

		/// <summary>
		/// Plays the cue named name (the type's own name when null). With restart the cue of this type that is
		/// playing is stopped first; without it a playing cue of this type is kept and returned. When sound
		/// (or music) is off the cue is returned unplayed.
		/// </summary>
		public static Cue PlayCue(SoundType type, string name, bool restart) {
			lock (_lock) {
				List<Cue> cues = Cues(type);
				if (!restart) {
					foreach (Cue playing in cues)
						if (playing.IsPlaying)
							return playing;
				} else
					Stop(type, AudioStopOptions.Immediate);
				Cue cue = _soundBank.GetCue(name ?? type.ToString());
				if (Enabled(type)) {
					cue.Play();
					cues.Add(cue);
				}
				return cue;
			}
		}

		/// <summary>A new cue of the type, not started: the caller positions and plays it.</summary>
		public static Cue GetCue(SoundType type) {
			lock (_lock) return _soundBank.GetCue(type.ToString());
		}

		public static void StopSound(SoundType type) {
			StopSound(type, false);
		}

		/// <summary>Stops every cue of the type started here, at once when immediate.</summary>
		public static void StopSound(SoundType type, bool immediate) {
			lock (_lock) Stop(type, immediate ? AudioStopOptions.Immediate : AudioStopOptions.AsAuthored);
		}

		static void Stop(SoundType type, AudioStopOptions options) {
			List<Cue> cues;
			if (!_playing.TryGetValue(type, out cues))
				return;
			foreach (Cue cue in cues)
				cue.Stop(options);
			cues.Clear();
		}

		static void StopAll(bool music) {
			lock (_lock) {
				foreach (SoundType type in new List<SoundType>(_playing.Keys))
					if (IsMusic(type) == music)
						Stop(type, AudioStopOptions.Immediate);
			}
		}

		/// <summary>Registers a sound that StopScreenSounds stops.</summary>
		public static void AddStopScreenSound(SoundType type) {
			lock (_lock) _screenSounds.Add(type);
		}

		/// <summary>Stops the registered sounds, as when a screen closes.</summary>
		public static void StopScreenSounds() {
			lock (_lock) {
				foreach (SoundType type in _screenSounds)
					Stop(type, AudioStopOptions.Immediate);
			}
		}

		/// <summary>The title music, in the Music slot, when music is on; a title music already playing goes on.</summary>
		public static void PlayTitleMusic() {
			if (Enabled(SoundType.Music))
				PlayCue(SoundType.Music, null, false);
		}

		/// <summary>Once a frame: runs the engine and forgets the cues that have finished.</summary>
		public static void Update(GameTime gameTime) {
			lock (_lock) {
				if (_engine != null)
					_engine.Update();
				foreach (List<Cue> cues in _playing.Values)
					cues.RemoveAll(cue => cue.IsStopped);
			}
		}
	}
}
