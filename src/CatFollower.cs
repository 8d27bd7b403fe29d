using UnityEngine;
using RoR2;

namespace Arms
{
    /// <summary>
    /// Sits on an item display. Spawns the cat model, which trails targetObject with a smoothed
    /// follow and turns like it, plus addZRotation about Z. The model goes when this goes.
    /// </summary>
    public class CatFollower : MonoBehaviour
    {
        public ItemDisplay itemDisplay;
        public GameObject followerPrefab;
        public GameObject targetObject;
        public float distanceDampTime;
        public float distanceMaxSpeed;
        public float addZRotation;

        private GameObject follower;
        private Vector3 velocity;

        private void Start()
        {
            follower = Instantiate(followerPrefab, targetObject.transform.position, targetObject.transform.rotation);
        }

        private void Update()
        {
            if (follower && targetObject)
            {
                follower.transform.position = Vector3.SmoothDamp(follower.transform.position, targetObject.transform.position, ref velocity, distanceDampTime, distanceMaxSpeed);
                follower.transform.rotation = targetObject.transform.rotation * Quaternion.Euler(0f, 0f, addZRotation);
            }
        }

        private void OnDestroy()
        {
            if (follower)
            {
                Destroy(follower);
            }
        }
    }
}
