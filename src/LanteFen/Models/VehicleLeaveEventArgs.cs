/*
 * Carries the name of a vehicle that is leaving.
 */
using System;

namespace LanteFen.Models {
	public class VehicleLeaveEventArgs : EventArgs {
		public VehicleLeaveEventArgs() {

		}
		public string VehicleName{get;set;}
	}
}
