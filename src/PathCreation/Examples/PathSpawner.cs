/*
 * For each spawn point, instantiates the path prefab at that point's position and rotation,
 * parents it under the point, and creates a follower instance bound to that new path through its
 * pathCreator field.
 */
using UnityEngine;

namespace PathCreation.Examples {
    
    public class PathSpawner : MonoBehaviour {

        public PathCreator pathPrefab;
        public PathFollower followerPrefab;
        public Transform[] spawnPoints;

        void Start () {
            foreach (Transform spawnPoint in spawnPoints) {
                PathCreator pathCreator = Instantiate (pathPrefab, spawnPoint.position, spawnPoint.rotation);
                PathFollower pathFollower = Instantiate (followerPrefab);
                pathFollower.pathCreator = pathCreator;
                pathCreator.transform.parent = spawnPoint;
            }
        }
    }
}
