using System;

namespace LanteFen.Models {
    /// <summary>
    /// Vehicle spawned event arg.
    /// </summary>
    public class VehicleSpawnedEventArgs : EventArgs {
        /// <summary>
        /// Initializes a new instance of the VehicleSpawnedEventArgs class.
        /// </summary>
        public VehicleSpawnedEventArgs() {

        }

        /// <summary>
        /// Gets or sets the name of the vehicle.
        /// </summary>
        /// <value>The name of the vehicle.</value>
        public string VehicleName{get;set;}
        /// <summary>
        /// Gets or sets the tier.
        /// </summary>
        /// <value>The tier.</value>
        public int Tier{get;set;}

        /// <summary>
        /// Time at which the vehicle's play begins, as set by the raiser.
        /// </summary>
        public float BeginPlayTime{get;set;}
    }
}
