/*
 * Loads the world and island prefabs from Resources in the background and builds the scene once
 * both are ready. Start issues the two requests, and Update polls them every frame, recording
 * progress until each one finishes. It then instantiates the world, activates its direct children
 * and puts the island under it. Finally it gives the camera controller the world bounds and
 * rescans the A* graph. Clearing the requests afterwards makes the build happen only once.
 */
using UnityEngine;

public class WorldLoader : MonoBehaviour {

		ResourceRequest WorldLoadRequest;
		ResourceRequest IslandLoadRequest;

		public bool WorldLoaded { get; set; }
		public float IslandProgress { get; set; }
		public float WorldProgress { get; set; }
		
		public bool WorldDone { get; set; }
		
		public  bool IslandDone { get; set; }

		void  Start () {
				//Load World Prefab
				WorldLoadRequest = Resources.LoadAsync ("Prefabs/WorldContainer", typeof(GameObject));
				
				//Load Island Prefab
				IslandLoadRequest = Resources.LoadAsync ("Prefabs/IslandNew", typeof(GameObject));
		}

		void  Update () {
				//If the resource request is not null
				if (WorldLoadRequest != null && IslandLoadRequest != null) {
						//If asset is loaded
						if (WorldLoadRequest.isDone) {
								WorldDone = true;
						} else {
								//update progress
								WorldProgress = WorldLoadRequest.progress;
						}
		
						//If asset is loaded
						if (IslandLoadRequest.isDone) {
								IslandDone = true;
						} else {
								//update progress
								IslandProgress = IslandLoadRequest.progress;
						}
		
						if (WorldDone && IslandDone) {
								GameObject world = null;
						
								//Initiate World Prefab (loaded) 
								world = (GameObject)Instantiate (WorldLoadRequest.asset);
								
								// Only the direct children of the world are activated; deeper
								// objects keep their own active state.
								for (int i = 0; i < world.transform.childCount; i++) {
										GameObject button = world.transform.GetChild (i).gameObject;
										button.SetActive (true);
								}

								GameObject island = null;
						
								//Initiate Island Prefab (loaded) 
								island = (GameObject)Instantiate (IslandLoadRequest.asset);
								
								//Set Parent of the island
								island.transform.parent = world.transform;
								// Instantiate names the copy with a (Clone) suffix, so the name is
								// set explicitly here.
								island.name = "IslandNew";
								
								// Both tagged objects must exist at this point, or the calls on
								// them below throw.
								GameObject cameraPivot = GameObject.FindGameObjectWithTag ("CameraPivot");
								GameObject worldBounds = GameObject.FindGameObjectWithTag ("WorldBounds");

								CameraController controller = cameraPivot.GetComponent<CameraController> ();

								controller.moveArea = worldBounds.GetComponent<BoxCollider> ();

								AstarPath path = AstarPath.active;
								path.Scan ();
								
								WorldLoaded = true;

								WorldLoadRequest = null;
								IslandLoadRequest = null;
						}
				}
		}
}
