using System.Text;

/// <summary>
/// A placeholder effect: MonoGame's MGFX layout (version 10, OpenGL profile) holding the parameters and
/// techniques that the game sets and selects, with GLSL shaders that draw plainly: textured in 3-D, the
/// sprite's own texture for SpriteBatch effects, or nothing.
/// </summary>
static class Effects
{
    // Parameter kinds: f float, i int, b bool, v2..v4 vectors, M matrix, T texture.
    public static void Write(string path, string parameters, string techniques, string shader)
    {
        var pars = parameters.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(':')).ToList();
        var parts = shader.Split(':');
        // The sprite shader samples the texture SpriteBatch binds; it needs a parameter to name.
        if (parts[0] == "sprite") pars.Add(new[] { "SpriteTexture", "T" });
        int Index(string name) => pars.FindIndex(p => p[0] == name);

        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        var matrices = parts[0] == "sprite" ? new string[0] : parts[1].Split(',');
        // One constant buffer with the matrices the vertex shader multiplies by, in order.
        w.Write(matrices.Length == 0 ? 0 : 1);
        if (matrices.Length > 0)
        {
            w.Write("vs_uniforms_vec4");
            w.Write((short)(64 * matrices.Length));
            w.Write(matrices.Length);
            for (var m = 0; m < matrices.Length; m++) { w.Write(Index(matrices[m])); w.Write((ushort)(64 * m)); }
        }
        var texture = parts[0] == "sprite" ? "SpriteTexture" : parts.Length > 2 ? parts[2] : null;
        var shaders = new List<Action>();
        if (matrices.Length > 0)
            shaders.Add(() => Shader(w, true, VertexShader(matrices.Length), null, 0, true));
        shaders.Add(() => Shader(w, false, PixelShader(parts[0], texture != null), texture, Index(texture ?? ""), false));
        w.Write(shaders.Count);
        shaders.ForEach(s => s());

        w.Write(pars.Count);
        foreach (var p in pars)
        {
            var (cls, type, rows, cols) = p[1] switch
            {
                "f" => (0, 3, 1, 1), "i" => (0, 2, 1, 1), "b" => (0, 1, 1, 1),
                "v2" => (1, 3, 1, 2), "v3" => (1, 3, 1, 3), "v4" => (1, 3, 1, 4),
                "M" => (2, 3, 4, 4), "T" => (3, 7, 0, 0),
                _ => throw new ArgumentException(p[1]),
            };
            w.Write((byte)cls); w.Write((byte)type); w.Write(p[0]); w.Write(""); w.Write(0);
            w.Write((byte)rows); w.Write((byte)cols);
            w.Write(0); w.Write(0);
            // OpenGL keeps bools and ints as floats too.
            for (var k = 0; k < rows * cols; k++) w.Write(0f);
        }

        var techs = techniques.Split(' ');
        w.Write(techs.Length);
        foreach (var t in techs)
        {
            w.Write(t); w.Write(0);
            w.Write(1);
            w.Write("P0"); w.Write(0);
            w.Write(matrices.Length > 0 ? 0 : -1);
            w.Write(matrices.Length > 0 ? 1 : 0);
            w.Write(false); w.Write(false); w.Write(false);
        }
        w.Write(0x5846474D);

        var mgfx = new MemoryStream();
        var h = new BinaryWriter(mgfx);
        h.Write(0x5846474D);
        h.Write((byte)10);
        h.Write((byte)0);
        h.Write(BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(body.ToArray()), 0));
        h.Write(body.ToArray());
        Xnb.Write(path, "Microsoft.Xna.Framework.Content.EffectReader", x => { x.Write((int)mgfx.Length); x.Write(mgfx.ToArray()); });
    }

    static void Shader(BinaryWriter w, bool vertex, string glsl, string texture, int parameter, bool cbuffer)
    {
        w.Write(vertex);
        var code = Encoding.ASCII.GetBytes(glsl);
        w.Write(code.Length); w.Write(code);
        w.Write((byte)(texture == null ? 0 : 1));
        if (texture != null)
        {
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false);
            w.Write("ps_s0"); w.Write((byte)parameter);
        }
        w.Write((byte)(cbuffer ? 1 : 0));
        if (cbuffer) w.Write((byte)0);
        w.Write((byte)(vertex ? 2 : 0));
        if (vertex)
        {
            w.Write("vs_v0"); w.Write((byte)0); w.Write((byte)0); w.Write((short)0);
            w.Write("vs_v1"); w.Write((byte)2); w.Write((byte)0); w.Write((short)1);
        }
    }

    static string VertexShader(int matrices)
    {
        var s = new StringBuilder($"uniform vec4 vs_uniforms_vec4[{4 * matrices}];\nuniform vec4 posFixup;\n" +
            "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nvarying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n\tvec4 p = vs_v0;\n");
        // Each matrix is stored as its four columns, so a dot with each gives the row vector times the matrix.
        for (var m = 0; m < matrices; m++)
            s.Append("\tp = vec4(" + string.Join(", ", Enumerable.Range(4 * m, 4).Select(c => $"dot(p, vs_uniforms_vec4[{c}])")) + ");\n");
        s.Append("\tgl_Position = p;\n\tvFrontColor = vec4(1.0);\n\tvTexCoord0 = vs_v1;\n" +
            "\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n");
        return s.ToString();
    }

    static string PixelShader(string kind, bool textured)
    {
        var colour = !textured ? "vec4(0.0)" : kind == "sprite" ? "texture2D(ps_s0, vTexCoord0.xy) * vFrontColor" : "texture2D(ps_s0, vTexCoord0.xy)";
        return "#ifdef GL_ES\nprecision mediump float;\n#endif\n" + (textured ? "uniform sampler2D ps_s0;\n" : "") +
            "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\nvoid main()\n{\n\tgl_FragColor = " + colour + ";\n}\n";
    }
}

/// <summary>The XNB container: one reader, no shared resources, uncompressed, for DesktopGL.</summary>
static class Xnb
{
    public static void Write(string path, string reader, Action<BinaryWriter> content)
    {
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write7BitEncodedInt(1);
        w.Write(reader); w.Write(0);
        w.Write7BitEncodedInt(0);
        w.Write7BitEncodedInt(1);
        content(w);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var f = new BinaryWriter(File.Create(path));
        f.Write("XNBd"u8.ToArray()); f.Write((byte)5); f.Write((byte)0);
        f.Write((int)(10 + body.Length));
        f.Write(body.ToArray());
    }
}
