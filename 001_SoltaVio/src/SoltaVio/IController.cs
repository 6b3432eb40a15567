/*
 * Declares a controller contract for switching named states and a struct holding distance, pitch
 * and yaw.
 */
namespace SoltaVio
{
    public interface IController
    {
        void SetState(string stateName, bool force = false);
    }

    public struct SphereCoord
    {
        public float dist;
        public float pitch;
        public float yaw;
    }
}
