using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    /// <summary>
    /// Reads a placeholder model description, one line each:
    ///   box  NAME cx cy cz sx sy sz     a box mesh, seen from outside and inside
    ///   quad NAME x0 x1 y z0 z1         a plane at height y seen from the origin, the texture spread over it
    ///   clip NAME FRAMES                an animation clip of that many frames at 30 fps (Model.Tag)
    /// Each mesh has the default BasicEffect material.
    /// </summary>
    [ContentImporter(".phmodel", DisplayName = "Placeholder Model Importer", DefaultProcessor = nameof(PlaceholderModelProcessor))]
    public class PlaceholderModelImporter : ContentImporter<NodeContent>
    {
        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            var root = new NodeContent { Name = Path.GetFileNameWithoutExtension(filename), Identity = new ContentIdentity(filename) };
            var clips = new Dictionary<string, int>();
            foreach (var line in File.ReadAllLines(filename).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'))
            {
                var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var n = f.Skip(2).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (f[0] == "clip")
                    clips[f[1]] = (int)n[0];
                else
                    root.Children.Add(f[0] == "box" ? Box(f[1], new Vector3(n[0], n[1], n[2]), new Vector3(n[3], n[4], n[5]) / 2)
                                                     : Quad(f[1], n[0], n[1], n[2], n[3], n[4]));
            }
            root.OpaqueData.Add("Clips", clips);
            return root;
        }

        static MeshContent Box(string name, Vector3 c, Vector3 h)
        {
            var b = Start(name);
            Vector3 Corner(int i) => c + new Vector3((i & 1) == 0 ? -h.X : h.X, (i & 2) == 0 ? -h.Y : h.Y, (i & 4) == 0 ? -h.Z : h.Z);
            int[][] faces = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
            // Each side has its own corners, so that its normal is its own; the inner sides make the box
            // visible from inside too (the sky).
            var sides = faces.Concat(faces.Select(f => f.Reverse().ToArray()))
                .Select(f => f.Select(i => b.CreatePosition(Corner(i))).ToArray()).ToList();
            sides.ForEach(side => Face(b, side));
            return b.FinishMesh();
        }

        static MeshContent Quad(string name, float x0, float x1, float y, float z0, float z1)
        {
            var b = Start(name);
            var corners = new[] { b.CreatePosition(x0, y, z1), b.CreatePosition(x1, y, z1), b.CreatePosition(x1, y, z0), b.CreatePosition(x0, y, z0) };
            Face(b, corners);
            return b.FinishMesh();
        }

        static int uvChannel;

        static MeshBuilder Start(string name)
        {
            var b = MeshBuilder.StartMesh(name);
            b.SetMaterial(new BasicMaterialContent());
            uvChannel = b.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));
            return b;
        }

        // Two triangles over the four corners, in texture order from the top left.
        static void Face(MeshBuilder b, int[] p)
        {
            var uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            foreach (var i in new[] { 0, 1, 2, 0, 2, 3 })
            {
                b.SetVertexChannelData(uvChannel, uv[i]);
                b.AddTriangleVertex(p[i]);
            }
        }
    }

    /// <summary>The standard model processor, then the clips as Model.Tag: clip name to every frame's local bone transforms.</summary>
    [ContentProcessor(DisplayName = "Placeholder Model Processor")]
    public class PlaceholderModelProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            var clips = input.OpaqueData.GetValue("Clips", new Dictionary<string, int>());
            foreach (var mesh in input.Children.OfType<MeshContent>())
                MeshHelper.CalculateNormals(mesh, true);
            var model = base.Process(input, context);
            if (clips.Count > 0)
                model.Tag = clips.ToDictionary(c => c.Key,
                    c => Enumerable.Range(0, c.Value).SelectMany(_ => model.Bones.Select(bone => bone.Transform)).ToArray());
            return model;
        }
    }
}
