using Microsoft.Xna.Framework;

namespace Prilerel.Primitive
{
    /// <summary>
    /// View frustum for culling. It is built from the camera-relative view times projection, so
    /// everything tested against it must be relative to the camera too.
    /// </summary>
    public class Frustrum
    {
        public enum CullResult
        {
            Outside,
            Intersect,
            Inside,
        }

        readonly BoundingFrustum _frustum = new BoundingFrustum(Matrix.Identity);

        public void Update(ref Matrix viewProj)
        {
            _frustum.Matrix = viewProj;
        }

        public CullResult CullTest(Vector3 relativeCentre, float radius)
        {
            return ToResult(_frustum.Contains(new BoundingSphere(relativeCentre, radius)));
        }

        public CullResult CullTest(BoundingBox relativeBox)
        {
            return ToResult(_frustum.Contains(relativeBox));
        }

        static CullResult ToResult(ContainmentType containment)
        {
            switch (containment)
            {
                case ContainmentType.Contains: return CullResult.Inside;
                case ContainmentType.Intersects: return CullResult.Intersect;
                default: return CullResult.Outside;
            }
        }
    }
}
