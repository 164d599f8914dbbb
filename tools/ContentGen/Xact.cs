using System.Text;

/// <summary>
/// A placeholder XACT set generator: writes &lt;baseName&gt;.xgs (settings), .xwb (an in-memory wave bank with
/// one silent 0.1 s 16-bit mono 44100 Hz PCM wave) and .xsb (a sound bank with one simple cue per name, each
/// playing its own simple sound, i.e. one track playing wave 0). The layouts are those MonoGame 3.8.3's
/// AudioEngine, WaveBank, SoundBank and XactSound read; fields MonoGame skips are written as zero.
/// </summary>
static class Xact
{
    public static void Write(string folder, string baseName, IEnumerable<string> cueNames)
    {
        Directory.CreateDirectory(folder);
        var cues = cueNames.ToList();
        File.WriteAllBytes(Path.Combine(folder, baseName + ".xgs"), Settings());
        File.WriteAllBytes(Path.Combine(folder, baseName + ".xwb"), WaveBank(baseName));
        File.WriteAllBytes(Path.Combine(folder, baseName + ".xsb"), SoundBank(baseName, cues));
    }

    static byte[] Bytes(Action<BinaryWriter> write)
    {
        var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms, Encoding.UTF8, true)) write(w);
        return ms.ToArray();
    }

    // A name in a fixed 64-byte field, zero-padded (wave bank names in both the .xwb and the .xsb).
    static byte[] Name64(string name)
    {
        var b = new byte[64];
        Encoding.UTF8.GetBytes(name, 0, Math.Min(name.Length, 63), b, 0);
        return b;
    }

    // Common head of .xgs/.xsb: magic, tool version, format version, crc, last-modified FILETIME, platform (1 = Windows).
    static void Head(BinaryWriter w, string magic, ushort format)
    {
        w.Write(Encoding.ASCII.GetBytes(magic)); w.Write((ushort)46); w.Write(format); w.Write((ushort)0);
        w.Write(0L); w.Write((byte)1);
    }

    // Categories: name, visibility (1 background music, 2 public). Max instances 0xFF means no limit (MonoGame
    // still compares it with the playing count); volume byte 0xB4 is 0 dB.
    static readonly (string Name, byte Vis)[] Categories = { ("Global", 2), ("Default", 2), ("Music", 3) };

    // Variables: flags 1 public, 2 read-only, 4 cue instance (else global), 8 reserved. Cue.Apply3D needs the
    // cue variables Distance and OrientationAngle; the game sets Volume and Pitch with Cue.SetVariable.
    static readonly (string Name, byte Flags, float Init, float Min, float Max)[] Variables =
    {
        ("SpeedOfSound", 0x9, 343.5f, 0, 1000000), ("NumCueInstances", 0xF, 0, 0, 1024),
        ("AttackTime", 0xD, 0, 0, 80000), ("ReleaseTime", 0xD, 0, 0, 80000),
        ("OrientationAngle", 0xD, 0, -180, 180), ("DopplerPitchScalar", 0xD, 1, 0, 4),
        ("Distance", 0xD, 0, 0, float.MaxValue), ("Volume", 0x5, 0, 0, 100), ("Pitch", 0x5, 0, 0, 100),
    };

    static byte[] Settings()
    {
        const int header = 77;
        int cats = header, vars = cats + 10 * Categories.Length;
        var catNames = Bytes(w => { foreach (var c in Categories) { w.Write(Encoding.UTF8.GetBytes(c.Name)); w.Write((byte)0); } });
        int catNamesAt = vars + 13 * Variables.Length, varNamesAt = catNamesAt + catNames.Length;
        return Bytes(w =>
        {
            Head(w, "XGSF", 42);
            w.Write((ushort)Categories.Length); w.Write((ushort)Variables.Length);
            w.Write((ushort)0); w.Write((ushort)0);                 // unknown
            w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); // RPC curves, DSP presets, DSP parameters
            w.Write(cats); w.Write(vars);
            w.Write(0); w.Write(0); w.Write(0); w.Write(0);         // unknown, category name index, unknown, variable name index
            w.Write(catNamesAt); w.Write(varNamesAt);
            w.Write(0); w.Write(0); w.Write(0);                     // RPC, DSP preset and DSP parameter offsets (none)
            foreach (var c in Categories)
            {
                w.Write((byte)0xFF); w.Write((ushort)0); w.Write((ushort)0); // max instances, fade in/out (ms)
                w.Write((byte)0); w.Write((ushort)0); w.Write((byte)0xB4); w.Write(c.Vis); // instance flags, unknown, volume, visibility
            }
            foreach (var v in Variables) { w.Write(v.Flags); w.Write(v.Init); w.Write(v.Min); w.Write(v.Max); }
            w.Write(catNames);
            foreach (var v in Variables) { w.Write(Encoding.UTF8.GetBytes(v.Name)); w.Write((byte)0); }
        });
    }

    static byte[] WaveBank(string name)
    {
        const int samples = 4410, dataLength = samples * 2;          // 0.1 s of 16-bit mono silence
        const int bankData = 52, metaData = bankData + 96, waveData = metaData + 24;
        // Mini format: tag 0 (PCM) | channels << 2 | rate << 5 | block align << 23 | 16-bit << 31.
        const uint format = 0 | 1u << 2 | 44100u << 5 | 2u << 23 | 1u << 31;
        return Bytes(w =>
        {
            w.Write(Encoding.ASCII.GetBytes("WBND")); w.Write(46); w.Write(44); // version, header version
            // Segments: bank data, entry metadata, seek tables, entry names, wave data.
            int[] segs = { bankData, 96, metaData, 24, waveData, 0, 0, 0, waveData, dataLength };
            foreach (var s in segs) w.Write(s);
            w.Write(0); w.Write(1); w.Write(Name64(name));              // flags (in-memory, no names), entry count, bank name
            w.Write(24); w.Write(64); w.Write(4); w.Write(0); w.Write(0L); // metadata size, name size, alignment, compact format, build time
            w.Write(samples << 4); w.Write(format);                     // flags and duration (samples), format
            w.Write(0); w.Write(dataLength); w.Write(0); w.Write(0);    // play offset and length, loop start and length
            w.Write(new byte[dataLength]);
        });
    }

    static byte[] SoundBank(string waveBankName, List<string> cues)
    {
        var names = Bytes(w => { foreach (var c in cues) { w.Write(Encoding.UTF8.GetBytes(c)); w.Write((byte)0); } });
        const int header = 138;                                       // 74 bytes of fields + the 64-byte bank name
        int waveBanks = header, simpleCues = waveBanks + 64, sounds = simpleCues + 5 * cues.Count, cueNames = sounds + 12 * cues.Count;
        return Bytes(w =>
        {
            Head(w, "SDBK", 43);
            w.Write((ushort)cues.Count); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)cues.Count); // simple, complex, unknown, total cues
            w.Write((byte)1); w.Write((ushort)cues.Count); w.Write((ushort)names.Length); w.Write((ushort)0); // wave banks, sounds, cue name table length, unknown
            w.Write(simpleCues); w.Write(-1); w.Write(cueNames); w.Write(-1); // simple cues, complex cues (none), cue names, unknown
            w.Write(-1); w.Write(-1); w.Write(waveBanks);               // variation tables (none), unknown, wave bank names
            w.Write(-1); w.Write(-1); w.Write(sounds);                  // cue name hash table and values (MonoGame reads neither), sounds
            w.Write(Name64(waveBankName));                              // sound bank name
            w.Write(Name64(waveBankName));                              // the wave bank, resolved by this name
            for (var i = 0; i < cues.Count; i++) { w.Write((byte)0); w.Write(sounds + 12 * i); } // cue flags, sound offset
            for (var i = 0; i < cues.Count; i++)
            {
                // Simple sound: flags 0 (one wave, no RPC/DSP), category Default, volume 0 dB, pitch 0, priority,
                // entry length, then the track (wave 0) and wave bank index 0.
                w.Write((byte)0); w.Write((ushort)1); w.Write((byte)0xB4); w.Write((short)0); w.Write((byte)0);
                w.Write((ushort)12); w.Write((ushort)0); w.Write((byte)0);
            }
            w.Write(names);
        });
    }
}
