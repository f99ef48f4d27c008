using UnityEngine;

namespace EvdaFen.Services.Iap {
	/// <summary>
	/// Debugger script for altering mock Iap service at runtime.
	/// </summary>
	public class IapMockDebugger : MonoBehaviour {
		private bool _availableChanged = true;
		private bool _available = true;

		/// <summary>
		/// If the mock service should return available.
		/// </summary>
		public bool Available = true;

		private bool _purchaseWillSuccessChanged = true;
		private bool _purchaseWillSuccess = true;

		/// <summary>
		/// If purchases will succeed; otherwise error.
		/// </summary>
		public bool PurchaseWillSuccess = true;

		private void Awake() {
			if (!Debug.isDebugBuild) {
				Destroy(this);
			} else {
				// Seed the cached copies with the opposite of the inspector values so the first
				// Update sees a difference and pushes the current settings to the mock service.
				_available = !Available;
				_availableChanged = true;
				_purchaseWillSuccess = !PurchaseWillSuccess;
				_purchaseWillSuccessChanged = true;
			}
		}

		private void Update() {
			// Recomputed every frame; flags stay set until the mock service exists, so edits made
			// before then are applied later.
			_availableChanged = _available != Available;
			_purchaseWillSuccessChanged = _purchaseWillSuccess != PurchaseWillSuccess;

			if (_availableChanged || _purchaseWillSuccessChanged) {
				UpdateMockService();
			}
		}

		private void UpdateMockService() {
			var mockService = IapService.Instance as IapMockService;
			if (mockService != null) {
				if (_availableChanged) {
					// Cache only after pushing, so a missing mock service retries next frame.
					_available = Available;
					mockService.Available = Available;
				}

				if (_purchaseWillSuccessChanged) {
					_purchaseWillSuccess = PurchaseWillSuccess;
					// Static setting, shared by every mock service instance.
					IapMockService.PurchaseWillSuccess = PurchaseWillSuccess;
				}
			}
		}
	}
}
