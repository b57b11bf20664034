/*
 * Spins the object every frame by rotateVector, read as degrees per second, in local or world
 * space as rotateSpace selects.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXRotation : MonoBehaviour
    {
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;

        // Use this for initialization
        void Start()
        {

        }

        public enum spaceEnum
        {
            Local,
            World
        }

        public spaceEnum rotateSpace;

        // Update is called once per frame
        void Update()
        {

            // Multiplying by Time.deltaTime makes rotateVector (0, 90, 0) give a quarter turn per
            // second at any frame rate.
            if (rotateSpace == spaceEnum.Local)
            {
                transform.Rotate(rotateVector * Time.deltaTime);
            }
            if (rotateSpace == spaceEnum.World)
            {
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    }
}
