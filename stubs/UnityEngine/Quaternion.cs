// Stand-in for the engine's UnityEngine.Quaternion: a plain value; rotations are stored, not applied.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
