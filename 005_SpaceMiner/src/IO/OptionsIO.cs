/*
 * Keeps the player's settings in one process-wide OptionsIO that InitializeOptions creates and
 * loads once; later calls return at once. Loaded values are copied into that instance by
 * Deserialize, audio flags go to AudioManager, and PeacefulMode also drives LifeManager through
 * its setter. SaveOptions, registered as SaveAction, pushes current values to the audio manager
 * and to the running GameWorld, or plays title music when there is none.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;

using Prilerel;
using Prilerel.IO;
using Prilerel.Audio;

using CaldeLix.WorldModel;

namespace SpaceMiner.IO
{
  [XmlRoot]
  public class OptionsIO : BaseIO
  {
    [XmlIgnore]
    public static OptionsIO Options { get; private set; }

    public static void InitializeOptions()
    {
      if (Options != null)
        return;

      Options = new OptionsIO();

      // If loading fails, the constructor defaults stay in place; the failure is raised only with
      // a debugger attached.
      if (Options.Load())
      {
        AudioManager.PlaySounds = Options.PlaySounds;
        AudioManager.DefaultPlaySound = Options.PlaySounds;

        AudioManager.PlayMusic = Options.PlayMusic;
        AudioManager.DefaultPlayMusic = Options.PlayMusic;
      }
      else if (Debugger.IsAttached)
        throw new Exception("Do not make a call to OptionsIO before container is initialized");
    }


    [XmlElement]
    public bool InvertY;
    [XmlElement]
    public bool ShowTutorials;
    [XmlElement]
    public int DrawDistance;
    [XmlElement]
    public bool PlayMusic;
    [XmlElement]
    public bool PlaySounds;

    /// <summary>
    /// XmlSerializer omits members equal to their DefaultValue when writing, so the constructor
    /// must set the same values for them to load back correctly.
    /// </summary>
    [XmlElement]
    [DefaultValue(50)]
    public int Sensitivity;

    [XmlElement]
    [DefaultValue(50)]
    public int Brightness;

    [DefaultValue(false)]
    [XmlElement]
    public bool UseAvatars;

    [XmlElement]
    [DefaultValue("1280 x 720")]
    public string Resolution;

    /// <summary>
    /// The field starts true, but the constructor sets the property to false, which also resets
    /// LifeManager.PeacefulMode whenever an OptionsIO is built.
    /// </summary>
    bool _peacefulMode = true;
    [XmlElement]
    [DefaultValue(false)]
    public bool PeacefulMode
    {
      get { return _peacefulMode; }
      set
      {
        _peacefulMode = value;
        LifeManager.PeacefulMode = value;
      }
    }

    public OptionsIO()
    {
      IgnoreCompression = true;

      InvertY = false;
      ShowTutorials = true;
      DrawDistance = 1;

      PlayMusic = PlaySounds = true;
      Brightness = Sensitivity = 50;

      UseAvatars = false;

      Resolution = "1280 x 720";

      PeacefulMode = false;

      SaveAction = SaveOptions;
    }

    void SaveOptions()
    {
      AudioManager.DefaultPlaySound = PlaySounds;
      AudioManager.DefaultPlayMusic = PlayMusic;

      AudioManager.PlaySounds = PlaySounds;
      AudioManager.PlayMusic = PlayMusic;

      GameWorld gw = GameWorld.GAMEWORLD;

      if (gw != null)
        gw.SetOptions(this);
      else
        AudioManager.PlayTitleMusic();
    }

    protected override string Filename { get { return "Options"; } }
    /// <summary>
    /// A null or differently typed object leaves every value unchanged. PeacefulMode is copied
    /// through its setter so LifeManager follows the loaded value.
    /// </summary>
    protected override void Deserialize(object deserialized)
    {
      OptionsIO options = deserialized as OptionsIO;
      if (options != null)
      {
        InvertY = options.InvertY;
        ShowTutorials = options.ShowTutorials;
        DrawDistance = options.DrawDistance;

        PlayMusic = options.PlayMusic;
        PlaySounds = options.PlaySounds;
        Sensitivity = options.Sensitivity;
        Brightness = options.Brightness;

        UseAvatars = options.UseAvatars;
        Resolution = options.Resolution;

        PeacefulMode = options.PeacefulMode;
      }
    }
  }
}
