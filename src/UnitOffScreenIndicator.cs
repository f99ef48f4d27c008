/*
 * Keeps a UI icon attached to a world target, as drawn by a separate UI camera. Start picks the
 * camera that renders the target, or cameraToUse, and the camera that renders this object. Each
 * LateUpdate projects the target into the first camera's viewport. With clampToScreen, the icon is
 * hidden while the target is on screen and is otherwise pinned just inside the viewport's edge;
 * without it, this object simply follows the target. The object destroys itself once the target is
 * gone or inactive.
 */
using UnityEngine;

public class UnitOffScreenIndicator : MonoBehaviour {
		
		public Transform target;
		
		public bool clampToScreen;
		public float clampBorderSize = 0.05f;
		public bool useMainCamera = true;
		public Camera cameraToUse;
		
		Camera mainCam;
		Camera uiCam;
		Transform tr;
		
		public UISprite icon;
		
		public Vector3 offset = Vector3.up;
		
		void Start () {
				tr = transform;
				if (useMainCamera) {						
						mainCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
				} else {
						mainCam = cameraToUse;
				}
				uiCam = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		
		void LateUpdate () {
		
				//非表示対象が削除されていたらこのオブジェクトも消去する
				if (target == null || !target.gameObject.activeSelf){
						Destroy(gameObject);
						return;
				}
			
				//ターゲットを画面内に表示するか否か
				if (clampToScreen) {
						
						Vector3 relativePosition = target.position;
		
						//ターゲットの方位を求める
						Vector3 relativePositionOnCamera = mainCam.WorldToViewportPoint (relativePosition);
		
						//ターゲットがカメラの背面に位置しているかどうかを求める
						float up = mainCam.transform.InverseTransformPoint (relativePosition).z;
		
						if (up < 0f) {
								// A point behind the camera projects mirrored through the centre,
								// so both axes are flipped back around 0.5 to point the right way.
								relativePositionOnCamera.y = 1f - relativePositionOnCamera.y;
								relativePositionOnCamera.x = 1f - relativePositionOnCamera.x;
								// A target behind the camera is never on screen, so its direction from the
								// centre is pushed out to the viewport's edge.
								Vector2 fromCentre = new Vector2 (relativePositionOnCamera.x - 0.5f, relativePositionOnCamera.y - 0.5f);
								float reach = Mathf.Max (Mathf.Abs (fromCentre.x), Mathf.Abs (fromCentre.y));
								// Skipped at the exact centre, where it would divide by zero, and
								// when the point already sits at or past the edge. For example,
								// (0.6, 0.45) gives a reach of 0.1 and becomes (1.0, 0.25).
								if (reach > 0f && reach < 0.5f) {
										relativePositionOnCamera.x = 0.5f + fromCentre.x * 0.5f / reach;
										relativePositionOnCamera.y = 0.5f + fromCentre.y * 0.5f / reach;
								}
						}
		
						//ターゲットがカメラ内に映っているか否か
						//対象が非アクティブの場合は表示しない
						if (target.gameObject.activeSelf &&
								relativePositionOnCamera.x > 0 && relativePositionOnCamera.x < 1 && 
								relativePositionOnCamera.y > 0 && relativePositionOnCamera.y < 1) {
								icon.gameObject.SetActive (false);
						} else {
								icon.gameObject.SetActive (true);
						}
						
						//UIカメラのビューポート座標系に変換する
						relativePositionOnCamera.x = Mathf.Clamp(relativePositionOnCamera.x, 0.025f, 0.975f);
    					relativePositionOnCamera.y = Mathf.Clamp(relativePositionOnCamera.y, 0.025f, 0.975f);

						// The clamp to 0.025–0.975 keeps the icon inside the screen: an x of 1.0
						// becomes 0.975 before conversion to UI world space.
						Vector3 localPosition = uiCam.ViewportToWorldPoint (relativePositionOnCamera);
						localPosition.z = -0.00625f;
		
						//変換した座標に表示をする
						tr.position = localPosition;
				} else {
						Vector3 localPosition = target.position;
		
						Vector3 positionOnScreen = mainCam.WorldToViewportPoint (localPosition);
						
						localPosition = uiCam.ViewportToWorldPoint (positionOnScreen);
						localPosition.z = 0f;
		
						tr.position = localPosition;
				}
		}
}
